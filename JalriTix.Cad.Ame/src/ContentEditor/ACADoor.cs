/*
 * Keeps one log dialog per instance and wires its zoom button, so that a click zooms the active
 * drawing to the handle the dialog reports for its current entry.
 */
using System;

using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

using JalriTix.Windows.Forms.Replacement;
using JalriTix.LogManager;

using Autodesk.Aec.DatabaseServices;

namespace JalriTix.Cad.Ame.ContentEditor
{
    public class ACADoor
    {
        /// <summary>
        /// Created in the constructor and never replaced, so the zoom handler always reads from
        /// this same dialog.
        /// </summary>
        private LogDLG _log;
        /// <summary>
        /// Default constructor for ACADoor
        /// </summary>
        public ACADoor()
        { 
            this._log = new LogDLG();
            this._log.ZoomButton.Click += new System.EventHandler(ZoomButton_Click);
        }

        private void ZoomButton_Click(object sender, EventArgs e)
        {
            // Any exception from reading the handle or zooming is swallowed, so a failed zoom
            // shows nothing to the user.
            try
            {
                if (this._log != null)
                {
                    // Zoom to the item causing the warning
                    new ZoomTools().ZoomToHandle(this._log.GetCurrentHandle());
                }
            }
            catch (Exception)
            { }
        }

    }
}
