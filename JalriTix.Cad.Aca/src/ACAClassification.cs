/*
 * Looks up an AEC classification by definition name and classification name, then attaches it to
 * an entity. SetClassification calls the three-argument FindClassification. That method opens its
 * own transaction, finds the definition and checks that its filter contains at least one of the
 * given object types. It then hands the definition's tree to the recursive overload, which
 * searches it depth first by name. The found id is added to the entity's classifications only if
 * it is not there yet; a failed lookup is logged against the entity's handle instead.
 */
using System.Collections.Specialized;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using JalriTix.LogManager;
using Entity = Autodesk.Aec.DatabaseServices.Entity;

namespace JalriTix.Cad.Aca
{
    public class ACAClassification
    {
        /// <summary>
        /// Tries each entry of lstApplyTo in order and returns on the first entry that yields a
        /// match. Every entry searches the same tree, so a second accepted entry only repeats the
        /// search. Returns ObjectId.Null when the definition is absent, no entry is in the filter
        /// or the name is not in the tree.
        /// </summary>
        internal static ObjectId FindClassification(string sDef, string sName, StringCollection lstApplyTo)
        {
            Autodesk.AutoCAD.EditorInput.Editor cadEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = HostApplicationServices.WorkingDatabase;

            ObjectId result = ObjectId.Null;

            // The transaction is only read from and never committed; leaving the using block,
            // including by the early return, ends it without changes.
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    DictionaryClassificationDefinition cldefs = new DictionaryClassificationDefinition(db);
                    if (cldefs.Has(sDef, acTrans))
                    {
                        ObjectId idDef = cldefs.GetAt(sDef);
                        ClassificationDefinition cldef = acTrans.GetObject(idDef, OpenMode.ForRead, false, false)
                            as ClassificationDefinition;
                        foreach (string strApplyTo in lstApplyTo)
                        {
                            if (cldef.AppliesToFilter.Contains(strApplyTo))
                            {
                                // get the object's root node
                                ClassificationTree def = cldef.ClassificationTree;
                                result = FindClassification(sName, acTrans, def);
                                if (result.IsValid) return result;
                            }
                        }
                    }
                }
                catch (System.ApplicationException ex)
                {
                    // Only ApplicationException is caught here; any other exception reaches the
                    // caller. After the message box the returned result is still invalid.
                    acTrans.Abort();
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }

            return result;
        }

        // Recursion which finds the classification with a spacific name
        internal static ObjectId FindClassification(string name, Transaction tr, ClassificationTree node)
        {
            // Pre-order depth-first search: the node is checked before its children, and the
            // children in their stored order, so the first match found wins. The name comparison
            // is exact and case-sensitive. A node with a null Id is not compared, but its children
            // are still searched. For example, with a tree of a null-Id node, then A, then B named
            // "X", searching "X" returns B's id.
            Autodesk.AutoCAD.EditorInput.Editor cadEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            ObjectId result = ObjectId.Null;
            if (node == null)
            {
                return result;
            }
            ObjectId curresult = node.Id;
            // valid node
            if (!curresult.IsNull)
            {
                Classification cli = (Classification)tr.GetObject(node.Id, OpenMode.ForRead);
                if (cli.Name.Equals(name))
                {
                    return cli.ObjectId;
                }
            }
            // recurse child nodes
            if (node.Children.Count > 0)
            {
                foreach (ClassificationTree child in node.Children)
                {
                    result = FindClassification(name, tr, child);
                    if (result.IsValid)
                    {
                        curresult = result;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Expects ent to be open, possibly read-only. It is upgraded to write only when a
        /// classification is actually added, so a repeat call with an id already present changes
        /// nothing.
        /// </summary>
        public static void SetClassification(Entity ent, string ClassificationDefName, string ClassificationName, StringCollection lstApplyTo, LogDLG _logMan)
        {
            ObjectId classificationId = FindClassification(ClassificationDefName, ClassificationName, lstApplyTo);
            if (classificationId.IsValid)
            {
                if (!ent.Classifications.Contains(classificationId))
                {
                    if (!ent.IsWriteEnabled)
                    {
                        ent.UpgradeOpen();
                    }
                    ent.Classifications.Add(classificationId);
                }
            }
            else
            {
                // Logged at ERROR level with the entity handle as context; the entity is left
                // unchanged.
                _logMan.AddLogEntry(string.Format("Couldn't find classification {0} in classification definition {1}",
                                                  ClassificationName, ClassificationDefName), LogLevel.ERROR, ent.Handle.ToString());
            }
        }
    }
}
