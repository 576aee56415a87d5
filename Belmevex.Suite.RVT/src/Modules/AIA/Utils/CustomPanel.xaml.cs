/*
 * Implements the WPF page that Revit hosts as the AIA dockable pane. SetupDockablePane gives Revit
 * the page itself with its size and a floating initial state tabbed behind the Project Browser.
 * The Apply button raises the editor's apply external event and disables itself until a
 * property-grid change enables it again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using Belmevex.Suite.RVT.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belmevex.Suite.RVT.Modules.AIA.Utils
{
    /// <summary>
    /// Interaction logic for CustomPanel.xaml
    /// </summary>
    public partial class CustomPanel : Page, IDockablePaneProvider
    {
        private IPresenter m_Presenter;

        public CustomPanel()
        {
            InitializeComponent();
            // Add eventhandler
            SelectionChangedHandler aIASelectionChanged = new SelectionChangedHandler();
        }

        #region IDockablePaneProvider Members

        /// <summary>
        /// Revit calls this when the pane is registered. It hands over this page with a width of
        /// 350 and a minimum of 100, starting as a floating pane.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // Specify the id of the built-in Project Browser dockable Pane
            DockablePaneId paneId = new DockablePaneId(Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.ProjectBrowser.Guid);

            data.FrameworkElement = this;
            data.FrameworkElement.MinWidth = 100;
            data.FrameworkElement.Width = 350;
            data.FrameworkElement.HorizontalAlignment = HorizontalAlignment.Stretch;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Floating;
            data.InitialState.TabBehind = paneId;
        }

        #endregion IDockablePaneProvider Members

        public IPresenter Presenter { get => m_Presenter; set => m_Presenter = value; }
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The apply work runs later through the external event. The button is disabled right
            // away, so a second click cannot raise it again before an edit re-enables it.
            EditorPanelController.ExternalEventForApply.Raise();
            ApplyButton.IsEnabled = false;
        }
        public void m_propGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            ApplyButton.IsEnabled = true;
        }
    }
}
