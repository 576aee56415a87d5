/*
 * Holds the families collection that the families grid binds to.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    public class FamiliesViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<OutFamilyTypeInfo> _families;
        public ObservableCollection<OutFamilyTypeInfo> Families
        {
            get { return _families; }
            set
            {
                _families = value;
                // Raises Families so the grid rebinds when SetFamilies swaps in a new collection.
                // ObservableCollection itself announces additions and removals within a
                // collection.
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
