/*
 * Changes how schematics, lines and circles are displayed. WorldDraw draws a tube along each
 * schematic, and SetAttributes gives lines and circles fixed colors and lineweights. Overrule
 * switches overruling and lineweight display together and regenerates the drawing.
 */
using System;
using JalriTix.Cad.Acd.Utilities;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = Autodesk.AutoCAD.Runtime.Exception;


namespace JalriTix.Cad.Ame.ContentEditor.Schematic
{
    public class SchematicDrawOverrule : DrawableOverrule
    {
        #region Member
        public static SchematicDrawOverrule theOverrule = new SchematicDrawOverrule();
        /// <summary>
        /// Tube radius in drawing units, shared by all instances.
        /// </summary>
        static double Radius = .5;
        SweepOptions sweepOpts = new SweepOptions();
        #endregion


        #region Overruling Methode

        /// <summary>
        /// The tube is drawn only for schematics that have an object id. Returning true means no
        /// viewport-specific drawing is requested. Any other drawable goes straight to the base
        /// implementation.
        /// </summary>
        public override bool WorldDraw(Drawable d, WorldDraw wd)
        {
            if (d is Autodesk.Aec.Building.DatabaseServices.Schematic)
            {
                Autodesk.Aec.Building.DatabaseServices.Schematic sc = (Autodesk.Aec.Building.DatabaseServices.Schematic)d;
                base.WorldDraw(sc, wd);
                if (!sc.Id.IsNull)
                {

                    // The current true color is saved and restored after the tube so later
                    // geometry keeps it.
                    EntityColor entityColor = wd.SubEntityTraits.TrueColor;
                    wd.SubEntityTraits.TrueColor = new EntityColor(0xAFAFFF);
                    wd.SubEntityTraits.LineWeight = LineWeight.LineWeight000;

                    // The circle's normal is the start-to-end vector, so extruding along that
                    // vector gives a tube spanning the schematic. For example, start (0,0,0) and
                    // end (10,0,0) give a 10-unit tube along X.
                    Circle circle = new Circle(sc.StartPoint, sc.EndPoint - sc.StartPoint, Radius);
                    ExtrudedSurface surface = new ExtrudedSurface();
                    try
                    {
                        // A failed extrusion only prints a message; drawing and disposal still
                        // follow.
                        surface.CreateExtrudedSurface(circle, sc.EndPoint - sc.StartPoint, sweepOpts);
                    }
                    catch
                    {
                        Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nFailed with CreateExtrudedSurface.");
                    }
                    circle.Dispose();
                    surface.WorldDraw(wd);
                    surface.Dispose();


                    wd.SubEntityTraits.TrueColor = entityColor;
                }
                return true;
            }
            else
            {
                return base.WorldDraw(d, wd);
            }

        }

        /// <summary>
        /// Lines get color index 6 at 0.40 mm and circles get color index 2 at 0.60 mm. The base
        /// flags are returned unchanged.
        /// </summary>
        public override int SetAttributes(Drawable d, DrawableTraits t)
        {
            int drawableId = base.SetAttributes(d, t);

            if (d is Autodesk.AutoCAD.DatabaseServices.Line)
            {
                t.Color = 6;
                t.LineWeight = LineWeight.LineWeight040;
                return drawableId;

            }
            if (d is Autodesk.AutoCAD.DatabaseServices.Circle)
            {
                t.Color = 2;
                t.LineWeight = LineWeight.LineWeight060;
            }

            return drawableId;
        }
        #endregion

        #region Public Methode

        /// <summary>
        /// LWDISPLAY follows the flag so overridden lineweights show. REGEN3 is queued to run
        /// later, while Editor.Regen regenerates at once.
        /// </summary>
        public static void Overrule(bool enable)
        {
            Autodesk.AutoCAD.Runtime.Overrule.Overruling = enable;
            if (enable)
            {
                Application.SetSystemVariable("LWDISPLAY", 1);
            }
            else
            {
                Application.SetSystemVariable("LWDISPLAY", 0);
            }
            Document cm = Application.DocumentManager.MdiActiveDocument;
            cm.SendStringToExecute("REGEN3\n", true, false, false);
            cm.Editor.Regen();
        }
        #endregion


    }
}
