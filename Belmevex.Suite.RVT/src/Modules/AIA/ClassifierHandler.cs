/*
 * Collects every family type in the Revit document into a flat list and shows it in a classifier
 * dialog together with the guideline domain. When the dialog is confirmed, it writes each returned
 * type's model parameter back to the document. StartClassifier first gathers family names,
 * categories and type ids. It then resolves each id to its type name and current model parameter
 * value, and hands that list to the dialog. Writing uses one transaction per type, so each type's
 * change commits on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BimQ.Revit.AIA;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Rvt.AIA.Editor.UI.Classifier;

// ReSharper disable LocalizableElement

namespace Belmevex.Suite.RVT.Modules.AIA
{
    public class ClassifierHandler
    {
        #region Private Fields

        private IGuidelineSettingsManager _settingsManager;

        #endregion
        public Document RevitDocument { get; set; }
        public UIDocument RevitUIDocument { get; set; }
        /// <summary>
        /// The Document is read from uiDoc, so uiDoc must not be null.
        /// </summary>
        public ClassifierHandler(UIDocument uiDoc, IGuidelineSettingsManager settingsManager)
        {
            RevitUIDocument = uiDoc;
            RevitDocument = uiDoc.Document;
            _settingsManager = settingsManager;
        }

        /// <summary>
        /// Shows the Classifier With all HT parameter contained.
        /// </summary>
        public void StartClassifier()
        {
            // The guideline file from the settings manager builds the AIA model whose domain is
            // passed to the dialog.
            var model = new AIAModel(_settingsManager.GuidelineFile);

            var collector = new FilteredElementCollector(RevitDocument);
            IList<Element> ifcollector = collector.OfClass(typeof(Family)).ToElements();
            List<FamilyInfoCollection> colls = new List<FamilyInfoCollection>();
            foreach (Family ifcol in ifcollector)
            {
                FamilyInfoCollection col = new FamilyInfoCollection();
                // A family without a category gets no category name.
                col.Category = ifcol.FamilyCategory?.Name;
                col.Name = ifcol.Name;
                // Type ids are kept as plain integers and turned back into ElementIds when each
                // type is resolved.
                col.Type = ifcol.GetFamilySymbolIds().Select(id => id.IntegerValue).ToList();
                colls.Add(col);
            }

            List<OutFamilyTypeInfo> outs = new List<OutFamilyTypeInfo>();
            foreach (FamilyInfoCollection col in colls)
            {
                // This reads as "count is not zero", so families without any types add nothing to
                // the list.
                if (col.Type.Count == 0 == false)
                {
                    foreach (int id in col.Type)
                    {

                        var elementId = new ElementId(id);
                        OutFamilyTypeInfo outTemp = new OutFamilyTypeInfo();
                        outTemp.Name = col.Name;
                        outTemp.Category = col.Category;
                        outTemp.TypeId = id;
                        outTemp.Type = RevitDocument.GetElement(elementId).Name;
                        // The null-conditional leaves modelParam null when a type has no model
                        // parameter.
                        outTemp.modelParam = RevitDocument.GetElement(elementId).get_Parameter(BuiltInParameter.ALL_MODEL_MODEL)?.AsValueString();
                        outs.Add(outTemp);
                    }
                }
            }

            var window = new ClassifierMainWindow(model.modelintern.Domain, outs);
            var result = window.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true applies the changes.
            if (result.HasValue && result.Value)
            {
                // Pasting Family Symbol To global scheme
                EditorPanelController.InitializeFamilies(window.familiesToBeInitialized);

                // The list is replaced by the dialog's own, so only the entries it returns are
                // written.
                outs = window.outFamilyInfos;
                foreach (OutFamilyTypeInfo outTemp in outs)
                {
                    var elementId = new ElementId(outTemp.TypeId);
                    Element element = RevitDocument.GetElement(elementId);
                    using (Transaction t = new Transaction(RevitDocument))
                    {
                        t.Start("Write");
                        Parameter param = element.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
                        // A missing or read-only parameter is skipped, but the transaction is
                        // still committed.
                        if (param != null && param.IsReadOnly == false)
                        {
                            param.Set(outTemp.modelParam);
                        }

                        t.Commit();
                    }
                }
            }

        }


    }
}
