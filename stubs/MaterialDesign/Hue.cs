// Stand-in for MaterialDesignColors.Hue: only what LicenseManagement.Activator calls; compile-only, WPF cannot run under Mono.
using System.Windows.Media;

namespace MaterialDesignColors
{
    /// <summary>
    /// A named colour and the colour of text drawn on it.
    /// </summary>
    public class Hue
    {
        public Hue(string name, Color color, Color foreground)
        {
            Name = name;
            Color = color;
            Foreground = foreground;
        }

        public string Name { get; }
        public Color Color { get; }
        public Color Foreground { get; }
    }
}
