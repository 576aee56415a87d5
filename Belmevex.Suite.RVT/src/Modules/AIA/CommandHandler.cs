using Belmevex.Suite.RVT.Modules.AIA.Settings;
using JalriTix.Rvt.AIA.Editor.UI.Presenter;

namespace Belmevex.Suite.RVT.Modules.AIA
{
    /// <summary>
    /// The one AIA presenter of the session, over the project's guideline settings and their
    /// storage; created on first use.
    /// </summary>
    public static class CommandHandler
    {
        private static AIAPresenter presenterInstance;

        public static AIAPresenter PresenterInstance => presenterInstance ?? (presenterInstance = new AIAPresenter(new AIARvtSettingsManager(), new AIAEditorSettingsStorage()));
    }
}
