using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System;

namespace JalriTix.Cad.Acd.OverRule
{
    /// <summary>
    /// Draws each database-resident Polyline3d as its normal line plus a tube of radius Radius
    /// swept along it.
    /// </summary>
    public class PLine3DDrawOverrule : DrawableOverrule
    {

        SweepOptions sweepOpts = new SweepOptions();
        private static double Radius = 100;
        public static PLine3DDrawOverrule _theOverrule;

        public override bool WorldDraw(Drawable d, WorldDraw wd)
        {
            if (d is Polyline3d)
            {
                Polyline3d pl = (Polyline3d)d;

                base.WorldDraw(pl, wd);
                // A polyline that is not yet in the database has a null Id and gets only the base
                // drawing.
                if (!pl.Id.IsNull)
                {
                    // The trait color is restored afterwards so that geometry drawn later does not
                    // keep the tube color.
                    EntityColor saved = wd.SubEntityTraits.TrueColor;

                    wd.SubEntityTraits.TrueColor = new EntityColor(11513855);
                    //Because we don't use the weight here, but the createsweptsolid() with a radius instead.
                    wd.SubEntityTraits.LineWeight = LineWeight.LineWeight000;

                    // Create a circle
                    Vector3d normal = pl.EndPoint - pl.StartPoint;
                    if (normal.IsZeroLength())
                        normal = pl.GetFirstDerivative(pl.StartParam);
                    Circle circ = new Circle(pl.StartPoint, normal, Radius);

                    //Now we need a solid, that is swept of this origin-circle in the direction of the original
                    //line.
                    Solid3d solid = new Solid3d();
                    try
                    {
                        SweepOptionsBuilder sweepOptionsBuilder = new SweepOptionsBuilder()
                        {
                            Align = SweepOptionsAlignOption.AlignSweepEntityToPath,
                            BasePoint = pl.StartPoint,
                            Bank = true
                        };
                        // If the sweep fails, only a message is written, and the empty solid is
                        // still drawn and disposed below.
                        solid.CreateSweptSolid(circ, pl, sweepOptionsBuilder.ToSweepOptions());
                    }
                    catch
                    {
                        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nFailed with CreateExtrudedSurface.");
                    }

                    //Get rid of our local solid-creator right now.
                    circ.Dispose();

                    // The solid exists only for drawing. It never enters the database and is
                    // disposed right after.
                    solid.WorldDraw(wd);
                    solid.Dispose();

                    wd.SubEntityTraits.TrueColor = saved;
                }
                return true;
            }
            else
            {
                return base.WorldDraw(d, wd);
            }
        }

        /// <summary>
        /// Set Attribute Bits in DrawableTraits to control the display of a lines of
        /// an object. For example, set the line weight, to get display lines of the object
        /// as thick lines.
        /// </summary>
        public override int SetAttributes(Drawable d, DrawableTraits t)
        {
            // Both branches return the base result unchanged. Only color and lineweight are
            // altered.
            int rc = base.SetAttributes(d, t);
            if (d is Polyline3d)
            {
                t.Color = 1;
                //Moderate weight (40 ~ 40/100mm)
                t.LineWeight = LineWeight.LineWeight040;
                return rc;
            }
            else if (d is Circle)
            {
                t.Color = 2;
                t.LineWeight = LineWeight.LineWeight060;
                return rc;
            }
            return rc;
        }

        /// <summary>
        /// Control if this overrule should be applied, and if loops shall be regenerated.
        /// </summary>
        public static void Overrule(bool enable)
        {
            //Start/Stop our overrule function.
            Autodesk.AutoCAD.Runtime.Overrule.Overruling = enable;

            //Set the graphic attribute of the 3D and 2D plines to make them thincker when not viewed in 3D.
            if (enable)
            {
                // Lineweight display is switched on so the weights set in SetAttributes become
                // visible. It is switched off again together with the overrule.
                Application.SetSystemVariable("LWDISPLAY", 1);
            }
            else
            {
                Application.SetSystemVariable("LWDISPLAY", 0);
            }

            // Regen redraws objects already on screen with or without the overrule.
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();
        }
    }
}
