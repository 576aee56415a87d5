// Stand-in for ICSharpCode.AvalonEdit.TextEditor: only what JalriTix.Calc.UI calls; compile-only, WPF cannot run under Mono.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A text editor control: its text and the highlighting it is drawn with.
    /// </summary>
    public class TextEditor : Control
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set { text = value; TextChanged?.Invoke(this, EventArgs.Empty); }
        }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public event EventHandler TextChanged;
    }
}
