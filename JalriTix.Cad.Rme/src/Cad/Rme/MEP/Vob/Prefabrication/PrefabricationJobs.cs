using System.Collections.ObjectModel;
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
    /// <summary>
    /// The prefabrication jobs of the session and the one selected for the next assignment or export.
    /// </summary>
    public sealed class PrefabricationJobs
    {
        public static PrefabricationJobs Instance { get; } = new PrefabricationJobs();

        private PrefabricationJobs()
        {
        }

        public string SelectedPrefabJob { get; set; } = string.Empty;

        public ObservableCollection<PrefabJobModel> PrefabJobs { get; set; } = new ObservableCollection<PrefabJobModel>();

        public ElementId PrefabJobParameterId { get; set; }
    }

    /// <summary>
    /// A prefabrication job: its name and whether it is for pipes or ducts.
    /// </summary>
    public class PrefabJobModel
    {
        public string PrefabJobName { get; set; }

        public PrefabJobType PrefabJobConfigType { get; set; }

        public override bool Equals(object obj)
        {
            return obj is PrefabJobModel other && other.PrefabJobName == PrefabJobName && other.PrefabJobConfigType == PrefabJobConfigType;
        }

        public override int GetHashCode()
        {
            return (PrefabJobName ?? string.Empty).GetHashCode() ^ (int)PrefabJobConfigType;
        }
    }
}
