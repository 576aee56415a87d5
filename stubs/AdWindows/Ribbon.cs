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
        public bool ShowText { get; set; }
        public RibbonItemSize Size { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    /// <summary>A button; pressing it calls CommandHandler.Execute with the button.</summary>
    public class RibbonButton : RibbonItem
    {
        public System.Windows.Input.ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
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
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelCollection : Collection<RibbonPanel> { }

    public partial class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    /// <summary>The host's ribbon with its tabs.</summary>
    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
    }

    public static partial class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }
}

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>A result shown in the InfoCenter balloon; present so that the namespace the plug-ins import exists.</summary>
    public class ResultItem
    {
    }
}
