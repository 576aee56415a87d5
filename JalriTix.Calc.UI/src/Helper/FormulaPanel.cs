/*
 * Builds a one-row WPF editor for a Formula in code: a checkbox, a target-parameter box, a delete
 * button and an AvalonEdit calculation box. Control events write each change straight into
 * FormulaVM, and FormulaDataBind pushes a formula's values the other way. The delete button raises
 * a bubbling routed event that carries the formula, so an ancestor can remove it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Calc.UI.View;

namespace JalriTix.Calc.UI.Helper
{
    /// <summary>
    /// One formula of a configuration: whether it is active, the target parameter and the calculation
    /// (highlighted by the window's syntax definition); edits go straight into FormulaVM.
    /// </summary>
    public class FormulaPanel : UserControl
    {
        /// <summary>
        /// Bubbles, so a container above many panels can subscribe once and read the formula from
        /// SendInfoEventArgs.FormulaProp.
        /// </summary>
        public static readonly RoutedEvent DeleteFormulaEvent = EventManager.RegisterRoutedEvent("DeleteFormula", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FormulaPanel));

        private readonly CheckBox isFormulaActive = new CheckBox { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
        private readonly TextBox targetParameter = new TextBox { Width = 200, Margin = new Thickness(5) };
        private readonly TextEditor calculation = new TextEditor { MinHeight = 24, Margin = new Thickness(5) };

        public FormulaPanel()
        {
            var btnDelete = new Button { Content = "X", Width = 25, Margin = new Thickness(5) };
            var panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(isFormulaActive, Dock.Left);
            DockPanel.SetDock(targetParameter, Dock.Left);
            DockPanel.SetDock(btnDelete, Dock.Right);
            panel.Children.Add(isFormulaActive);
            panel.Children.Add(targetParameter);
            panel.Children.Add(btnDelete);
            // The calculation box is added last so LastChildFill gives it the width left between
            // the left-docked controls and the right-docked button.
            panel.Children.Add(calculation);
            Content = panel;

            // These handlers write into whatever FormulaVM holds when they fire, so it has to be
            // set before the user edits.
            isFormulaActive.Checked += (s, e) => FormulaVM.IsFormulaActive = true;
            isFormulaActive.Unchecked += (s, e) => FormulaVM.IsFormulaActive = false;
            targetParameter.TextChanged += (s, e) => FormulaVM.TargetParameter = targetParameter.Text;
            calculation.TextChanged += (s, e) => FormulaVM.Calculation = calculation.Text;
            btnDelete.Click += (s, e) => RaiseEvent(new SendInfoEventArgs(DeleteFormulaEvent, FormulaVM));
            // Runs on Loaded because only then is the panel in the visual tree; outside a
            // ParameterConfigWindow the lookup yields null and the editor gets no highlighting.
            Loaded += (s, e) => calculation.SyntaxHighlighting = WPFUtils.FindAncestor<ParameterConfigWindow>(this)?.CreateHighlightingDefinition();
        }

        public FormulaPanel(Formula formula) : this()
        {
            FormulaVM = formula;
        }

        public Formula FormulaVM { get; set; }

        public event RoutedEventHandler DeleteFormula
        {
            add { AddHandler(DeleteFormulaEvent, value); }
            remove { RemoveHandler(DeleteFormulaEvent, value); }
        }

        /// <summary>
        /// Shows the formula's values in the panel.
        /// </summary>
        public void FormulaDataBind(Formula formula)
        {
            // FormulaVM is set first because the assignments below can raise Checked, Unchecked or
            // TextChanged, whose handlers then write the same values back into this formula rather
            // than the previous one.
            FormulaVM = formula;
            isFormulaActive.IsChecked = formula.IsFormulaActive;
            targetParameter.Text = formula.TargetParameter;
            calculation.Text = formula.Calculation;
        }
    }
}
