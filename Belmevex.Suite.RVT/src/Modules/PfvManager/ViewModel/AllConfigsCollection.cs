/*
 * Groups the per-tab configuration view models of the PfV manager into one object, and creates a
 * fresh view model for each tab when it is constructed.
 */
namespace Belmevex.Suite.RVT.Modules.PfvManager.ViewModel
{
    public class AllConfigsCollection
    {
        /// <summary>
        /// Holds ViewModels of each Tab in the PfvManager
        /// </summary>
        public WallsConfigViewModel wallConfigs { get; set; }
        public FloorsConfigViewModel floorConfigs { get; set; }
        public SlitsConfigViewModel slitConfigs { get; set; }
        public ParametersConfigViewModel parameterConfigs { get; set; }
        public ArchitectCuoutConfigViewModel architectConfigs { get; set; }
        /// <summary>
        /// The constructor does not assign generalSettings, so it stays null until a caller sets
        /// it.
        /// </summary>
        public Model.GeneralSettings generalSettings { get; set; }

        public AllConfigsCollection()
        {
            wallConfigs = new WallsConfigViewModel();
            floorConfigs = new FloorsConfigViewModel();
            slitConfigs = new SlitsConfigViewModel();
            parameterConfigs = new ParametersConfigViewModel();
            architectConfigs = new ArchitectCuoutConfigViewModel();
        }
    }
}
