using System.Collections.ObjectModel;
using System.Windows;

namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
    /// <summary>
    /// Lists the prefab jobs of one configuration type; in configuration mode new jobs can be added. OK makes the
    /// chosen job the selected one (PrefabricationJobs.Instance.SelectedPrefabJob).
    /// </summary>
    public partial class PrefabJobsWindow : Window
    {
        private ObservableCollection<PrefabJobModel> _prefabJobs = new ObservableCollection<PrefabJobModel>();

        public PrefabJobsWindow(bool isPrefabJobConfiguration)
        {
            InitializeComponent();
            NewJobPanel.Visibility = isPrefabJobConfiguration ? Visibility.Visible : Visibility.Collapsed;
        }

        public PrefabJobType ConfigurationType { get; set; }

        public ObservableCollection<PrefabJobModel> PrefabJobs
        {
            get { return _prefabJobs; }
            set { _prefabJobs = value; JobsList.ItemsSource = value; }
        }

        /// <summary>
        /// True once a job was chosen with OK.
        /// </summary>
        public bool IsProcessDone { get; private set; }

        private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            var job = new PrefabJobModel { PrefabJobName = NewJobName.Text.Trim(), PrefabJobConfigType = ConfigurationType };
            if (!string.IsNullOrEmpty(job.PrefabJobName) && !PrefabJobs.Contains(job))
            {
                PrefabJobs.Add(job);
            }
            JobsList.SelectedItem = job;
            NewJobName.Clear();
        }

        private void Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            if (JobsList.SelectedItem is PrefabJobModel job)
            {
                PrefabricationJobs.Instance.SelectedPrefabJob = job.PrefabJobName;
                IsProcessDone = true;
                DialogResult = true;
            }
        }
    }
}
