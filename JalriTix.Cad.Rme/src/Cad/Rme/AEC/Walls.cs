/*
 * Creates straight or arc walls from a base level id to a top level id, typed by a wall type named
 * after the thickness in millimetres. CreateWallType reuses a type with that name, or else
 * duplicates a template type and sets the width of its first core layer. It runs inside a
 * SubTransaction, so the document must already have an open transaction. Both creators catch any
 * exception, show its message in a message box and return false.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Mathematics.Units;

namespace JalriTix.Cad.Rme.AEC
{
    public class Walls
    {
        /// <summary>
        /// This is the name of the wall type copied for each new thickness, and HintWallType asks
        /// the user to create it.
        /// </summary>
        private const string wtTemplate = "CADDEVTEMPLATE";

        /// <summary>
        /// Thickness is in feet. On failure the method returns false and the out wall is null.
        /// </summary>
        public static bool CreateWall_StraightLine(Document doc, XYZ start, XYZ end, double thickness, ElementId lower, ElementId upper, out Wall wall)
        {
            bool ok = false;

            double thickmm = new UnitFoot().Convert(thickness, new UnitMillimeter());

            try
            {
                // Thickness is in feet, as the Revit API expects, and the type name uses the
                // millimetre value, e.g. 0.5 ft gives "JalriTixAuto-152.40-mm".
                WallType baseWallType = CreateWallType(doc, thickness, string.Format("JalriTixAuto-{0:f2}-mm", thickmm));
                
                if (baseWallType.Id != null)
                {
                    // The wall is created on the default type and given the found or duplicated
                    // type afterwards.
                    wall = Wall.Create(doc, Autodesk.Revit.DB.Line.CreateBound(start, end), lower, false);
                    wall.WallType = baseWallType;
                }
                else
                {
                    wall = Wall.Create(doc, Autodesk.Revit.DB.Line.CreateBound(start, end), lower, false);
                }
                Parameter para1 = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);

                // The wall's top is constrained to the upper level id.
                para1.Set(upper);

                Parameter para2 = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                para2.Set(5);

                double distFromMiddle = wall.WallType.Width * 0.5;

                XYZ normVector = (end - start);
                
                normVector = normVector.Normalize();
                
                // The wall moves half the type width to the left of start→end, since Z × direction
                // turns the direction a quarter turn anticlockwise. For example, a line along +X
                // with a 0.5 ft type moves 0.25 ft toward +Y.
                XYZ moveVec = (XYZ.BasisZ.CrossProduct(normVector)).Normalize() * distFromMiddle;
                
                ElementTransformUtils.MoveElement(doc, wall.Id, moveVec);
                ok = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                wall = null;
                ok = false;
            }

            return ok;
        }
        
        /// <summary>
        /// The arc passes through mid. Unlike the straight version it is not shifted by half its
        /// width and returns no wall.
        /// </summary>
        public static bool CreateWall_CurvedLine(Document doc, XYZ start, XYZ end, XYZ mid, double thickness, ElementId lower, ElementId upper)
        {
            bool ok = false;
            double thickmm = new UnitFoot().Convert(thickness, new UnitMillimeter());

            try
            {
                WallType baseWallType = CreateWallType(doc, thickness, string.Format("JalriTixAuto-{0:f2}-mm", thickmm));
                Wall wall;
                
                if(baseWallType.Id != null)
                {
                    wall = Wall.Create(doc, Autodesk.Revit.DB.Arc.Create(start, end, mid), lower, false);
                    wall.WallType = baseWallType;
                }
                else
                {
                    wall = Wall.Create(doc, Autodesk.Revit.DB.Arc.Create(start, end, mid), lower, false);
                }
                
                Parameter para1 = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE);
                para1.Set(upper);
                Parameter para2 = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                para2.Set(5);
                
                ok = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                ok = false;
            }

            return ok;
        }

        public static void HintWallType()
        {
            System.Windows.Forms.MessageBox.Show(string.Format("Please make sure you have created a walltype with name '{0}' with a single layer in structure. The command will use this type for copying!", wtTemplate), "JalriTix Wallcreator", System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// Returns the wall type with this exact name, creating it on first use. A second call with
        /// the same thickness reuses the earlier type.
        /// </summary>
        public static WallType CreateWallType(Document doc, double thickness, string name)
        {
            SubTransaction st = new SubTransaction(doc);
            // A SubTransaction can only start while a transaction is open on doc.
            st.Start();

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(WallType));

            var allTypes = collector.Cast<WallType>();

            foreach (var wt in allTypes)
            {
                if (wt.Name == name)
                {
                    st.Commit();
                    return wt;
                }
            }

            WallType ofOurs = null;
            foreach (var wt in allTypes)
            {
                if (wt.Name == wtTemplate)
                {
                    ofOurs = wt;
                    break;
                }
            }

            if(ofOurs == null)
                ofOurs = collector.FirstElement() as WallType;

            var duplicate = ofOurs.Duplicate(name) as WallType;
            var cs = duplicate.GetCompoundStructure();

            int wallLayerIndex = cs.GetFirstCoreLayerIndex();
            // Only the first core layer is resized, so the total width equals the thickness only
            // when that layer is the only one. That is why HintWallType asks for a single-layer
            // template.
            cs.SetLayerWidth(wallLayerIndex, thickness);

            duplicate.SetCompoundStructure(cs);
            st.Commit();
            return duplicate; 
        }
    }
}
