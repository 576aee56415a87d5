using System.Collections.Generic;

namespace JalriTix.Rvt.AIA.Editor.Lib
{
    /// <summary>
    /// An element handed to the AIA editor: its id, its classification value and its parameters.
    /// </summary>
    public class ObjectContainer
    {
        public int ElementId { get; set; }
        public string ClassificationValue { get; set; }
        public List<ParamContainer> Parameters { get; set; } = new List<ParamContainer>();
    }

    /// <summary>
    /// One parameter of an element: its name, value and whether it may be written.
    /// </summary>
    public class ParamContainer
    {
        public string DefinitionName { get; set; }
        public object Value { get; set; }
        public bool Readonly { get; set; }
    }
}
