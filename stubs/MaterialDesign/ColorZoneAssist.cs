// Stand-in for MaterialDesignThemes.Wpf (ColorZoneAssist, ColorZoneMode): only what LicenseManagement.Activator calls; compile-only, WPF cannot run under Mono.
using System.Windows;

namespace MaterialDesignThemes.Wpf
{
    public enum ColorZoneMode
    {
        Standard,
        Inverted,
        PrimaryLight,
        PrimaryMid,
        PrimaryDark,
        Custom
    }

    /// <summary>
    /// The colour zone a control is drawn in, kept as an attached property.
    /// </summary>
    public static class ColorZoneAssist
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.RegisterAttached(
            "Mode", typeof(ColorZoneMode), typeof(ColorZoneAssist), new PropertyMetadata(ColorZoneMode.Standard));

        public static void SetMode(DependencyObject element, ColorZoneMode value)
        {
            element.SetValue(ModeProperty, value);
        }

        public static ColorZoneMode GetMode(DependencyObject element)
        {
            return (ColorZoneMode)element.GetValue(ModeProperty);
        }
    }
}
