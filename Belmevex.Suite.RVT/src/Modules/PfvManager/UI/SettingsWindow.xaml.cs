/*
 * A WPF dialog for editing PfV settings. Text properties mirror the numeric offsets in
 * invariant-culture form for binding, Level properties hold the chosen wall, floor and label
 * levels, and radio handlers track the slave element type. The caller constructs it with a
 * UIDocument and may then call InitializeSettings to load a stored configuration and levels.
 * Offset buttons prompt through a GenericInputFrm, and level buttons prompt through
 * GetBoundingLevels. Saving puts the view model behind each config tab into a new
 * AllConfigsCollection in DataHolder.AllConfigsHolder and closes with DialogResult true. The
 * numeric offsets, levels and slave type are not copied there; they remain on this window's public
 * properties.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Cad.Rme.UI;
using JalriTix.Windows.Forms;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using Newtonsoft.Json;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
	public partial class SettingsWindow : Window, INotifyPropertyChanged
	{
		private Level _topLevelWall;

		private Level _bottomLevelWall;

		private Level _topLevelFloor;

		private Level _bottomLevelFloor;

		private bool _isMepLinked;

		/// <summary>
		/// Text forms of the offsets, raised through OnPropertyChanged so bound fields refresh. The
		/// numbers the settings use live in Offset, SlitOffset, SlitOffsetThickness and
		/// EquipmentOffset.
		/// </summary>
		private string _offsetText;

		private string _slitOffsetText;

		private string _slitOffsetThicknessText;

		private string _equipmentOffsetText;

		private Level _bottomLevelLabel;

		private AllConfigsCollection _allConfigs;

		public string OffsetText
		{
			get
			{
				return _offsetText;
			}
			set
			{
				_offsetText = value;
				OnPropertyChanged("OffsetText");
			}
		}

		public string EquipmentOffsetText
		{
			get
			{
				return _equipmentOffsetText;
			}
			set
			{
				_equipmentOffsetText = value;
				OnPropertyChanged("EquipmentOffsetText");
			}
		}

		public string SlitOffsetText
		{
			get
			{
				return _slitOffsetText;
			}
			set
			{
				_slitOffsetText = value;
				OnPropertyChanged("SlitOffsetText");
			}
		}

		public string SlitOffsetThicknessText
		{
			get
			{
				return _slitOffsetThicknessText;
			}
			set
			{
				_slitOffsetThicknessText = value;
				OnPropertyChanged("SlitOffsetThicknessText");
			}
		}

		/// <summary>
		/// Newtonsoft.Json skips this Level property, and the other Level properties below, when
		/// this object is serialized.
		/// </summary>
		[JsonIgnore]
		public Level BottomLevelWall
		{
			get
			{
				return _bottomLevelWall;
			}
			set
			{
				_bottomLevelWall = value;
				OnPropertyChanged("BottomLevelWall");
			}
		}

		[JsonIgnore]
		public Level TopLevelWall
		{
			get
			{
				return _topLevelWall;
			}
			set
			{
				_topLevelWall = value;
				OnPropertyChanged("TopLevelWall");
			}
		}

		[JsonIgnore]
		public Level BottomLevelFloor
		{
			get
			{
				return _bottomLevelFloor;
			}
			set
			{
				_bottomLevelFloor = value;
				OnPropertyChanged("BottomLevelFloor");
			}
		}

		[JsonIgnore]
		public Level BottomLevelLabel
		{
			get
			{
				return _bottomLevelLabel;
			}
			set
			{
				_bottomLevelLabel = value;
				OnPropertyChanged("BottomLevelLabel");
			}
		}

		[JsonIgnore]
		public Level TopLevelFloor
		{
			get
			{
				return _topLevelFloor;
			}
			set
			{
				_topLevelFloor = value;
				OnPropertyChanged("TopLevelFloor");
			}
		}

		public bool IsMepLinked
		{
			get
			{
				return _isMepLinked;
			}
			set
			{
				_isMepLinked = value;
				OnPropertyChanged("IsMepLinked");
			}
		}

		/// <summary>
		/// Plain auto-property without change notification. It is set by InitializeSettings and by
		/// the three radio handlers.
		/// </summary>
		public SlaveElementType slaveElementType { get; set; }

		public UIDocument UIDoc { get; set; }

		public Document Doc { get; set; }

		/// <summary>
		/// The default of 50 holds until InitializeSettings or an offset button overwrites it.
		/// </summary>
		public double Offset { get; set; } = 50.0;

		/// <summary>
		/// The constructor does not fill EquipmentOffsetText, unlike the other three texts. It
		/// stays null until InitializeSettings or SetEquipmentOffset_Click sets it.
		/// </summary>
		public double EquipmentOffset { get; set; } = 50.0;

		public double SlitOffset { get; set; } = 50.0;

		public double SlitOffsetThickness { get; set; } = 50.0;

		/// <summary>
		/// These labels are translated once, when the window is built. They raise no change
		/// notification, so bound text keeps the first translation.
		/// </summary>
		public string SettingsWindowTitle { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Provision for Void Settings");

		public string PfVManagerConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("PfV Manager Configs");

		public string WallPfVConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Wall PfV Configs");

		public string FloorCeilingPfVConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Floor/Ceiling PfV Configs");

		public string SlitPfVConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Slit PfV Configs");

		public string ArchitectCuoutConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Architect-Cutout Configs");

		public string ParameterConfigsHeader { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Parameter Configs");

		public string PfVOffsets { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("PfV Offsets");

		public string OffsetTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Offset:");

		public string SetOffsetBtn { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Set Offset");

		public string EquipmentOffsetTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Equipment Offset:");

		public string SlitOffsetTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Slit Offset:");

		public string SlitOffsetForDepthTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Slit Offset for Depth:");

		public string WallFloorCeilingSlitOffsets { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Wall/Floor/Ceiling Slit Offsets");

		public string LevelForWallPfVsOrSlits { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Levels for Wall PfVs or Slits");

		public string BottomLevelTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Bottom Level");

		public string UpperLevelTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Upper Level");

		public string SetLevelsBtn { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Set Levels");

		public string LevelsforFloorCeilingPfvsorSlits { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Levels for Floor/Ceiling Pfvs or Slits");

		public string LevelsForElevationLabels { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Levels for Elevation Labels");

		public string MasterTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Master");

		public string InputSlaveElementsForMasterPfVTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Input Slave Elements for Master PfV");

		public string LinkedElementsRadioContent { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Linked Elements");

		public string RevitElementsRadioContent { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Revit Elements");

		public string BothRadioContent { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Both");

		public string SlavePfVSlitsTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Slave PfV/Slits");

		public string MepElementsPartOfTxtBx { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Mep elements are part of linked models:");

		public string SaveBtn { get; set; } = JalriTix.Localizator.TranslationProvider.GetTranslation("Save");

		/// <summary>
		/// InitializeComponent must run first so the named controls exist. The texts then show the
		/// default offsets in invariant form, for example 50.0 becomes "50".
		/// </summary>
		public SettingsWindow(UIDocument document)
		{
			InitializeComponent();
			UIDoc = document;
			Doc = document.Document;
			SlitOffsetText = SlitOffset.ToString(CultureInfo.InvariantCulture);
			OffsetText = Offset.ToString(CultureInfo.InvariantCulture);
			SlitOffsetThicknessText = SlitOffsetThickness.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies the offsets, slave type and MEP flag from the configuration's generalSettings,
		/// then the given levels. Both xConfigurations and its generalSettings must be non-null. A
		/// null level argument leaves the current property unchanged rather than clearing it.
		/// </summary>
		public void InitializeSettings(AllConfigsCollection xConfigurations, Level bottomLevelWall, Level topLevelWall, Level bottomLevelFloor, Level topLevelFloor, Level bottomLevelLabel)
		{
			Offset = xConfigurations.generalSettings.Offset;
			EquipmentOffset = xConfigurations.generalSettings.EquipmentOffset;
			SlitOffset = xConfigurations.generalSettings.SlitOffset;
			SlitOffsetThickness = xConfigurations.generalSettings.SlitOffsetThickness;
			SlitOffsetText = SlitOffset.ToString(CultureInfo.InvariantCulture);
			OffsetText = Offset.ToString(CultureInfo.InvariantCulture);
			EquipmentOffsetText = EquipmentOffset.ToString(CultureInfo.InvariantCulture);
			SlitOffsetThicknessText = SlitOffsetThickness.ToString(CultureInfo.InvariantCulture);
			slaveElementType = xConfigurations.generalSettings.slaveElementType;
			if (bottomLevelWall != null)
			{
				BottomLevelWall = bottomLevelWall;
			}
			if (topLevelWall != null)
			{
				TopLevelWall = topLevelWall;
			}
			if (bottomLevelFloor != null)
			{
				BottomLevelFloor = bottomLevelFloor;
			}
			if (topLevelFloor != null)
			{
				TopLevelFloor = topLevelFloor;
			}
			if (bottomLevelLabel != null)
			{
				BottomLevelLabel = bottomLevelLabel;
			}
			IsMepLinked = xConfigurations.generalSettings.IsMepLinked;
			// Any slave type other than Element or LinkedElement selects the Both radio.
			if (slaveElementType == SlaveElementType.Element)
			{
				RadioRVT.IsChecked = true;
			}
			else if (slaveElementType == SlaveElementType.LinkedElement)
			{
				RadioLinkedIFC.IsChecked = true;
			}
			else
			{
				RadioBoth.IsChecked = true;
			}
		}

		/// <summary>
		/// Tells the clicking button apart by its Name. setOffset sets Offset, SetSlittOffset sets
		/// SlitOffset, and any other button sets SlitOffsetThickness. The prompt always starts at
		/// 50, not at the current value.
		/// </summary>
		private void setOffset_Click(object sender, RoutedEventArgs e)
		{
			double value = 50.0;
			Button button = sender as Button;
			GenericInputFrm genericInputFrm = new GenericInputFrm
			{
				InputLabel = "Please enter cutout offset",
				Text = "Offset",
				Input = value.ToString()
			};
			// Every button other than setOffset gets the slit wording, including the one that sets
			// thickness.
			if (button.Name != setOffset.Name)
			{
				genericInputFrm.Text = "Slit Offset";
				genericInputFrm.InputLabel = "Please enter slit offset";
			}
			// On cancel, or when the entry is no number, the chosen offset keeps its value. Parsing
			// uses the invariant culture, as the display does.
			if (genericInputFrm.ShowDialog() != System.Windows.Forms.DialogResult.OK || !double.TryParse(genericInputFrm.Input, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return;
			}
			// Reaching here means the entry parsed. For example, "12.5" gives 12.5, while "12,5"
			// is rejected because the Float style allows no group separators.
			if (button.Name == SetSlittOffset.Name)
			{
				SlitOffset = value;
				// SlitOffsetVal and offsetVal are written directly, while the thickness goes
				// through its bound text property.
				SlitOffsetVal.Text = SlitOffset.ToString(CultureInfo.InvariantCulture);
			}
			else if (button.Name == setOffset.Name)
			{
				Offset = value;
				offsetVal.Text = Offset.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				SlitOffsetThickness = value;
				SlitOffsetThicknessText = SlitOffsetThickness.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Only on OK are both wall levels replaced, with the picker's bottom and top levels.
		/// </summary>
		private void SetLevels_Click(object sender, RoutedEventArgs e)
		{
			GetBoundingLevels getBoundingLevels = new GetBoundingLevels(UIDoc);
			if (getBoundingLevels.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				BottomLevelWall = getBoundingLevels.LevelBottom;
				TopLevelWall = getBoundingLevels.LevelTop;
			}
		}

		/// <summary>
		/// The three radio handlers keep slaveElementType in step with the checked radio, so the
		/// last one checked wins.
		/// </summary>
		private void RadioLinkedIFC_Checked(object sender, RoutedEventArgs e)
		{
			slaveElementType = SlaveElementType.LinkedElement;
		}

		private void RadioRVT_Checked(object sender, RoutedEventArgs e)
		{
			slaveElementType = SlaveElementType.Element;
		}

		private void RadioBoth_Checked(object sender, RoutedEventArgs e)
		{
			slaveElementType = SlaveElementType.Both;
		}

		/// <summary>
		/// Each tab must hold the expected control type with the matching view model as its
		/// DataContext. Otherwise the as-cast yields null and reading DataContext throws before
		/// DialogResult is set.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show(JalriTix.Localizator.TranslationProvider.GetTranslation("Please save your project to keep your settings."), "JalriTix CutOutCreator", System.Windows.Forms.MessageBoxButtons.OK) == System.Windows.Forms.DialogResult.OK)
			{
				// A fresh collection replaces any earlier one, and fields not assigned below, such
				// as generalSettings, are not filled here.
				DataHolder.AllConfigsHolder = new AllConfigsCollection();
				// The view models are stored by reference. The wall and slit controls keep static
				// view models, so later edits in those tabs also change what DataHolder holds.
				WallsConfigViewModel wallConfigs = (WallConfigTab.Content as WallsConfigControl).DataContext as WallsConfigViewModel;
				DataHolder.AllConfigsHolder.wallConfigs = wallConfigs;
				SlitsConfigViewModel slitConfigViewModel = (SlitConfigTab.Content as SlitsConfigControl).DataContext as SlitsConfigViewModel;
				DataHolder.AllConfigsHolder.slitConfigs = slitConfigViewModel;
				FloorsConfigViewModel floorConfigs = (FloorCeilingConfigTab.Content as FloorsConfigControl).DataContext as FloorsConfigViewModel;
				DataHolder.AllConfigsHolder.floorConfigs = floorConfigs;
				ParametersConfigViewModel parameterConfigs = (ParamConfigTab.Content as ParametersConfigControl).DataContext as ParametersConfigViewModel;
				DataHolder.AllConfigsHolder.parameterConfigs = parameterConfigs;
				ArchitectCuoutConfigViewModel architectConfigs = (ArchitectCuoutConfigTab.Content as ArchitectCutoutConfigControl).DataContext as ArchitectCuoutConfigViewModel;
				DataHolder.AllConfigsHolder.architectConfigs = architectConfigs;
				// Setting DialogResult closes the window when it was opened with ShowDialog, and
				// that call returns this value.
				base.DialogResult = true;
			}
			else
			{
				base.DialogResult = false;
			}
		}

		public string AllConfigsJson { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Same input flow as setOffset_Click: cancel or an unparsable entry keeps the offset.
		/// </summary>
		private void SetEquipmentOffset_Click(object sender, RoutedEventArgs e)
		{
			double value = 50.0;
			// Unlike setOffset_Click, the prompt texts here go through the translation provider.
			GenericInputFrm genericInputFrm = new GenericInputFrm
			{
				InputLabel = JalriTix.Localizator.TranslationProvider.GetTranslation("Please enter cutout offset"),
				Text = JalriTix.Localizator.TranslationProvider.GetTranslation("Offset"),
				Input = value.ToString()
			};
			if (genericInputFrm.ShowDialog() != System.Windows.Forms.DialogResult.OK || !double.TryParse(genericInputFrm.Input, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				return;
			}
			EquipmentOffset = value;
			EquipmentOffsetText = EquipmentOffset.ToString(CultureInfo.InvariantCulture);
		}

		private void SetFloorLevels_Click(object sender, RoutedEventArgs e)
		{
			// Only on OK are both floor levels replaced, with the picker's bottom and top levels.
			GetBoundingLevels getBoundingLevels = new GetBoundingLevels(UIDoc);
			if (getBoundingLevels.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				BottomLevelFloor = getBoundingLevels.LevelBottom;
				TopLevelFloor = getBoundingLevels.LevelTop;
			}
		}

		private void SetLabelLevel_Click(object sender, RoutedEventArgs e)
		{
			// The extra true argument is passed for the single label level, and only LevelBottom
			// is read back.
			GetBoundingLevels getBoundingLevels = new GetBoundingLevels(UIDoc, true);
			if (getBoundingLevels.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				BottomLevelLabel = getBoundingLevels.LevelBottom;
			}
		}
	}
}
