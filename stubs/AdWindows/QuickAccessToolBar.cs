// Stand-in for AdWindows.dll: the Quick Access Toolbar of ComponentManager, a tab's visibility and the change
// notification a tab raises (the Revit add-in moves a button to the toolbar and listens to the Modify tab).
using System.ComponentModel;

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static QuickAccessToolBarSource QuickAccessToolBar { get; } = new QuickAccessToolBarSource();
    }

    /// <summary>The items of the Quick Access Toolbar.</summary>
    public class QuickAccessToolBarSource
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public void AddStandardItem(RibbonItem item) => Items.Add(item);

        public void InsertStandardItem(int index, RibbonItem item) => Items.Insert(index, item);
    }

    public partial class RibbonTab : INotifyPropertyChanged
    {
        public bool IsVisible { get; set; } = true;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
