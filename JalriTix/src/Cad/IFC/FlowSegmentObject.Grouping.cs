namespace JalriTix.Cad.IFC
{
    public partial class FlowSegmentObject
    {
        /// <summary>
        /// Segments of one system and one material form a group, which the user maps to one
        /// Revit system type and pipe type.
        /// </summary>
        public string GetGroupingKey()
        {
            return $"{Systemname} | {Material}";
        }
    }
}
