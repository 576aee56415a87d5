/*
 * Plain data holder for the JSON export and import of hanger settings: a family name and a type
 * name for each of profile bar, round hanger and rectangular hanger.
 */
namespace Belmevex.Suite.RVT.Modules.Prefab.UI.ViewModel
{
    public class HangersFamilyConfigNames
    {
        public string ProfileBarFamilyName { get; set; }
        public string ProfileBarFamilySymbolName { get; set; }
        public string RoundHangerFamilyName { get; set; }
        public string RoundHangerFamilySymbolName { get; set; }
        public string RectangularHangerFamilyName { get; set; }
        public string RectangularHangerFamilySymbolName { get; set; }
    }
}
