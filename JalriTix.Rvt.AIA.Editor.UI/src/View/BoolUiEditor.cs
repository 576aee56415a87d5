/*
 * Paints a bool value as a flat check box in a UITypeEditor's value preview and reports a modal
 * edit style.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace JalriTix.Rvt.AIA.Editor.UI.View
{
public class BoolUiEditor : UITypeEditor
{
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return UITypeEditorEditStyle.Modal;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override void PaintValue(PaintValueEventArgs e)
    {
        var bounds = e.Bounds;
        // Growing the rectangle by one pixel on each side makes the check box fill the preview's
        // border.
        bounds.Inflate(1, 1);
        ControlPaint.DrawCheckBox(e.Graphics, bounds, ButtonState.Flat | ((bool) e.Value ? ButtonState.Checked : 0));
    }
}
}
