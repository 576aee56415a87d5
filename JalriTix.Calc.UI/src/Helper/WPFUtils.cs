using System.Windows;
using System.Windows.Media;

namespace JalriTix.Calc.UI.Helper
{
    public static class WPFUtils
    {
        /// <summary>
        /// The nearest element of type T above the given one in the visual tree; null when there is none.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                current = VisualTreeHelper.GetParent(current);
                if (current is T ancestor)
                {
                    return ancestor;
                }
            }
            while (current != null);

            return null;
        }
    }
}
