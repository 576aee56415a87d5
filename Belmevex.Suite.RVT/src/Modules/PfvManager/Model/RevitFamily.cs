/*
 * Pairs a Revit family with an observable list of its symbols for data binding. Each setter stores
 * the value and then raises PropertyChanged with the property's name, so a bound view refreshes
 * when either is replaced.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace Belmevex.Suite.RVT.Modules.PfvManager.Model
{
	public class RevitFamily : INotifyPropertyChanged
	{
		private Family _family;

		private ObservableCollection<FamilySymbol> _familySymbols;

		public Family RevitFamilyInProject
		{
			get
			{
				return _family;
			}
			set
			{
				_family = value;
				OnPropertyChanged("RevitFamilyInProject");
			}
		}

		public ObservableCollection<FamilySymbol> FamilySymbols
		{
			get
			{
				return _familySymbols;
			}
			set
			{
				_familySymbols = value;
				OnPropertyChanged("FamilySymbols");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The null-conditional call skips raising when no handler is attached.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
