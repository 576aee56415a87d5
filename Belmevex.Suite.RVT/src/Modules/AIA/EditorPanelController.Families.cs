/*
 * Binds the AIA shared parameters to the category of each family type that has a classification.
 * It loads the guideline model and switches the application's shared-parameter file to the AIA
 * file. All bindings are made in one transaction, and then the original file is restored. Types
 * with an empty modelParam are skipped and keep their IsInitialized value.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BimQ.Revit.AIA;
using Belmevex.Suite.RVT.Modules.AIA.Utils;
using Guideline.Model.Model;
using JalriTix.Cad.Rme.Params;
using JalriTix.Rvt.AIA.Editor.UI.Classifier;

namespace Belmevex.Suite.RVT.Modules.AIA
{
    public static partial class EditorPanelController
    {
        /// <summary>
        /// Binds the parameters that each family type's classification maps to (from the AIA shared-parameter file)
        /// to the type's category, so its elements show and take the classification's properties in the pane.
        /// </summary>
        public static void InitializeFamilies(IEnumerable<OutFamilyTypeInfo> families)
        {
            Document doc = SelectionChangedHandler.CurrentDoc.Document;
            Application app = doc.Application;
            var settings = CommandHandler.PresenterInstance.SettingsManager;
            var model = new AIAModel(settings.GuidelineFile);
            // The AIA shared-parameter file is in effect from here until
            // SetSharedParameterFileOriginal, which runs only if nothing in between throws.
            SharedParams.SetSharedParameterFileTemporary(app, settings.SharedParameterFile);
            using (Transaction t = new Transaction(doc, "AIA.Editor - Initialize families"))
            {
                t.Start();
                foreach (OutFamilyTypeInfo family in families.Where(f => !string.IsNullOrEmpty(f.modelParam)))
                {
                    CategorySet categories = app.Create.NewCategorySet();
                    // Each type gets its own one-entry category set, holding the category of the
                    // element with the type's TypeId.
                    categories.Insert(doc.GetElement(new ElementId(family.TypeId)).Category);
                    // Each mapping of the type's classification binds one parameter by its name,
                    // so a classification with no mappings binds nothing but is still marked
                    // initialized.
                    foreach (IMapping mapping in model.GetMappingsForClassification(family.modelParam))
                    {
                        SharedParams.RawAttachSharedParameterProject(app, mapping.Name, categories, BuiltInParameterGroup.PG_DATA, true);
                    }
                    family.IsInitialized = true;
                }
                t.Commit();
            }
            SharedParams.SetSharedParameterFileOriginal(app);
        }
    }
}
