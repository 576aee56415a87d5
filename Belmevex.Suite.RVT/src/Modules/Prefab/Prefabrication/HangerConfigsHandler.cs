/*
 * Loads the hanger family configuration stored in the project's settings storage and copies its
 * selected family and symbol ids into the GlobalSettingsHangers singleton.
 */
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.Hangers;
using JalriTix.Cad.Rme.JT;
using Belmevex.Suite.RVT.Modules.Prefab.UI.ViewModel;
using Belmevex.Suite.RVT.Utils;

namespace Belmevex.Suite.RVT.Modules.Prefab.Prefabrication
{
    public static class HangerConfigsHandler
    {
        public static HangersFamilyConfigsVM GetConfigsFromXStorage(Document doc)
        {
            var mlStr = (new MyProjectSettingStorage(SettingsType.Hangers)).ReadSettings(doc);
            var result = mlStr != null ? SerializationUtils.ReadStringToObj<HangersFamilyConfigsVM>(mlStr) : null;
            // Returns null both when nothing is stored and when deserialization gives null, and in
            // those cases the global settings keep their earlier values.
            if (result != null)
            {
                FillHangerGlobalSettings(result);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Only six values are copied: the family and symbol id pairs for profile bars, round
        /// hangers and rectangular hangers.
        /// </summary>
        public static void FillHangerGlobalSettings(HangersFamilyConfigsVM xConfigs)
        {
            GlobalSettingsHangers.Instance.SelectedProfileBarFamilyId = xConfigs.SelectedProfileBarFamilyId;
            GlobalSettingsHangers.Instance.SelectedProfileBarFamilySymbolId =
                xConfigs.SelectedProfileBarFamilySymbolId;

            GlobalSettingsHangers.Instance.SelectedRoundHangerFamilyId = xConfigs.SelectedRoundHangerFamilyId;
            GlobalSettingsHangers.Instance.SelectedRoundHangerFamilySymbolId =
                xConfigs.SelectedRoundHangerFamilySymbolId;

            GlobalSettingsHangers.Instance.SelectedRectangularHangerFamilyId =
                xConfigs.SelectedRectangularHangerFamilyId;
            GlobalSettingsHangers.Instance.SelectedRectangularHangerFamilySymbolId =
                xConfigs.SelectedRectangularHangerFamilySymbolId;
        }
    }
}
