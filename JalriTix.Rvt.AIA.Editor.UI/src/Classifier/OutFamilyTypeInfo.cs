/*
 * Represents one family type row in the families grid. Each row carries its re-initialization flag
 * and its assigned classification name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    public class OutFamilyTypeInfo : INotifyPropertyChanged
    {
        private bool _reInitialize;

        public string Category { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsInitialized { get; set; }

        /// <summary>
        /// The only property that raises PropertyChanged, which lets check-box bindings follow
        /// select-all changes.
        /// </summary>
        public bool ReInitialize
        {
            get => _reInitialize;
            set
            {
                _reInitialize = value;
                OnChanged("ReInitialize");
            }
        }

        public int TypeId { get; set; }
        /// <summary>
        /// Set by ClassifierMainWindow.Connect to the classification's name.
        /// </summary>
        public string modelParam { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
