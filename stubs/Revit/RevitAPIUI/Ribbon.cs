// Stand-in for Revit's ribbon: tabs, panels and their buttons recorded as plain objects (the host program prints
// them); a push button names the command class it runs and, optionally, the class that says whether it is available.
// Images are WPF ImageSources as in Revit, kept in fields of type object: under Mono (no WPF) a field of a WPF type
// would stop the ribbon classes from loading at all.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        internal readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string tab, string name) { Tab = tab; Name = name; Title = name; }
        internal string Tab { get; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool IsValidObject => true;
        public IList<RibbonItem> GetItems() => items.ToList();
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name)) throw new Exceptions.ArgumentException("An item named " + itemData.Name + " exists already in the panel.");
            var item = RibbonItem.From(itemData);
            items.Add(item);
            return item;
        }
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new[] { item1, item2 }.Select(AddItem).ToList();
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3) => new[] { item1, item2, item3 }.Select(AddItem).ToList();
        public void AddSeparator() => items.Add(new RibbonSeparator());
        public void AddSlideOut() { }
    }

    public enum RibbonItemType { PushButton, PulldownButton, SplitButton, ToggleButton, RadioButtonGroup, ComboBox, TextBox, Separator }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource ToolTipImage { get => (ImageSource)toolTipImage; set => toolTipImage = value; }
        internal object toolTipImage;
        internal ContextualHelp help;
        public void SetContextualHelp(ContextualHelp contextualHelp) => help = contextualHelp;
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        internal object image, largeImage;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        public string Name { get; internal set; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource ToolTipImage { get => (ImageSource)toolTipImage; set => toolTipImage = value; }
        internal object toolTipImage;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public RibbonItemType ItemType { get; internal set; }
        public bool IsValidObject => true;
        internal ContextualHelp help;
        public void SetContextualHelp(ContextualHelp contextualHelp) => help = contextualHelp;
        public ContextualHelp GetContextualHelp() => help;

        internal static RibbonItem From(RibbonItemData data)
        {
            RibbonItem item;
            switch (data)
            {
                case PushButtonData p: item = new PushButton { ClassName = p.ClassName, AssemblyName = p.AssemblyName, AvailabilityClassName = p.AvailabilityClassName, ItemType = RibbonItemType.PushButton }; break;
                case SplitButtonData _: item = new SplitButton { ItemType = RibbonItemType.SplitButton }; break;
                case PulldownButtonData _: item = new PulldownButton { ItemType = RibbonItemType.PulldownButton }; break;
                default: throw new Exceptions.ArgumentException("This kind of item is not supported.");
            }
            var b = (ButtonData)data;
            item.Name = data.Name; item.ItemText = b.Text; item.ToolTip = data.ToolTip; item.LongDescription = data.LongDescription; item.help = data.help;
            var rb = (RibbonButton)item;
            rb.image = b.image; rb.largeImage = b.largeImage; item.toolTipImage = data.toolTipImage;
            return item;
        }
    }

    public class RibbonSeparator : RibbonItem { internal RibbonSeparator() { ItemType = RibbonItemType.Separator; Name = "-"; } }

    public abstract class RibbonButton : RibbonItem
    {
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        internal object image, largeImage;
    }

    public class PushButton : RibbonButton
    {
        internal PushButton() { }
        public string ClassName { get; internal set; }
        public string AssemblyName { get; internal set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        internal readonly List<RibbonItem> items = new List<RibbonItem>();
        internal PulldownButton() { }
        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var b = (PushButton)From(buttonData);
            items.Add(b);
            return b;
        }
        public void AddSeparator() => items.Add(new RibbonSeparator());
        public IList<PushButton> GetItems() => items.OfType<PushButton>().ToList();
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton() { }
        public PushButton CurrentButton { get; set; }
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public enum ContextualHelpType { None, Url, ContextId, ChmFile }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; set; }
        public string HelpTopicUrl { get; set; }
        public void Launch() => Console.WriteLine("Help: " + HelpPath);
    }
}
