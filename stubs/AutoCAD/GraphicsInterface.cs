// Stand-in for AutoCAD's Autodesk.AutoCAD.GraphicsInterface namespace. The stand-in draws nothing on screen:
// WorldDraw only collects the traits an object or overrule sets.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Base of everything that can be drawn (all database objects).</summary>
    public abstract class Drawable : System.IDisposable
    {
        /// <summary>Draws the object; the stand-in has no viewport geometry to produce.</summary>
        public virtual bool WorldDraw(WorldDraw wd) => true;
        public virtual int SetAttributes(DrawableTraits traits) => 0;
        public virtual void Dispose() { }
    }

    public class DrawableTraits
    {
        public short Color { get; set; } = 256;
        public EntityColor TrueColor { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
    }

    public class SubEntityTraits : DrawableTraits
    {
    }

    public class WorldDraw
    {
        public SubEntityTraits SubEntityTraits { get; } = new SubEntityTraits();
    }

    public abstract class DrawableOverrule : Runtime.Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.WorldDraw(wd);
        public virtual int SetAttributes(Drawable drawable, DrawableTraits traits) => drawable.SetAttributes(traits);
    }
}
