/*
 * Declares an application class whose only constructor does nothing.
 */
using Autodesk.Windows;
using JalriTix.Cad.Acd.OverRule;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JalriTix.Cad.Acd.App
{
    public class BaseApplication
    {
        public BaseApplication()
        {
        }
    }
}
