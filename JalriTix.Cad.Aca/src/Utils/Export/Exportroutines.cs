/*
 * Exports the active drawing to a plain 2D drawing and carries its companion XML file along. A
 * drawing counts as a module only when an XML file with the same base name sits beside it, and
 * both the registration question and the export run only for such drawings. The export deletes any
 * earlier output, sends the export command with file and command dialogs switched off, then copies
 * the XML to the export's base name and rewrites the Name attribute of its File elements to match.
 */
using System;
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Forms;

using System.Xml;
using ADDB = Autodesk.AutoCAD.DatabaseServices;
using CD = JalriTix.Cad.Acd;

namespace JalriTix.Cad.Aca.Utils.Export
{
    public class Exportroutines
    {

        #region und hier der variablen teil...
        /// <summary>
        /// Identifiers passed to the registration class; the constructor overwrites the module
        /// name.
        /// </summary>
        private string sCompany = "JalriTix";
        private string sModuleName = "AcaExport";
        private string sCommandName = "AcaToAcdExport";
        #endregion

        public Exportroutines()
		{
			// The module name becomes this class's own type name, replacing the initial value.
			sModuleName = GetType().Name;
		}

        /// <summary>
        /// Asks whether the current drawing takes part in the export
        /// and stores the answer using the registration class.
        /// </summary>
        public void CheckRegistration()
        {
			CD.Utilities.AppRegistration aRegistration = new CD.Utilities.AppRegistration();
            string sFilename = AcApp.DocumentManager.MdiActiveDocument.Name;
            // Drawings without a companion XML are neither asked nor registered.
            if(IsModule(sFilename))
            {
                DialogResult dlgResult = MessageBox.Show("Soll die aktuelle Zeichnung in den Export zu purem AutoCAD mit aufgenommen werden?", sCommandName, MessageBoxButtons.YesNo);

                if (dlgResult == DialogResult.Yes)
                {
                    Xrecord objXrecord = new Xrecord();
                    // Yes stores the text value "1" under DXF group code 1; No stores a boolean
                    // false under group code 290.
                    objXrecord.Data = new ResultBuffer(new TypedValue(1, "1"));

                    aRegistration.CheckRegistrationInformationForDWG(sCompany, sModuleName, sCommandName, ref objXrecord, true);
                }
                else if (dlgResult == DialogResult.No)
                {
                    Xrecord objXrecord = new Xrecord();
                    objXrecord.Data = new ResultBuffer(new TypedValue(290, false));

                    aRegistration.CheckRegistrationInformationForDWG(sCompany, sModuleName, sCommandName, ref objXrecord, true);
                }
            }
        }

        #region Export to AutoCAD
        /// <summary>
        /// Asks for confirmation and, for a module drawing, derives the export path in the same
        /// folder, e.g. plan.dwg becomes plan_EXPORT2D.dwg. It then removes any old export, starts
        /// the export and copies the XML.
        /// </summary>
        public void ExportCurrentDBToAcad2010()
        {
            DialogResult dlgResult = MessageBox.Show("Soll die aktuelle Zeichnung zu AutoCAD exportiert werden?\n", "AcadExport", MessageBoxButtons.YesNo);

            if (dlgResult == DialogResult.Yes)
            {
                string sFilename = AcApp.DocumentManager.MdiActiveDocument.Name;

                string sFilenameExport = "";
                if (IsModule(sFilename))
                {
                    sFilenameExport = Path.GetDirectoryName(sFilename);
                    sFilenameExport = Path.Combine(sFilenameExport, Path.GetFileNameWithoutExtension(sFilename) + "_EXPORT2D" + Path.GetExtension(sFilename));

                    // The quotes keep a path that contains spaces in one piece when it is typed at
                    // the command line.
                    string sCombinedFilename = "\"" + sFilenameExport + "\"";

                    // The file check uses the unquoted path; only the command string gets the
                    // quoted one.
                    DeleteOld2DExport(sFilenameExport);

                    StartExport(sCombinedFilename);

                    //jetzt muss noch die xml-datei kopiert werden
                    CopyXML(sFilename, sFilenameExport);
                }
            }
        }

