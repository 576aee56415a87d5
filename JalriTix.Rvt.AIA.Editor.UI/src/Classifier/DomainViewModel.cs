/*
 * Holds the domain shown by the classification tree and announces each replacement to WPF
 * bindings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Guideline.Model.Model;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    public class DomainViewModel : INotifyPropertyChanged
    {
        private IDomain _domain;

        public IDomain Domain
        {
            get { return _domain; }
            // There is no equality check, so assigning the same domain again still raises
            // PropertyChanged for Domain.
            set { _domain = value; 
            OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
