/*
 * Pairs a Module value with an untyped application object.
 */
using System.Reflection;

namespace LicenseManagement.ApiClient.Module
{
    public class BetaFunction
    {
        public Module Module { get; set; }        
        public object ApplicationItem { get; set; }
    }
}
