/*
 * Ribbon helpers. SetVisibility shows or hides a module's panel according to the user's saved
 * module list. CreateDummyButton moves a placeholder item from the EIR Editor panel of the
 * "belmevex suite" tab into Revit's Quick Access Toolbar. It works through
 * Autodesk.Windows.ComponentManager rather than the Revit UI API. It finds the tab by Id, the
 * panel by its translated title and the item by a composed Id, so it depends on the names
 * AddinInterface used when building the ribbon.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Properties;
using Belmevex.Suite.RVT.Services;
using LicenseManagement.ApiClient.Module;
using Serilog.Events;

namespace Belmevex.Suite.RVT.Utils
{
    internal class RibbonUtils : PluginBase
    {
        internal static void SetVisibility(Autodesk.Revit.UI.RibbonPanel panel, Module module)
        {
            try
            {
                // Visible only when the saved list holds the module's ToString() exactly, as
                // written by UserPreferences.FillUserSettings; an empty list hides every panel.
                if (!Settings.Default.VisibleModules.Contains(module.ToString()))
                {
                    panel.Visible = false;
                    return;
                }

                panel.Visible = true;
                
            }
            catch (Exception e)
            {
                LogService.Log(string.Format("{0} visibility could not be set on ribbon. Reason: {1}", module, e.Message), LogEventLevel.Error);
            }
        }

        public static void CreateDummyButton()
        {

            //First: remove the DummyButton from the ribbon
            RibbonControl ribbon = ComponentManager.Ribbon;
            RibbonTab rTab = null;
            Autodesk.Windows.RibbonPanel rPanel = null;
            Autodesk.Windows.RibbonItem rItemDummy = null;


            string tab = "belmevex suite";
            string panel = TranslationProvider.GetTranslation("EIR Editor");

            // Composite Id built from the tab, the translated panel title and Dummy_SelChanged, so
            // it changes with the UI language.
            string id = "CustomCtrl_%CustomCtrl_%"+tab+"%"+panel+"%Dummy_SelChanged";
            foreach (RibbonTab item in ribbon.Tabs)
            {
                if (item.Id == tab)
                {
                    rTab = item;
                    foreach (Autodesk.Windows.RibbonPanel p in item.Panels)
                    {
                        if (p.Source.Title == panel)
                        {
                            rPanel = p;
                            foreach (Autodesk.Windows.RibbonItem it in p.Source.Items)
                            {
                                if (it.Id == id)
                                {
                                    rItemDummy = it;
                                    break;
                                }
                            }
                        }
                    }

                    // Stops after the first tab with that Id, whether or not the panel or item was
                    // found there.
                    break;
                }
            }

            // Nothing happens unless the tab, panel and item were all found.
            if (rPanel != null && rItemDummy != null && rTab != null)
            {
                //Now: find the position of the Print button we'll need this later
                int n = 0;
                // n ends as the number of entries with a non-blank Id up to and including Print,
                // e.g. Id'd entries Open, Save, Print give n = 3. Without Print, it counts all
                // Id'd entries.
                foreach (Autodesk.Windows.RibbonItem it in ComponentManager.QuickAccessToolBar.Items)
                {
                    if (!String.IsNullOrWhiteSpace(it.Id))
                    {
                        n++;
                        if (it.Id == "ID_REVIT_FILE_PRINT")
                            break;
                    }
                }

                //Then: add the DummyButton do the Quick Access Toolbar, between Save and Print
                if (n < ComponentManager.QuickAccessToolBar.Items.Count)
                {
                    ComponentManager.QuickAccessToolBar.InsertStandardItem(n, rItemDummy);
                }
                else
                {
                    ComponentManager.QuickAccessToolBar.AddStandardItem(rItemDummy);
                }

                // Removed from the panel after being placed on the toolbar, so it no longer
                // appears on the ribbon.
                rPanel.Source.Items.Remove(rItemDummy);

                if (rTab.Panels.Count == 0)
                {
                    rTab.IsVisible = false;
                }
            }
        }
    }
}
