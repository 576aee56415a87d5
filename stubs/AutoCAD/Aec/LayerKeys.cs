// Stand-in for the layer keys of AutoCAD Architecture/MEP: a layer-key style maps keys (system layer keys) to a
// layer name, linetype and colour; systems name their layer key.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.DatabaseServices
{
    public class LayerKeyStyle : DictionaryRecord
    {
        internal List<string> keys = new List<string>();
        internal List<string> layers = new List<string>();
        internal List<string> linetypes = new List<string>();
        internal List<short> colors = new List<short>();
        internal List<LineWeight> lineweights = new List<LineWeight>();
        internal List<bool> plottable = new List<bool>();

        public List<LayerKeyDefinition> KeyDefinitions =>
            Enumerable.Range(0, keys.Count).Select(i => new LayerKeyDefinition(keys[i], layers[i], i < linetypes.Count ? linetypes[i] : "", colors[i], lineweights[i], plottable[i])).ToList();

        public void AddKeyDefinition(string key, string layerName, string linetype, short colorIndex, LineWeight lineweight, bool isPlottable)
        {
            keys.Add(key); layers.Add(layerName); linetypes.Add(linetype); colors.Add(colorIndex); lineweights.Add(lineweight); plottable.Add(isPlottable);
        }
    }

    public class LayerKeyDefinition
    {
        internal LayerKeyDefinition(string key, string layerName, string linetype, short colorIndex, LineWeight lineweight, bool isPlottable)
        {
            Key = key; LayerName = layerName; Linetype = linetype; Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            Lineweight = lineweight; IsPlottable = isPlottable;
        }
        public string Key { get; }
        public string LayerName { get; }
        public string Linetype { get; }
        public Color Color { get; }
        public LineWeight Lineweight { get; }
        public bool IsPlottable { get; }
    }

    public class DictionaryLayerKeyStyle : Dictionary
    {
        public DictionaryLayerKeyStyle(Database database) : base(database, "AEC_LAYERKEY_STYLES", typeof(LayerKeyStyle)) { }
    }
}

namespace Autodesk.Aec.Building.DatabaseServices
{
    /// <summary>A building system (supply air, heating ...) with the layer key its members are drawn on.</summary>
    public class SystemDefinition : Aec.DatabaseServices.DictionaryRecord
    {
        internal string layerKey = "";
        public string LayerKey { get => layerKey; set => layerKey = value ?? ""; }
    }
}
