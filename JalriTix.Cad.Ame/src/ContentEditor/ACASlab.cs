/*
 * Keeps one log dialog per instance and wires its zoom button, so that a click zooms the active
 * drawing to the handle of the dialog's current entry.
 */
using System;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Acd.Utilities;

using JalriTix.Windows.Forms.Replacement;
using JalriTix.LogManager;

using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace JalriTix.Cad.Ame.ContentEditor
{
    public class ACASlab
    {
        /// <summary>
        /// Created once in the constructor; the zoom handler reads the current handle from this
        /// same dialog.
        /// </summary>
        private LogDLG _log;
        public ACASlab()
        {
            this._log = new LogDLG();
            this._log.ZoomButton.Click += new System.EventHandler(ZoomButton_Click);
        }

        private void ZoomButton_Click(object sender, EventArgs e)
        {
            // Any exception from reading the handle or zooming is swallowed.
            try
            {
                if (this._log != null)
                {
                    // Zoom to the item causing the warning
                    new ZoomTools().ZoomToHandle(this._log.GetCurrentHandle());
                }
            }
            catch (System.Exception)
            { }
        }
    }
}
