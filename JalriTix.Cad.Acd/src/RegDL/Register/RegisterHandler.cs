/*
 * Maps assemblies to loader files in a per-user application-data folder and reads or writes those
 * files as XML-serialized RegisterCollection objects. RegistryUpdate saves one file per registered
 * assembly. The context menu later lists every file with the shared extension in that folder and
 * loads each one. Both load and save swallow errors, so callers see a missing or broken file only
 * as a null result or as a file that was never written.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using JalriTix.ObjectXmlSerializer;

namespace JalriTix.Cad.Acd.RegDL.Register
{
    /// <summary>
    /// this class handles the writing and the reading of a registration entry
    /// </summary>
    public static class RegisterHandler
    {
        /// <summary>
        /// gets the Storagefolder at %APPDATA%\\JalriTix\JalriTixLoader
        /// </summary>
        /// <returns></returns>
        public static string GetStorageFolder()
        {
            string sJalriTixLoaderDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                        @"JalriTix\JalriTixLoader");

            DirectoryInfo diCommandConfigDlgLoaderFiles = new DirectoryInfo(sJalriTixLoaderDir);
            // The folder is created on first use, so callers can enumerate it without checking
            // that it exists.
            if (!diCommandConfigDlgLoaderFiles.Exists)
                diCommandConfigDlgLoaderFiles.Create();
            return diCommandConfigDlgLoaderFiles.FullName;
        }

        public static string GetLoaderFile(string sFileFullName)
        {
            string sLoaderFolderName = GetStorageFolder();
            // Only the file name of the input counts: for example C:\bin\Tools.dll becomes
            // Tools.xmlregload in the storage folder, so two assemblies with the same name share
            // one loader file.
            string sLoaderFileName = Path.GetFileNameWithoutExtension(sFileFullName) + _filenameext;
            return Path.Combine(sLoaderFolderName, sLoaderFileName);
        }

        /// <summary>
        /// Static methode for loading an instance at Xmlfile
        /// </summary>
        /// <param name="sFilename">Configuration file</param>
        /// <returns></returns>
        public static RegisterCollection LoadConfig(string sFilename)
        {
            RegisterCollection coll = null;
            try
            { 
                // A missing file and a file that fails to deserialize both produce null, which
                // callers must check.
                if (File.Exists(sFilename))
                {
                    coll = ObjectXMLSerializer<RegisterCollection>.Load(sFilename);
                }
            }
            catch (Exception)
            {
                coll = null;
            }
            return coll;
        }

        #region Save Methods

        public static void SaveConfig(RegisterCollection coll, string sFilename)
        {
            try
            {
                ObjectXMLSerializer<RegisterCollection>.Save(coll, sFilename, Encoding.UTF8);
            }
            catch(Exception)
            {
            }
        }

        #endregion
        /// <summary>
        /// This extension is also the search pattern the context menu uses to find loader files, so
        /// changing it leaves existing files unfound.
        /// </summary>
        public static string _filenameext=".xmlregload"; 
    }
}
