using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    /// <summary>
    /// FamiliesDesingTimeViewModel extends FamiliesViewModel functionality by adding data needed for design time.
    /// Design time data appear while working in Visual studio regardless if the project is been tested or not.
    /// </summary>
    public class FamiliesDesingTimeViewModel : FamiliesViewModel
    {
        /// <summary>
        /// Design-time view model: fills Families with three sample rows so the designer shows a
        /// populated grid.
        /// </summary>
        public FamiliesDesingTimeViewModel()
        {
            Families = new ObservableCollection<OutFamilyTypeInfo>(new FamiliesDesingTimeData());
        }
    }
    /// <summary>
    /// Fixed sample families for design time; only the first one has IsInitialized set to true.
    /// </summary>
    public class FamiliesDesingTimeData : IEnumerable<OutFamilyTypeInfo>
    {
        readonly List<OutFamilyTypeInfo> _data;

        public FamiliesDesingTimeData()
        {

            _data = new List<OutFamilyTypeInfo>
            {
                new OutFamilyTypeInfo() { Category = "Category 1", Name="Family 1", IsInitialized = true},
                new OutFamilyTypeInfo() { Category ="Category 2", Name="Family 2" },
                new OutFamilyTypeInfo() { Category ="Something else", Name="Super Family" }
            };
        }

        public System.Collections.Generic.IEnumerator<OutFamilyTypeInfo> GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

}
