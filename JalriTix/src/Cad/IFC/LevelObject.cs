/*
 * Holds only a level's name, which any caller may set.
 */
using JalriTix.Mathematics.GeoLib;

namespace JalriTix.Cad.IFC
{
    public class LevelObject
    {
        public string Name
        {
            get;
            set;
        }
    }
}
