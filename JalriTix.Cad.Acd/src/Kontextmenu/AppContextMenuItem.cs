using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using JalriTix.Cad.Acd.RegDL.Register;

namespace JalriTix.Cad.Acd.Kontextmenu
{
    /// <summary>
    /// this class represents an entry in the application contextmenu in AutoCAD
    /// in this case an inheritation is selected because the commandname has to be
    /// secured to give feedback to the user which Item is right clicked though the commandname will be known
    /// through that collection also a field commandName is permanently stored there
    /// the acad menu item besides contains the to be executed C#-Code (since the command is regidtered always at load
    /// with the attribute commandMethod { "1st Menu" , "commandname", localcommandname })
    /// </summary>
    public class AppContextMenuItem : MenuItem
    {
        /// <summary>
        /// The displayed title has the group stripped, while this keeps the full global name that
        /// ExecuteCommand sends.
        /// </summary>
        private string m_cmdName;

        public AppContextMenuItem(string title, string cmdName) : base(title)
        {
            m_cmdName = cmdName;
        }

        public string CommandName
        {
            get
            {
                return m_cmdName;
            }
            set
            {
                m_cmdName = value;
            }
        }
    }

    /// <summary>
    /// This will build the extension for the application contextmenu if the real dynamic can be guaranteed
    /// !!! the application contextmenu is limited to TWO(2) levels !!! due to the fact that the AutoCAD default context menu is limited though
    /// this is not a limitation of the Object. EVERY AcApplicationMenu has to be preborn that has the responsibility 
    /// that the items will be updated (at least at runtime only with a new load the context menu can be refreshed).This will not happen
    /// if a runtime call for a new entry will be made in runtime
    /// </summary>
    public class AppContextMenu
    {
        /// <summary>
        /// LoadRegistrationFiles appends to this, so a second InitContextMenu on the same instance
        /// adds every file's entries again.
        /// </summary>
        private RegisterCollection _collOfRegistrations = new RegisterCollection();
        /// <summary>
        /// Static, so RemoveContextMenu and later InitContextMenu calls see menus registered by any
        /// instance.
        /// </summary>
        private static Collection<ContextMenuExtension> _lstContextMenues;

