/*
 * Converts hexadecimal handle strings to 64-bit values. storeHandle writes the ObjectId of the
 * named objects dictionary to the command line, packs its handle into a ResultBuffer, parses that
 * handle back as hex into a Handle and passes it to the database lookup.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Windows.Forms;

namespace JalriTix.Cad.Acd.Utilities
{
    public static class HandleHelper
    {

        #region Methods

        /// <summary>
        /// Convert a Handle from a XReference from String to Long
        /// </summary>
        /// <param name="sHandleXref">Handle String</param>
        /// <returns>Handle Long</returns>
        public static Int64 GetLongValueForStringHandle(string sHandleXref)
        {
            // The text is parsed in base 16, so "1F" gives 31, and non-hex text throws a
            // FormatException.
            return Convert.ToInt64(sHandleXref, 16);
        }

        #endregion
        public static void storeHandle()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            ObjectId idNod = db.NamedObjectsDictionaryId;
            ed.WriteMessage("\nObjectId of NOD = " + idNod.ToString());

            // The handle is stored under DxfCode.Handle and then read back as the first
            // TypedValue.
            ResultBuffer idBuf = new ResultBuffer(new TypedValue((Int32)DxfCode.Handle, idNod.Handle));
            TypedValue idValue = idBuf.AsArray()[0];

            Int64 longBufferValue = Convert.ToInt64(idValue.Value.ToString(), 16); //This converts from base 16.

            Handle hStored = new Handle(longBufferValue);
            db.GetObjectId(false, hStored, 0);

            ed.WriteMessage("\nObjectId using the handle = " + idNod.ToString());
        }
    }
}
