// Stand-in for AdWindows.dll: the Autodesk.Windows ribbon objects (tabs, panels, panel sources, buttons) as plain
// objects; the host programs print what a plug-in puts on them.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Standard = 0,
        Large = 1
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
    }

    public class RibbonSplitButton : RibbonButton
    {
    }

    public class RibbonItemCollection : Collection<RibbonItem> { }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelCollection : Collection<RibbonPanel> { }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }
}

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>A result shown in the InfoCenter balloon; present so that the namespace the plug-ins import exists.</summary>
    public class ResultItem
    {
    }
}
