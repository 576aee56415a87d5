using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using JalriTix.Utils;

namespace JalriTix.Windows.Forms.Project
{
    /// <summary>
    /// Picks a drawing template (.dwt) in the property grid
    /// </summary>
    public class TemplateFileNameEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Drawing template (*.dwt)|*.dwt|All files (*.*)|*.*";
        }
    }

    /// <summary>
    /// Picks the ViewMaster drawing (.dwg) in the property grid
    /// </summary>
    public class ViewMasterFileNameEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.Filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*";
        }
    }

    /// <summary>
    /// Drops down the entries of a list to tick; the value is the ticked entries, comma separated
    /// </summary>
    public abstract class ListTypeEditor : UITypeEditor
    {
        protected abstract List<MyString> Entries { get; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null || Entries == null) return value;

            string[] current = (value as string ?? "").Split(',').Select(s => s.Trim()).ToArray();
            CheckedListBox list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };
            foreach (MyString entry in Entries)
                list.Items.Add(entry.Text, current.Contains(entry.Text));
            editorService.DropDownControl(list);
            return string.Join(",", list.CheckedItems.Cast<string>());
        }
    }

    /// <summary>
    /// Ticks the wings of PropertiesProjectDirCTRLStaticVars.WingList
    /// </summary>
    public class WingsTypeEditor : ListTypeEditor
    {
        protected override List<MyString> Entries => PropertiesProjectDirCTRLStaticVars.WingList;
    }

    /// <summary>
    /// Ticks the levels of PropertiesProjectDirCTRLStaticVars.LevelList
    /// </summary>
    public class LevelsTypeEditor : ListTypeEditor
    {
        protected override List<MyString> Entries => PropertiesProjectDirCTRLStaticVars.LevelList;
    }
}
