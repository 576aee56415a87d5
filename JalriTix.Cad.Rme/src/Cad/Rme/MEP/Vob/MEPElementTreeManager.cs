/*
 * Saves an MEPElementTree to a file as UTF-8 XML through the generic object serializer; any
 * exception is shown in a message box instead of reaching the caller.
 */
using JalriTix.ObjectXmlSerializer;
using System;
using System.Text;
using System.Windows.Forms;

namespace JalriTix.Cad.Rme.MEP.Vob {
    public static class MEPElementTreeManager {
        /// <summary>
        /// Passes values to MEPElementTreeManager
        /// </summary>
        /// <param name="mColl">MEPElementTree</param>
        /// <param name="filename">string</param>
        public static void TreeStructureSave(MEPElementTree mColl, string filename) {
            try {
                ObjectXMLSerializer<MEPElementTree>.Save(mColl, filename, Encoding.UTF8);
            } catch (Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
