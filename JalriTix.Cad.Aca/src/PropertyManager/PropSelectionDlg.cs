/*
 * A WinForms dialog whose tree has a root named after the object's runtime class. Under the root
 * are the property sets of the AEC object and of its style, each listing its properties with their
 * current values. The caller's transaction is used to read every object while the constructor
 * builds the tree. Only when the dialog closes with OK does it walk the tree and add each checked
 * value node to CheckedProperties. Each entry holds the set type, the definition id, the property
 * id and the value text.
 */
using System;
using System.Windows.Forms;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Aca.PropertyManager
{
    /// <summary>
    /// Shows the property sets of an AEC object and of its style with their current values; the checked
    /// properties become the conditions (CheckedProperties) for selecting objects with the same values.
    /// </summary>
    public class PropSelectionDlg : Form
    {
        /// <summary>
        /// Every node gets a checkbox, including the root and set nodes, but only value nodes are
        /// collected.
        /// </summary>
        readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = true };

        public PropCheckedDictionary CheckedProperties { get; } = new PropCheckedDictionary();

        public PropSelectionDlg(Geo geo, Transaction tr)
        {
            Text = "Select by properties";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(tree);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            TreeNode root = tree.Nodes.Add(geo.GetRXClass().Name);
            root.Tag = new NodeTag(NodeType.RootType);
            AddSets(root, tr, geo, PropertySetType.ObjectBased);
            // Style-based sets are read from the object's style, opened through the same
            // transaction.
            AddSets(root, tr, tr.GetObject(geo.StyleId, OpenMode.ForRead), PropertySetType.StyleBased);
            root.ExpandAll();

            // Collection happens only on closing with OK, so a cancelled dialog leaves
            // CheckedProperties empty.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) CollectChecked(tree.Nodes); };
        }

        void AddSets(TreeNode root, Transaction tr, DBObject owner, PropertySetType setType)
        {
            foreach (ObjectId id in PropertyDataServices.GetPropertySets(owner))
            {
                PropertySet ps = tr.GetObject(id, OpenMode.ForRead) as PropertySet;
                PropertySetDefinition psd = tr.GetObject(ps.PropertySetDefinition, OpenMode.ForRead) as PropertySetDefinition;
                TreeNode setNode = root.Nodes.Add(psd.Name);
                setNode.Tag = new NodeTag(NodeType.PropSetType) { PropertySetType = setType, PropertySetDefId = psd.ObjectId };
                foreach (PropertyDefinition def in psd.Definitions)
                {
                    object value = ps.GetValueAndUnitAt(def.Id).Value;
                    // The node text shows the name and value, e.g. "Width = 2.5". The Name holds
                    // the value text alone, which CollectChecked passes on as the condition value,
                    // and a null value becomes an empty string.
                    TreeNode propNode = setNode.Nodes.Add(def.Name + " = " + value);
                    propNode.Tag = new NodeTag(NodeType.PropValueType) { PropertySetType = setType, PropertySetDefId = psd.ObjectId, PropertyId = def.Id };
                    propNode.Name = Convert.ToString(value);
                }
            }
        }

        void CollectChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                NodeTag tag = (NodeTag)node.Tag;
                // Root and set nodes are not added even when checked, but the recursion still
                // visits their children.
                if (node.Checked && tag.NodeType == NodeType.PropValueType)
                    CheckedProperties.Add(tag.PropertySetType, tag.PropertySetDefId, tag.PropertyId, node.Name);
                CollectChecked(node.Nodes);
            }
        }
    }
}