        private void DeleteOld2DExport(string sCombinedFilename)
        {
            if (System.IO.File.Exists(sCombinedFilename))
            {
                System.IO.File.Delete(sCombinedFilename);
            }
        }

        /// <summary>
        /// Copies e.g. plan.xml to plan_EXPORT2D.xml, overwriting any existing copy, then rewrites
        /// names inside it; every exception is swallowed.
        /// </summary>
        private void CopyXML(string sCurrFilename, string sTargetFilename)
        {
            try
            {
                string sTargetXMLFile = "";
                string sCurrentXMLFile = "";
                sCurrentXMLFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sCurrFilename), System.IO.Path.GetFileNameWithoutExtension(sCurrFilename) + ".xml");
                sTargetXMLFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sTargetFilename), System.IO.Path.GetFileNameWithoutExtension(sTargetFilename) + ".xml");

                if (System.IO.File.Exists(sCurrentXMLFile))
                {
                    System.IO.File.Copy(sCurrentXMLFile, sTargetXMLFile, true);
                }

                ReOrganizeXML(sTargetXMLFile);
            }
            catch (Exception)
            {
                
                
            }
        }

        /// <summary>
        /// Runs load, rename and write-back in that order; the name written is the XML file's base
        /// name, e.g. plan_EXPORT2D.
        /// </summary>
        private void ReOrganizeXML(string sXMLFile)
        {
            System.Xml.XmlDocument xDoc = new XmlDocument();

            OpenXML(ref xDoc, sXMLFile);
            ModifyFilenameInXML(ref xDoc, System.IO.Path.GetFileNameWithoutExtension(sXMLFile));

            WriteAndCloseXML(ref xDoc, sXMLFile);
        }

        private bool OpenXML(ref System.Xml.XmlDocument myXMLDocument, string sXMLFile)
        {
            try
            {
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                myXMLDocument.XmlResolver = null;
                myXMLDocument.Load(sXMLFile);
                return true;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Exception: {0}", ex.ToString());
                return false;
            }
        }

        private bool WriteAndCloseXML(ref System.Xml.XmlDocument xDoc, string sFilename)
        {
            bool bWasOk = false;

            // The document is written as UTF-8 to the path it was loaded from, replacing that
            // file; Close releases the file before the method returns.
            System.Xml.XmlWriter iXTW = new XmlTextWriter(sFilename, System.Text.Encoding.UTF8);

            // let the document write itself to the file
            xDoc.WriteContentTo(iXTW);

            // flush the data
            iXTW.Flush();

            // close the file
            iXTW.Close();

            xDoc = null;
            return bWasOk;
        }

        /// <summary>
        /// Sets every Name attribute on any File element to the new value; other attributes and
        /// elements are left as they are.
        /// </summary>
        private void ModifyFilenameInXML(ref System.Xml.XmlDocument xDoc, string sFilename)
        {
            XmlNodeList FileList = xDoc.GetElementsByTagName("File");

            foreach (XmlNode node in FileList)
            {
                if (node.Name == "File")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name == "Name")
                        {
                            attr.Value = sFilename;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when an XML file with the same base name exists beside the drawing, e.g.
        /// plan.xml next to plan.dwg.
        /// </summary>
        private bool IsModule(string sFilename)
        {
            bool bWasIs = false;
            string sModuleFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sFilename), System.IO.Path.GetFileNameWithoutExtension(sFilename) + ".xml");
            if(System.IO.File.Exists(sModuleFile))
            {
                bWasIs = true;
            }
            return bWasIs;
        }


        private void StartExport(string sFilename)
        {
            try
            {
                // Each \n acts as Enter: FILEDIA and CMDDIA are set to 0 so the export command
                // takes the path from the command line instead of opening dialogs, and both are
                // set back to 1 afterwards.
                string sCommand = string.Format("filedia\n0\ncmddia\n0\n_AECEXPORTTOAUTOCAD2010\n{0}\ncmddia\n1\nfiledia\n1\n", sFilename);


                JalriTix.Cad.Acd.Utilities.General.SendString(sCommand);
            }
            catch (System.Exception)
            {
               
            }
        }
        #endregion
    }
}
