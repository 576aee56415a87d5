/*
 * Holds a group name and two SelectorObject choices, likely for binding, and declares
 * PropertyChanged to implement INotifyPropertyChanged; the auto-implemented properties keep their
 * own values.
 */
using System.ComponentModel;

using JalriTix.Windows.WPF.Model;


namespace JalriTix.Windows.WPF.ViewModel
{
    public class IfcToRevit : INotifyPropertyChanged
    {
        private string _groupName;
        private SelectorObject _selectedPipeType;
        private SelectorObject _selectedSystemType;



        public string GroupName { get; set; }

        public SelectorObject SelectedPipeType { get; set; }

        public SelectorObject SelectedSystemType { get; set; }



        /// <summary>
        /// Required by INotifyPropertyChanged; this class declares it without invoking it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
