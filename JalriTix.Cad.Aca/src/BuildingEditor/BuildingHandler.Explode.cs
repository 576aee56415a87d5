using Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Aca.BuildingEditor
{
    public partial class BuildingHandler
    {
        /// <summary>
        /// Replaces the polylines and block references of the collection by their exploded parts, until
        /// none is left, and drops the hatches, so that the lines of the outline remain.
        /// </summary>
        private void ExplodeAndRemovePLinesBlocksHatches(ref DBObjectCollection objColl)
        {
            bool exploded = true;
            while (exploded)
            {
                exploded = false;
                DBObjectCollection result = new DBObjectCollection();
                foreach (DBObject obj in objColl)
                {
                    if (obj is Polyline || obj is Polyline3d || obj is BlockReference)
                    {
                        DBObjectCollection parts = new DBObjectCollection();
                        ((Entity)obj).Explode(parts);
                        foreach (DBObject part in parts)
                        {
                            result.Add(part);
                        }
                        exploded = true;
                    }
                    else if (!(obj is Hatch))
                    {
                        result.Add(obj);
                    }
                }
                objColl = result;
            }
        }
    }
}
