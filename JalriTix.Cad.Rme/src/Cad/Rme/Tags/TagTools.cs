/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
using JalriTix.Cad.Mep.Manufacturer.Export;
using System.Xml.Serialization;

namespace JalriTix.Cad.Rme.Tags
{
    public class TagTools
    {
        public TagTools()
        {
        }
    }
}
