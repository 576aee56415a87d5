// Stand-in for Revit's compound structures (the layers of a wall type) and direct shapes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment { None, Structure, Substrate, Insulation, Finish1, Finish2, Membrane, StructuralDeck }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public int LayerId { get; internal set; }
    }

    public class CompoundStructure
    {
        readonly List<CompoundStructureLayer> layers;
        internal CompoundStructure(List<CompoundStructureLayer> layers) { this.layers = layers; }
        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure(layers.ToList());
        public IList<CompoundStructureLayer> GetLayers() => layers.ToList();
        public void SetLayers(IList<CompoundStructureLayer> layers) { this.layers.Clear(); this.layers.AddRange(layers); }
        public int LayerCount => layers.Count;
        public double GetWidth() => layers.Sum(l => l.Width);
        /// <summary>The first structural layer (the core's outer boundary); 0 where there is none.</summary>
        public int GetFirstCoreLayerIndex() => System.Math.Max(0, layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure));
        public int GetLastCoreLayerIndex() => System.Math.Max(0, layers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure));
        public double GetLayerWidth(int layerIdx) => layers[layerIdx].Width;
        public void SetLayerWidth(int layerIdx, double width) => layers[layerIdx].Width = width;
        public ElementId GetMaterialId(int layerIdx) => layers[layerIdx].MaterialId;
        public void SetMaterialId(int layerIdx, ElementId materialId) => layers[layerIdx].MaterialId = materialId;
        public bool IsValid(Document doc, out IDictionary<int, CompoundStructureError> errMap, out IDictionary<int, int> twoLayerErrorsMap)
        {
            errMap = new Dictionary<int, CompoundStructureError>(); twoLayerErrorsMap = new Dictionary<int, int>();
            return layers.Count > 0 && layers.All(l => l.Width >= 0);
        }
    }

    public enum CompoundStructureError { None, InvalidLayerWidth }

    public class DirectShape : Element
    {
        internal DirectShape() { }
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            document.CheckModifiable();
            return (DirectShape)document.AddElement(new DirectShape { Category = Category.GetCategory(document, categoryId) });
        }
    }
}
