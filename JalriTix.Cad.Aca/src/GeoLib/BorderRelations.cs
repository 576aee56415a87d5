/*
 * Declares two internal Hashtable subclasses whose Add overrides pass each key and value unchanged
 * to the base table, so they behave exactly like plain hashtables.
 */
namespace JalriTix.Cad.Aca.GeoLib
{
    using System.Collections;

    using Autodesk.AutoCAD.Geometry;

    internal class BorderRelations : Hashtable
    {
        public BorderRelations()
        {
        }

        public override void Add(object key, object value)
        {
            base.Add(key, value);
        }
    }

    internal class ConnectedBorderObjects : Hashtable
    {
        public ConnectedBorderObjects()
        {
        }

        public override void Add(object key, object value)
        {
            base.Add(key, value);
        }
    }
}
