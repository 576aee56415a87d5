// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors namespace: ACI colours, ByLayer/ByBlock, transparency.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    /// <summary>
    /// Only five of AutoCAD's colour methods are defined here; the library also has ByPen,
    /// Foreground, LayerOff and LayerFrozen.
    /// </summary>
    public enum ColorMethod : byte
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
        None = 200
    }

    public sealed class Color
    {
        Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }

        public ColorMethod ColorMethod { get; }
        /// <summary>ACI index: 0 ByBlock, 1-255 a colour, 256 ByLayer.</summary>
        public short ColorIndex { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByAci && index == 256) method = ColorMethod.ByLayer;
            if (method == ColorMethod.ByAci && index == 0) method = ColorMethod.ByBlock;
            if (method == ColorMethod.ByLayer) index = 256;
            if (method == ColorMethod.ByBlock) index = 0;
            if (index < 0 || index > 256) throw new ArgumentOutOfRangeException(nameof(index));
            return new Color(method, index);
        }

        public override string ToString() => IsByLayer ? "BYLAYER" : IsByBlock ? "BYBLOCK" : ColorIndex.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Reads "BYLAYER", "BYBLOCK" or an ACI number.</summary>
    public class ColorConverter
    {
        public object ConvertFromString(string text)
        {
            string t = text.Trim().ToUpperInvariant();
            if (t == "BYLAYER") return Color.FromColorIndex(ColorMethod.ByLayer, 256);
            if (t == "BYBLOCK") return Color.FromColorIndex(ColorMethod.ByBlock, 0);
            return Color.FromColorIndex(ColorMethod.ByAci, short.Parse(t, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>A true colour as 0xRRGGBB.</summary>
    public struct EntityColor
    {
        int rgb;
        public EntityColor(int rgb) { this.rgb = rgb; }
        public byte Red => (byte)(rgb >> 16);
        public byte Green => (byte)(rgb >> 8);
        public byte Blue => (byte)rgb;
    }

    public enum TransparencyMethod
    {
        ByLayer = 0,
        ByBlock = 1,
        ByAlpha = 2
    }

    public struct Transparency
    {
        TransparencyMethod method;
        byte alpha;
        public Transparency(TransparencyMethod method) { this.method = method; alpha = 255; }
        public Transparency(byte alpha) { method = TransparencyMethod.ByAlpha; this.alpha = alpha; }
        public TransparencyMethod TransparencyMethod => method;
        public byte Alpha => alpha;
    }
}
