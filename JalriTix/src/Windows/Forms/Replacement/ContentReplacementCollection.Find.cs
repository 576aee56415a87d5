namespace JalriTix.Windows.Forms.Replacement
{
    public partial class ContentReplacementCollection
    {
        /// <summary>
        /// The first rule for the given source type whose source name is the name, or is contained
        /// in it when the rule says UseSubString; null if none.
        /// </summary>
        public ReplacementDescriptionObject FindObjectMapping(string name, ReplacementObjectType sourceType)
        {
            if (ReplacementObjects == null || name == null) return null;
            foreach (ReplacementDescriptionObject rule in ReplacementObjects)
            {
                if (rule.SourceType != sourceType || string.IsNullOrEmpty(rule.SourceName)) continue;
                if (rule.UseSubString ? name.Contains(rule.SourceName) : name == rule.SourceName)
                    return rule;
            }
            return null;
        }
    }
}
