/*
 * Shows a domain's classification tree and lets the user assign the chosen classification to
 * families. The control owns a DomainViewModel as its data context, and SetDomain swaps the domain
 * on it. The assign menu item turns the tree selection into a classification and hands it to the
 * hosting ClassifierMainWindow through Connect.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    /// <summary>
    /// Interaction logic for ClassificationsControl.xaml
    /// </summary>
    public partial class ClassificationsControl : UserControl
    {
        DomainViewModel _domainViewModel;
        public ClassificationsControl()
        {
            InitializeComponent();
            _domainViewModel = new DomainViewModel();
            DataContext = _domainViewModel;
        }

        /// <summary>
        /// SetDomain is called to show structure of classifications contained in domain.
        /// </summary>
        /// <param name="domain"></param>
        public void SetDomain(Guideline.Model.Model.IDomain domain)
        {
            _domainViewModel.Domain = domain;
        }

        /// <summary>
        /// Runs from a context menu whose placement target is the tree view. A menu item that does
        /// not sit directly in a ContextMenu ends the handler early.
        /// </summary>
        private void AssignMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ContextMenu context = (sender as MenuItem).Parent as ContextMenu;
            if (context == null)
                return;

            TreeView treeView = context.PlacementTarget as TreeView;
            Guideline.Model.Model.IClassification selectedClassification = null;
            // Tree nodes can be classifications or the relations that wrap child classifications,
            // so a relation is unwrapped through Item. Any other selection, or none, leaves the
            // value null, and Connect returns without changes.
            if(treeView.SelectedItem is Guideline.Model.Model.Classification)
            {
                selectedClassification = treeView.SelectedItem as Guideline.Model.Model.Classification;
            }
            else if(treeView.SelectedItem is Guideline.Model.Model.ClassificationRelation)
            {
                selectedClassification = (treeView.SelectedItem as Guideline.Model.Model.ClassificationRelation).Item;
            }
            var parentWindow = (ClassifierMainWindow)Window.GetWindow(this);
            parentWindow.Connect(selectedClassification);
        }
    }
}
