// Stand-in for AutoCAD's Autodesk.AutoCAD.Windows: context-menu extensions and a host window's placement and size.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    public class MenuItemCollection : List<MenuItem> { }

    public class MenuItem : IDisposable
    {
        public MenuItem(string value) { Text = value; }
        public string Text { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public event EventHandler Click;
        /// <summary>What choosing the item does.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public void Dispose() { }
    }

    public class ContextMenuExtension : IDisposable
    {
        public string Title { get; set; }
        public MenuItemCollection MenuItems { get; } = new MenuItemCollection();
        public void Dispose() { }
    }

    /// <summary>A window of the host, placed in device-independent units.</summary>
    public class Window
    {
        public System.Windows.Point DeviceIndependentLocation { get; set; }
        public System.Windows.Size DeviceIndependentSize { get; set; }
        /// <summary>The stand-in screen is not scaled: physical pixels are the device-independent units, rounded.</summary>
        public System.Drawing.Point GetLocation() => new System.Drawing.Point(Convert.ToInt32(DeviceIndependentLocation.X), Convert.ToInt32(DeviceIndependentLocation.Y));
        public System.Drawing.Size GetSize() => new System.Drawing.Size(Convert.ToInt32(DeviceIndependentSize.Width), Convert.ToInt32(DeviceIndependentSize.Height));
    }
}
