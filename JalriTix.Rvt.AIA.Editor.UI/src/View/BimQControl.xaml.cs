/*
 * A WPF control that hosts a WinForms PropertyGrid showing every row the presenter builds at once.
 * The grid displays and edits only the properties common to all the selected rows. Edits are
 * copied back through the presenter when the grid is left, and a click on a boolean item toggles
 * its value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Utils;
using PropertyGrid = System.Windows.Forms.PropertyGrid;
using UserControl = System.Windows.Controls.UserControl;

namespace JalriTix.Rvt.AIA.Editor.UI.View
{
    public partial class BimQControl : UserControl, IView
    {
        private List<PropertyRow> m_propRows;

        public BimQControl()
        {
            InitializeComponent();
        }

        public IPresenter Presenter { get; set; }

        public void SetSupportedItemProperties(List<PropertyRow> lstRow)
        {
            m_propRows = lstRow;
            // All rows are selected together, so an edit in the grid applies to each selected row.
            m_propGrid1.SelectedObjects = lstRow.ToArray();
        }


        public void ApplyButtonCalled()
        {
            Presenter.UpdateExternalProperties(m_propRows);
        }

        private void m_propGrid1_MouseClick(object sender, MouseEventArgs e)
        {
            var gridItem = m_propGrid1.SelectedGridItem; 
            if (gridItem != null && gridItem.Value != null) {
                if (gridItem.Value is bool objBool) {
                    // A single row is passed directly. A multi-selection passes the whole array,
                    // so the merged descriptor toggles each row, for example true to false.
                    object ob = m_propGrid1.SelectedObjects.Length == 1 ? m_propGrid1.SelectedObject : m_propGrid1.SelectedObjects;
                    gridItem.PropertyDescriptor.SetValue(ob, !objBool);
                }
            }
        }

        /// <summary>
        /// Leaving the grid is what pushes edited values into the element parameters.
        /// </summary>
        private void m_propGrid1_Leave(object sender, System.EventArgs e)
        {
            ApplyButtonCalled();
        }

        private void m_propGrid1_GotFocus(object sender, System.EventArgs e)
        {
        }

        private void m_propGrid1_LostFocus(object sender, System.EventArgs e)
        {
        }
    }
}
