/*
 * Static ribbon state shared across the add-in: a map from button id to command data, which the
 * ribbon command handler reads on every click, and the tab that ContainsPanel searches. Both
 * fields start null until assigned elsewhere.
 */
using System.Collections.Generic;
using Autodesk.Windows;

namespace JalriTix.Cad.Acd.Utilities.Ribbon
{
    public static class CommandCollection
    {
        static public Dictionary<string, CommandData> CommandData;

        static public RibbonTab MyTab;

        /// <summary>
        /// Returns true as soon as a panel's source title equals panelname exactly. It returns
        /// false when no tab is set, when the tab has no panels, or when no title matches; panels
        /// without a source are skipped.
        /// </summary>
        static public bool ContainsPanel(string panelname)
        {
            bool result = false;
            if (MyTab != null)
            {
                foreach (RibbonPanel p in MyTab.Panels)
                {
                    if (p.Source != null)
                    {
                        if (p.Source.Title == panelname)
                        {
                            result = true;
                            break;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }
}
