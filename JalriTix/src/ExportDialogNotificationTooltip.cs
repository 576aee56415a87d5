/*
 * A type editor that declares only a field for the forms editor service.
 */
using System.Windows.Forms;

internal class ExportDialogNotificationTooltip : System.Drawing.Design.UITypeEditor
{
    private System.Windows.Forms.Design.IWindowsFormsEditorService editorService;
}
