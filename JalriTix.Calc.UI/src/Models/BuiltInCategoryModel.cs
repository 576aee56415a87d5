namespace JalriTix.Calc.UI.Models
{
    /// <summary>
    /// A category a configuration can apply to: the built-in category's enum name (e.g. "OST_Walls")
    /// and the name shown for it.
    /// </summary>
    public class BuiltInCategoryModel
    {
        public string BuiltInCategory { get; set; }
        public string CategoryDisplayName { get; set; }
    }
}
