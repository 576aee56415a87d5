/*
 * Scans the public methods of an assembly for CommandMethod attributes. Commands declared with a
 * group go into a RegisterCollection, which is saved as the assembly's loader file. Optionally,
 * AutoCAD demand-loading registry keys are written from parallel lists of global names, local
 * names and groups. The registry location comes from GetAutoCADKey, which follows the CurVer
 * values under the current user's AutoCAD key; that relative path is then used under either the
 * current-user or the local-machine hive. Unregistering deletes the loader file and the
 * application key in both hives.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Reflection;
using System.Resources;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using JalriTix.Cad.Acd.RegDL.Register;

namespace JalriTix.Cad.Acd.RegDL
{
    /// <summary>
    /// Helper functions needed to register a command
    /// to startup and/or be available for normal AutoCAD access.
    /// </summary>
    public class RegistryUpdate
    {
        /// <summary>
        /// This method collects the commands of an assembly and writes
        /// them to the loader file of that assembly.
        /// </summary>
        /// <param name="assem">The assembly to register on demand.</param>
        /// <returns>true if the loader file already existed</returns>
        public static bool RegisterForDemandLoading(Assembly assem,bool currentUser, bool startup, bool force, bool writeRegKeys)
        {
            // The file name of this path names the loader file; the full path is the registry loader.
            string path = assem.Location;
            // Holds one RegisterObject per grouped command; this is what SaveConfig writes and
            // what the context menu later reads back.
            RegisterCollection myCommands = new RegisterCollection();

            // globCmds and locCmds are filled in step, so index i of each list belongs to the same
            // command; groups holds each group name once.
            List<string> globCmds = new List<string>();
            List<string> locCmds = new List<string>();
            List<string> groups = new List<string>();

            foreach (Module mod in assem.GetModules(true))
            {
                foreach (Type type in mod.GetTypes())
                {
                    // get all commands
                    ResourceManager myResourceManagerForLocCommand = new ResourceManager(type.FullName, assem);
                    // The type's full name is the resource base name, so localized command names
                    // are looked up in the resources belonging to the type that declares the
                    // command, with keys matched case-insensitively.
                    myResourceManagerForLocCommand.IgnoreCase = true;

                    foreach (MethodInfo mi in type.GetMethods())
                    {
                        // CustomAttributeData reads the constructor arguments without
                        // instantiating the attribute, and command attributes are recognized by
                        // the simple type name alone.
                        foreach (CustomAttributeData attr in CustomAttributeData.GetCustomAttributes(mi))
                        {
                            if (attr.Constructor.DeclaringType.Name == "CommandMethodAttribute")
                            {
                                string sDescriptionGroupName = "";
                                string sDescriptionGdbName = ""; // Default no acad command to register
                                string sDescriptionLocName = "";
                                string sDescriptionLocNameRes = "";

                                int iCountAttr = attr.ConstructorArguments.Count;
                                // With one or two arguments only local variables are set; no
                                // RegisterObject and no registry entry results, so only commands
                                // with three or more arguments reach the loader file.
                                if (iCountAttr == 1 || iCountAttr == 2)
                                {
                                    sDescriptionGdbName = attr.ConstructorArguments[0].ToString();
                                    sDescriptionLocName = sDescriptionGdbName;
                                }
                                else if (iCountAttr >= 3)
                                {
                                 
                                    // By position, the first argument is read as the group and the
                                    // second as the global command name.
                                    CustomAttributeTypedArgument sGrpName = attr.ConstructorArguments[0];
                                    CustomAttributeTypedArgument sCmdAttr = attr.ConstructorArguments[1];
                                    RegisterObject regobj = new RegisterObject();
                                   
                                    // Value as string yields null when an argument is not a
                                    // string; the object is still added, but the null checks below
                                    // keep it out of the registry lists.
                                    sDescriptionGroupName = sGrpName.Value as string; // for grouping other commands e.g. the xRef function
                                    regobj.GroupName = sDescriptionGroupName;
                                    sDescriptionGdbName = sCmdAttr.Value as string;
                                    regobj.GlobalName = sDescriptionGdbName;
                                    // Until a resource lookup succeeds, the local name equals the
                                    // global name.
                                    sDescriptionLocName = sDescriptionGdbName;
                                    regobj.LocalName = sDescriptionLocName;
                                    myCommands.RegisterObjects.Add(regobj);
                                   
                                    if (iCountAttr >= 4)
                                    {
                                        // With four or more arguments the third is treated as a
                                        // resource key. ToString renders a string argument in
                                        // quotes, so cutting the first and last character turns
                                        // the quoted text "Key1" into Key1.
                                        sDescriptionLocNameRes = attr.ConstructorArguments[2].ToString();
                                        if (sDescriptionLocNameRes != null) //description is present
                                        {
                                            //remove long brackets
                                            if (sDescriptionLocNameRes.Length > 2)
                                                sDescriptionLocNameRes = sDescriptionLocNameRes.Substring(1, sDescriptionLocNameRes.Length - 2);

                                            if (sDescriptionLocNameRes != "")
                                            {
                                                // A failed lookup, such as when the type has no
                                                // resources, is ignored and the global name stays as
                                                // the local name.
                                                try
                                                {
                                                    sDescriptionLocName = myResourceManagerForLocCommand.GetString(sDescriptionLocNameRes);
                                                    regobj.LocalName = sDescriptionLocName;
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                    // Only commands with a non-null global name go into the
                                    // registry lists.
                                    if (sDescriptionGdbName != null)
                                    {
                                        globCmds.Add(sDescriptionGdbName);
                                        locCmds.Add(sDescriptionLocName);

                                        if (sDescriptionGroupName != null)
                                            if (!groups.Contains(sDescriptionGroupName))
                                                groups.Add(sDescriptionGroupName);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Existence is checked before saving because SaveConfig creates or overwrites the
            // file. This flag is the return value, so RegisterAssemblyForContext can tell a new
            // loader file (false) from an existing one.
            Boolean exists = false;
            FileInfo fi = new FileInfo(Register.RegisterHandler.GetLoaderFile(path));
            if (fi.Exists)
            {
                exists = true;
            }
            // The whole collection is rewritten each time, replacing earlier registrations of this
            // assembly; save errors are swallowed inside SaveConfig.
            Register.RegisterHandler.SaveConfig(myCommands, Register.RegisterHandler.GetLoaderFile(path));
            if (writeRegKeys)
            {
                // LOADCTRLS: 2 loads at startup, 12 loads on command invocation or request.
                int flags = startup ? 2 : 12;
                // The registry entry is keyed by the assembly's simple name, and LOADER points at
                // the assembly's full location.
                CreateDemandLoadingEntries(assem.GetName().Name, path, globCmds, locCmds, groups, flags, currentUser, force);
            }
            return exists;
        }

        /// <summary>
        /// Unregisters an assembly for demand loading.
		/// </summary>
		/// <param name="assem">The assembly to unregister.</param>
		/// <returns>true, if successful.</returns>
		public static bool UnregisterForDemandLoading(
            Assembly assem)
        {
            string appName=assem.GetName().Name;

            // Delete the file 
            FileInfo fi = new FileInfo(Register.RegisterHandler.GetLoaderFile(assem.Location));
            // Deleting the loader file means the next InitContextMenu no longer picks up these
            // commands.
            if (fi.Exists)
            {
                fi.Delete();
            }
            // Both hives are attempted whatever the other's result. True needs both deletions to
            // succeed, so an application registered in only one hive returns false even though it
            // was removed there.
            bool bCurrentUser= RemoveDemandLoadingEntries(appName,true);
            bool bLocalMachine = RemoveDemandLoadingEntries(appName, false);

            return bCurrentUser && bLocalMachine;
        }

		private static bool CreateDemandLoadingEntries(string appName,string path,List<string> globCmds,List<string> locCmds,
        List<string> groups,int flags,bool currentUser,bool force)
        {
            string sAcadKey = GetAutoCADKey();
            // The relative key from GetAutoCADKey is read from the current-user hive but applied
            // here to whichever hive is chosen.
            RegistryKey hive = currentUser ? Registry.CurrentUser : Registry.LocalMachine;

            // CreateSubKey opens the Applications key or creates it when missing.
            using (RegistryKey appsKey = hive.CreateSubKey(sAcadKey + "\\Applications"))
            {
                // Without force, an existing subkey of the same name is left untouched and false
                // is returned; with force, its values are overwritten.
                if (!force)
                {
                    foreach (string subKeyName in appsKey.GetSubKeyNames())
                    {
                        if (subKeyName.Equals(appName))
                            return false;
                    }
                }

                using (RegistryKey appKey = appsKey.CreateSubKey(appName))
                {
                    appKey.SetValue("DESCRIPTION", appName, RegistryValueKind.String);
                    appKey.SetValue("LOADCTRLS", flags, RegistryValueKind.DWord);
                    appKey.SetValue("LOADER", path, RegistryValueKind.String);
                    appKey.SetValue("MANAGED", 1, RegistryValueKind.DWord);

                    // Each command becomes a value named after the global name, with the local
                    // name as data; this happens only when both lists line up and are non-empty.
                    if (globCmds.Count == locCmds.Count && globCmds.Count > 0)
                    {
                        using (RegistryKey cmdKey = appKey.CreateSubKey("Commands"))
                        {
                            for (int i = 0; i < globCmds.Count; i++)
                            {
                                cmdKey.SetValue(globCmds[i], locCmds[i], RegistryValueKind.String);
                            }
                        }
                    }

                    if (groups.Count > 0)
                    {
                        using (RegistryKey grpKey = appKey.CreateSubKey("Groups"))
                        {
                            foreach (string sGrp in groups)
                            {
                                // Each group name is stored as both value name and data.
                                grpKey.SetValue(sGrp, sGrp, RegistryValueKind.String);
                            }
                        }
                    }
                }
            }

            return true;
        }

        private static bool RemoveDemandLoadingEntries(string appName,bool currentUser)
        {
            try
            {
                // Any failure ends in the catch and yields false: a missing Applications key,
                // where OpenSubKey returns null; an absent application subkey; or denied access.
                string sAcadKey = GetAutoCADKey();
                RegistryKey hklm = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
                using (RegistryKey ak = hklm.OpenSubKey(sAcadKey + "\\Applications", true))
                {
                    ak.DeleteSubKeyTree(appName);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows two CurVer pointers: the one under Software\Autodesk\AutoCAD names the release
        /// key, and the one inside that names the product key. The result is that key's path
        /// relative to the hive; for example HKEY_CURRENT_USER\Software\Autodesk\AutoCAD\R\P
        /// becomes Software\Autodesk\AutoCAD\R\P after the hive name and one backslash are cut.
        /// </summary>
        private static string GetAutoCADKey()
        {
            RegistryKey hklm = Registry.CurrentUser;
            string acadKey = "Software\\Autodesk\\AutoCAD";
            // If the current user has no AutoCAD key, ak is null and the GetValue call throws, so
            // callers get an exception rather than a path.
            using (RegistryKey ak = hklm.OpenSubKey(acadKey))
            {
                string curVer = ak.GetValue("CurVer") as string;
                if (curVer == null)
                {
                    throw new System.Exception("Could not find major CurVer.");
                }
                using (RegistryKey ver = ak.OpenSubKey(curVer))
                {
                    string localVer = ver.GetValue("CurVer") as string;
                    if (localVer == null)
                    {
                        throw new System.Exception("Could not find local/vertical CurVer.");
                    }
                    using (RegistryKey lver = ver.OpenSubKey(localVer))
                    {
                        return lver.Name.Substring(hklm.Name.Length + 1);
                    }
                }
            }
        }
    }

}
