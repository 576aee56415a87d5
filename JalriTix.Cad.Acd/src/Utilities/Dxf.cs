using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.IO;
using System.Windows.Forms;

namespace JalriTix.Cad.Acd.Utilities
{
    public class Dxf
    {
        // Converts a DXF file into a DWG file with the same name
        public static void CreateDBFromDXF(string dxfFileName)
        {
            Database baseDb = null;
            try
            {
                // Create a database in the background based on the presence of a DXF file
                using (baseDb = new Database(false, true))
                {
                    // A missing file is ignored with no message and no output is written.
                    if (File.Exists(dxfFileName))
                    {
                        // Write the import log beside the DXF file
                        baseDb.DxfIn(dxfFileName, Path.ChangeExtension(dxfFileName, ".log"));
                        // The DWG is written next to the DXF and overwrites an existing file of
                        // the same name.
                        baseDb.SaveAs(Path.ChangeExtension(dxfFileName, ".dwg"), DwgVersion.Current);
                    }
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.Message);
            }
        }
    }
}
