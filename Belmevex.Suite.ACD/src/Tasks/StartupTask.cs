/*
 * Builds the plug-in's ribbon tab once the licences have been fetched: Execute awaits
 * FetchLicenses and only then calls CreateRibbon. CreateRibbon adds one panel per module, filled
 * by reflection with a button for each CommandMethod attribute on that module's command class, and
 * then a Help panel whose buttons carry the addresses from Modules.Commands. The panels go into
 * the static panel fields and the tab into CommandCollection.MyTab, and SetPanelVisibilities runs
 * last, after all of them are assigned. Every button is handled by SimpleButtonCmdHandler, which
 * reads its CommandParameter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Belmevex.Suite.ACD.Modules;
using Belmevex.Suite.ACD.Utils;
using JalriTix.Cad.Acd.Utilities.Ribbon;
using static Belmevex.Suite.ACD.Modules.ModuleManager;

namespace Belmevex.Suite.ACD.Tasks
{
    /// <summary>
    /// What the plug-in does once AutoCAD is idle: fetch the licences, then build the
    /// "Belmevex Suite" ribbon tab with a panel per module and the Help panel.
    /// </summary>
    public class StartupTask
    {
        public const string TAB_TITLE = "Belmevex Suite";

        public async Task Execute()
        {
            // CreateRibbon runs only after the licence fetch has completed.
            await FetchLicenses();
            CreateRibbon();
        }

        private static void CreateRibbon()
        {
            var tab = new RibbonTab { Id = "BELMEVEX_SUITE", Title = TAB_TITLE };
            // AddPanel appends to the tab, so the panels appear in the order of these calls. The
            // returned panels are kept in the static fields.
            PropertyExchangePanel = AddPanel(tab, AutoCADModule.propertyexchange, typeof(Modules.PropertyExchange.Commands));
            PrivaRoPanel = AddPanel(tab, AutoCADModule.ameprivaro, typeof(Modules.privaRo.Commands));
            CAFMToolsPanel = AddPanel(tab, AutoCADModule.cafmtools, typeof(Modules.CAFMTools.Commands));
            AMEUtilsPanel = AddPanel(tab, AutoCADModule.ameutils, typeof(Modules.AMEUtils.Commands));

            var urls = new Modules.Commands();
            Help.HelpSplitButton = new RibbonSplitButton { Id = "BELMEVEX_HELP", Text = "Help", ShowText = true, Size = RibbonItemSize.Large };
            Help.HelpSplitButton.Items.Add(Button("EULA", urls.EulaUrl));
            Help.HelpSplitButton.Items.Add(Button("Release notes", urls.ReleaseNotesUrl));
            // The Update button is kept in Help.UpdateButton as well as being added to the split
            // button, so code holding Help can reach it directly.
            Help.UpdateButton = Button("Update", urls.UpdatePageUrl);
            Help.HelpSplitButton.Items.Add(Help.UpdateButton);
            HelpPanel = new RibbonPanel { Source = new RibbonPanelSource { Title = "Help" } };
            HelpPanel.Source.Items.Add(Help.HelpSplitButton);
            tab.Panels.Add(HelpPanel);

            // The tab is added to the ribbon only once all of its panels are in it.
            ComponentManager.Ribbon.Tabs.Add(tab);
            CommandCollection.MyTab = tab;
            // This runs last, after every panel field has been assigned.
            SetPanelVisibilities();
        }

        /// <summary>The module's panel, titled with its display name, with a button per command.</summary>
        private static RibbonPanel AddPanel(RibbonTab tab, AutoCADModule module, Type commands)
        {
            // Reads the Display attribute on the enum field with the value's name, e.g.
            // AutoCADModule.cafmtools gives the field "cafmtools" and then its Display Name. The
            // field must carry that attribute.
            var title = typeof(AutoCADModule).GetField(module.ToString()).GetCustomAttribute<DisplayAttribute>().Name;
            var panel = new RibbonPanel { Source = new RibbonPanelSource { Title = title } };
            // GetMethods returns the public methods, inherited ones included. Only CommandMethod
            // attributes produce buttons, one per attribute, so a method with two attributes
            // yields two buttons.
            foreach (var method in commands.GetMethods())
            {
                foreach (CommandMethodAttribute command in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                {
                    // The text is the global command name and the parameter is that name with a
                    // leading underscore, e.g. "EXPORTCSV" gives "_EXPORTCSV". The handler sends
                    // this to the command line.
                    panel.Source.Items.Add(Button(command.GlobalName, "_" + command.GlobalName));
                }
            }
            tab.Panels.Add(panel);
            return panel;
        }

        private static RibbonButton Button(string text, string commandOrUrl)
        {
            // The Id is the text, so buttons with the same text share an Id. Each button gets its
            // own handler, which reads CommandParameter when the button is pressed.
            return new RibbonButton { Id = text, Text = text, ShowText = true, Size = RibbonItemSize.Large, CommandParameter = commandOrUrl, CommandHandler = new SimpleButtonCmdHandler() };
        }
    }
}
