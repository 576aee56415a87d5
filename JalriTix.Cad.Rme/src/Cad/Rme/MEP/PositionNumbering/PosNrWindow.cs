/*
 * Builds the position-numbering dialog in code as a vertical stack of two text boxes, two check
 * boxes, a free text box and an OK button that sets DialogResult to true, which closes a window
 * shown with ShowDialog. The caller reads the choices back through the properties once the dialog
 * returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalriTix.Cad.Rme.MEP.PositionNumbering
{
    /// <summary>
    /// Asks for the position-numbering settings; OK closes it with true.
    /// </summary>
    public class PosNrWindow : Window
    {
        /// <summary>
        /// The default pattern zero-pads the number to three digits, so 7 formatted with it gives
        /// 007.
        /// </summary>
        private readonly TextBox prefixPattern = new TextBox { Text = "{0:000}" };
        private readonly TextBox levelPrefix = new TextBox { Text = "{0}-" };
        private readonly CheckBox pipeRun = new CheckBox { Content = "Number pipe runs", IsChecked = true };
        private readonly CheckBox ownParameterCheck = new CheckBox { Content = "Write to own parameter" };
        private readonly TextBox ownParameter = new TextBox();

        public PosNrWindow()
        {
            Title = "Position Numbering";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = "Prefix pattern" });
            panel.Children.Add(prefixPattern);
            panel.Children.Add(new Label { Content = "Level prefix" });
            panel.Children.Add(levelPrefix);
            panel.Children.Add(pipeRun);
            panel.Children.Add(ownParameterCheck);
            panel.Children.Add(ownParameter);
            Button ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            // Only OK sets a result; closing the window any other way leaves DialogResult unset,
            // so ShowDialog returns false.
            ok.Click += (s, e) => DialogResult = true;
            panel.Children.Add(ok);
            Content = panel;
        }

        public string PrefixPattern { get { return prefixPattern.Text; } set { prefixPattern.Text = value; } }
        public string LevelPrefix { get { return levelPrefix.Text; } set { levelPrefix.Text = value; } }
        /// <summary>
        /// IsChecked is a nullable bool, so comparing it with true turns the indeterminate (null)
        /// state into false.
        /// </summary>
        public bool PipeRun { get { return pipeRun.IsChecked == true; } }
        public string OwnParameter { get { return ownParameter.Text; } }
        public bool ischecked { get { return ownParameterCheck.IsChecked == true; } }
    }
}