        /// <summary>
        /// Inits the AutoLoaded Application Extension Contextmenu
        /// Always overwrites an existing ContextMenu
        /// </summary>
        public void InitContextMenu()
        {
            // Every exception is swallowed. A failure before the final loop leaves no menu
            // registered.
            try
            {
                // mus be initialized before the ContextMenu creation
                LoadRegistrationFiles();
                // Menus from an earlier call are unhooked, removed from AutoCAD and disposed
                // before rebuilding.
                if (_lstContextMenues != null)
                {
                    //Please purge its menues
                    if (_lstContextMenues.Count > 0)
                    {
                        RemoveContextMenu();
                        _lstContextMenues.Clear();
                        _lstContextMenues = new Collection<ContextMenuExtension>();
                    }
                }
                else
                {
                    _lstContextMenues = new Collection<ContextMenuExtension>();
                }
                //sortieren nach ganzem Pfad 
                //und fließt sich hierachisch in das ContextMenu nach oben ein
                _collOfRegistrations.Sort(new myGlobalCommandNameComparer());

                foreach (var item in _collOfRegistrations.RegisterObjects)
                {
                    ContextMenuExtension m_appMenu = null;
                    StringCollection groupColl = new StringCollection();
                    // "Main.Sub.Leaf" splits into ["Main","Sub","Leaf"]. Split never returns an
                    // empty array, so an empty group yields [""]. A null group throws and aborts
                    // the whole build.
                    groupColl.AddRange(((RegisterObject)item).GroupName.Split('.'));
                    if (groupColl.Count > 0)
                    {
                        //use the first one which must exist as the menu 1st level
                        //look in the list for the context menu object
                        bool foundFirst = false;
                        string toCSplit = groupColl[0];
                        foreach (var firstElement in _lstContextMenues)
                        {
                            if (firstElement.Title == toCSplit)
                            {
                                m_appMenu = firstElement;
                                foundFirst = true;
                                break;
                            }
                        }
                        if (!foundFirst)
                        {
                            m_appMenu = new ContextMenuExtension();
                            // IndexOf(toCSplit) is 0 here, so this is groupColl[0].
                            m_appMenu.Title = groupColl[groupColl.IndexOf(toCSplit)];
                            _lstContextMenues.Add(m_appMenu);
                        }
                        // subColl is the same instance as groupColl. RemoveAt shortens both, so
                        // ["Main","Sub"] becomes ["Sub"].
                        StringCollection subColl = groupColl;
                        subColl.RemoveAt(groupColl.IndexOf(toCSplit));
                        AddFirstSubItem(m_appMenu, (RegisterObject)item, subColl);
                    }
                }
                CreateEventHandler();
                foreach (var item in _lstContextMenues)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.AddDefaultContextMenuExtension(item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Second level: an item with the same text is reused, otherwise it is added. With no
        /// levels left the command goes straight onto the top menu.
        /// </summary>
        private void AddFirstSubItem(ContextMenuExtension m_appMenu, RegisterObject item,StringCollection newColl)
        {
            bool bFound = false;
            if (newColl.Count > 0)
            {
                MenuItem msubItem = null;
                foreach (var secondElement in m_appMenu.MenuItems)
                {
                    MenuItem subItem = (MenuItem)secondElement;
                    if (subItem.Text == newColl[0])
                    {
                        msubItem = subItem;
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    msubItem = new MenuItem(newColl[0].ToString());
                    m_appMenu.MenuItems.Add(msubItem);
                }
                // Consumes this level from the shared collection before descending, so each call
                // sees only the levels below it.
                StringCollection subColl = newColl;
                subColl.RemoveAt(0);
                AddSubMenuItem( msubItem, item, subColl);
            }
            else
            {
                AddCommandItem(m_appMenu, item);
            }
        }

        /// <summary>
        /// Recurses one level per call until the collection is empty, then attaches the command at
        /// the deepest item.
        /// </summary>
        private void AddSubMenuItem(MenuItem parentItem,RegisterObject item, StringCollection newColl)
        {
            bool bFound = false;
            MenuItem subItem=null;
            if (newColl.Count>0)
            {
                foreach (var secondElement in parentItem.MenuItems)
                {
                    subItem = (MenuItem)secondElement;
                    if (subItem.Text == newColl[0])
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    subItem = new MenuItem(newColl[0].ToString());
                    parentItem.MenuItems.Add(subItem);
                }
                StringCollection subColl = newColl;
                subColl.RemoveAt(0);
                AddSubMenuItem(subItem, item, subColl);
            }
            else
            {
                AddCommandItem(parentItem, item);
            }
        }
        private void AddCommandItem(MenuItem parentItem, RegisterObject item)
        {
            parentItem.MenuItems.Add(new AppContextMenuItem(item.GetGlobalCommandName(), item.GlobalName));
        }

        private void AddCommandItem(ContextMenuExtension m_appMenu, RegisterObject item)
        {
            m_appMenu.MenuItems.Add(new AppContextMenuItem(item.GetGlobalCommandName(), item.GlobalName));
        }

        /// <summary>
        /// Load registrationFiles which fill the menu context
        /// </summary>
        private void LoadRegistrationFiles()
        {
            // Reads every loader file in the folder, not only this assembly's. Files LoadConfig
            // cannot read come back null and are skipped.
            DirectoryInfo diLoadFiles = new DirectoryInfo(RegisterHandler.GetStorageFolder());
            foreach (FileInfo fi in diLoadFiles.GetFiles("*" + RegisterHandler._filenameext))
            {
                RegisterCollection registerCollection = RegisterHandler.LoadConfig(fi.FullName);
                if (registerCollection != null)
                    _collOfRegistrations.RegisterObjects.AddRange(registerCollection.RegisterObjects);
            }
        }

        /// <summary>
        /// Create internal eventhandler from the ContextMenu items
        /// </summary>
        private static void CreateEventHandler()
        {
            // Must run after all items exist. Only AppContextMenuItem leaves get a Click handler.
            foreach (ContextMenuExtension m_appMenu in _lstContextMenues)
            {
                foreach (var item in m_appMenu.MenuItems)
                {
                    HandleMnuItem((MenuItem)item, false);
                }
            }
        }

        /// <summary>
        /// checks MenuItem and handles internal the Eventhandling
        /// </summary>
        /// <param name="mnuItem"></param>
        /// <param name="remove"></param>
        private static void HandleMnuItem(MenuItem mnuItem, bool remove)
        {
            // An exact type check: a subclass of AppContextMenuItem would be walked as a submenu
            // instead.
            if (mnuItem.GetType() == typeof(AppContextMenuItem))
            {
                AppContextMenuItem appMnuItem = mnuItem as AppContextMenuItem;
                if (appMnuItem != null)
                {
                    if (!remove)
                        appMnuItem.Click += new System.EventHandler(ExecuteCommand);
                    else
                        appMnuItem.Click -= new System.EventHandler(ExecuteCommand);
                }
            }
            else
            {
                ParseSubItems(mnuItem, remove);
            }
        }
        /// <summary>
        /// parse the submenus
        /// </summary>
        /// <param name="mnuItem"></param>
        /// <param name="remove"></param>
        private static void ParseSubItems(MenuItem mnuItem, bool remove)
        {
            foreach (var item in mnuItem.MenuItems)
            {
                HandleMnuItem((MenuItem)item, remove);
            }
        }

        /// <summary>
        /// Eventhandler class for handling one object item thats defined in the private member class AppContextMenuItem
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private static void ExecuteCommand(object o, EventArgs e)
        {
            AppContextMenuItem mnuSender = (AppContextMenuItem)o;
            // The leading underscore asks AutoCAD for the global, not localized, command name, and
            // the newline submits it. "XATTACH" becomes "_XATTACH\n".
            string strCommand = string.Format("_{0}\n", mnuSender.CommandName);

            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            // Queued to the active document and echoed on the command line. With no open document
            // MdiActiveDocument is null.
            dm.MdiActiveDocument.SendStringToExecute(strCommand, false, false, true);
        }

        /// <summary>
        /// Remove ContextMenu Extensions at finalize the App
        /// </summary>
        public static void RemoveContextMenu()
        {
            //Remove Commands and EventHandler
            foreach (ContextMenuExtension m_appMenu in _lstContextMenues)
            {
                // Valid only after InitContextMenu has created the list, otherwise this throws.
                // Handlers are detached before the extension is removed and disposed.
                foreach (var item in m_appMenu.MenuItems)
                {
                    HandleMnuItem((MenuItem)item, true);
                }
                // The list itself is not cleared here; InitContextMenu does that after calling
                // this.
                Autodesk.AutoCAD.ApplicationServices.Application.RemoveDefaultContextMenuExtension(m_appMenu);
                m_appMenu.Dispose();
            }
        }
    }
}
