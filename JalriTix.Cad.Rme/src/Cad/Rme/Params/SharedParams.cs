/*
 * Adds shared parameters from a bundled definitions file to Revit projects and families, binding
 * each to a fixed set of building-element categories. Each public Create method checks that the
 * bundled file exists, then points the application at it. It runs one or more setup routines and
 * then restores the previously configured file. Each setup routine looks up a definition by name
 * through RawCreateSharedParameter, builds a CategorySet and hands both to
 * RawAttachSharedParameterProject. That method binds the definition in the active document or
 * widens an existing binding. The swap of the application's shared parameter file is kept in one
 * static field, so the temporary and restore calls must be made as a pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalriTix.Cad.Rme.Params
{
    public static class SharedParams
    {
        private const string m_nosharedparameterfile = "No SharedParameter File configured!";
        /// <summary>
        /// Holds the application's shared parameter file name saved by
        /// SetSharedParameterFileTemporary, so SetSharedParameterFileOriginal can put it back; it
        /// stays empty until a swap has happened.
        /// </summary>
        private static string m_originalSharedParameterFile = "";

        public static Guid m_prefabJobGuid = new Guid("ee3a4055-0e3f-4bae-bee2-08dfbca86668");

        /// <summary>
        /// The group and parameter names below must match the names in the definitions file
        /// exactly, because every lookup compares names with ==, which is case-sensitive.
        /// </summary>
        public const string m_sharedParamGroupRLT = "RLT_Raumlufttechnik";
        public const string m_VOBArea = "RLT_VOB_Fl";
        public const string m_sharedParamGroupAlg = "ALG_Allgemein";
        public const string m_VOBLength = "ALG_VOBLength";
        public const string m_VOBIndex = "ALG_VOBIndexNumber";
        public const string m_prefabLength = "ALG_PrefabLength";

        public const string m_prefabJob = "ALG_PrefabJob";

        private const string m_orderStateParameter = "ALG_OrderState";
        public const string m_insulationCodeParameter = "privaRo_InsulationCode";

        public const string m_RLTFlansch0 = "RLT_Flansch_0";
        public const string m_RLTFlansch1 = "RLT_Flansch_1";
        public const string m_RLTFlansch2 = "RLT_Flansch_2";
        public const string m_RLTFlansch3 = "RLT_Flansch_3";

        /// <summary>
        /// File name only; GetSharedParamFilePath resolves it against the Content folder next to
        /// the add-in's install folder.
        /// </summary>
        private const string sharedParameterFile = "Revit_Gemeinsame_Parameter_BuYL.txt";

        /// <summary>
        /// Casts every item of a non-generic Revit set into a new list so that LINQ can be used on
        /// it; an item that is not a T makes Cast throw InvalidCastException.
        /// </summary>
        public static List<T> RawConvertSetToList<T>(System.Collections.IEnumerable set)
        {
            return set.Cast<T>().Select(p => p).ToList();
        }

        /// <summary>
        /// Opens the current shared parameter file and returns the definition called name from the
        /// group called group. It creates the group in the file if it is missing, but it does not
        /// create the definition, so the result is null when the file has no entry of that name.
        /// The visible argument is not read. It throws when no shared parameter file can be opened.
        /// </summary>
        public static Definition RawCreateSharedParameter(
          Autodesk.Revit.ApplicationServices.Application app,
          string name,
          string group,
          bool visible)
        {
            DefinitionFile definitionFile = app.OpenSharedParameterFile();
            if (definitionFile == null)
                throw new Exception("No SharedParameter File configured!");
            // Group lookup stops at the first group whose name matches; names are compared
            // case-sensitively.
            DefinitionGroup definitionGroup = SharedParams.RawConvertSetToList<DefinitionGroup>(definitionFile.Groups).FirstOrDefault<DefinitionGroup>(g => g.Name == group);
            if (definitionGroup == null)
                definitionGroup = definitionFile.Groups.Create(group);
            return SharedParams.RawConvertSetToList<Definition>(definitionGroup.Definitions).FirstOrDefault<Definition>(d => d.Name == name);
        }

        /// <summary>
        /// Swaps in fileName only when it exists on disk; otherwise neither the application setting
        /// nor the saved original changes, and the later restore puts back whatever an earlier swap
        /// saved.
        /// </summary>
        public static void SetSharedParameterFileTemporary(Autodesk.Revit.ApplicationServices.Application app, string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                // The current setting is read before it is overwritten; calling this twice without
                // a restore in between would save the temporary name as the original.
                m_originalSharedParameterFile = app.SharedParametersFilename;
                app.SharedParametersFilename = fileName;
            }
        }

        /// <summary>
        /// An empty saved name means no swap was recorded, so the application setting is left as it
        /// is.
        /// </summary>
        public static void SetSharedParameterFileOriginal(Autodesk.Revit.ApplicationServices.Application app)
        {
            if (!string.IsNullOrEmpty(m_originalSharedParameterFile))
            {
                app.SharedParametersFilename = m_originalSharedParameterFile;
            }
        }

        /// <summary>
        /// Binds the shared definition called name to the categories in cats, as an instance
        /// parameter when inst is true and as a type parameter otherwise. The binding goes into the
        /// document active in the UI, not into a document passed in. It returns quietly when no
        /// file or no matching definition is found. Any exception is shown in an error dialog and
        /// not rethrown, so callers cannot tell success from failure.
        /// </summary>
        public static void RawAttachSharedParameterProject(
          Autodesk.Revit.ApplicationServices.Application app,
          string name,
          CategorySet cats,
          BuiltInParameterGroup group,
          bool inst)
        {
            try
            {
                DefinitionFile sharedParameterFile = null;
                if (app.SharedParametersFilename != null)
                    sharedParameterFile = app.OpenSharedParameterFile();
                if (sharedParameterFile == null)
                    return;
                // Searches every group of the file and keeps all definitions whose name matches;
                // when two groups define the same name, the first one found is used.
                IEnumerable<ExternalDefinition> source = sharedParameterFile.Groups.Cast<DefinitionGroup>().SelectMany(dg => dg.Definitions.Cast<ExternalDefinition>(), (dg, d) => new { dg, d }).Where(a => a.d.Name == name).Select(a => a.d);
                if (source == null || source.Count<ExternalDefinition>() < 1)
                    return;
                ExternalDefinition definition = source.First<ExternalDefinition>();
                BindingMap parameterBindings = new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
                // An existing binding is widened rather than replaced, so categories bound earlier
                // stay bound. For example, a parameter already bound to ducts that is called with
                // ducts and pipes gains only pipes.
                if (parameterBindings.Contains(definition))
                {
                    ElementBinding elementBinding = ((DefinitionBindingMap)parameterBindings)[definition] as ElementBinding;
                    foreach (Category cat in cats)
                    {
                        // ReInsert runs only when Insert reports that the category was really
                        // added, so categories that are already present cause no rebinding.
                        if (!elementBinding.Categories.Contains(cat) && elementBinding.Categories.Insert(cat))
                            parameterBindings.ReInsert(definition, elementBinding);
                    }
                }
                else
                {
                    Binding binding = app.Create.NewTypeBinding(cats);
                    if (inst)
                        binding = app.Create.NewInstanceBinding(cats);
                    else
                        binding = app.Create.NewTypeBinding(cats);
                    // The group argument sets where the parameter appears in the properties
                    // palette; every setup routine here passes PG_DATA.
                    parameterBindings.Insert(definition, binding, group);
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", (e.InnerException ?? e).ToString());
            }
        }

        /// <summary>
        /// Adds the shared definition called name to a family being edited, under PG_DATA, as an
        /// instance or type parameter according to inst. It returns without change when the file
        /// has no such definition or when the family already has a parameter with that name. Unlike
        /// the project variant, it throws when no shared parameter file can be opened.
        /// </summary>
        public static void RawAttachSharedParameterFamily(
          Autodesk.Revit.ApplicationServices.Application app,
          FamilyManager familyManager,
          string name,
          bool inst)
        {
            DefinitionFile sharedParameterFile = app.OpenSharedParameterFile();
            if (sharedParameterFile == null)
                throw new Exception("No SharedParameter File configured!");
            IEnumerable<ExternalDefinition> enumerable = sharedParameterFile.Groups.Cast<DefinitionGroup>().SelectMany(dg => dg.Definitions.Cast<ExternalDefinition>(), (dg, d) => new { dg, d }).Where(a => a.d.Name == name).Select(a => a.d);
            if (enumerable == null || enumerable.Count<ExternalDefinition>() < 1)
                return;
            // Duplicate detection is by name only, so a family parameter with the same name but a
            // different definition also blocks the add.
            bool flag = familyManager.GetParameters().Any<FamilyParameter>(p => p.Definition.Name == name);
            ExternalDefinition externalDefinition = enumerable.First<ExternalDefinition>();
            if (externalDefinition == null || flag)
                return;
            familyManager.AddParameter(externalDefinition, BuiltInParameterGroup.PG_DATA, inst);
        }

        public static bool IsSharedParameterFileExist()
        {
            return File.Exists(GetSharedParamFilePath());
        }

        private static string GetExecutingAssembly()
        {

            // Location is the full path of this assembly's file; the directory part is the base
            // for finding the Content folder.
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        private static string GetContentDirectory()
        {
            // Goes one level up from the assembly folder and into Content. An assembly in A\bin
            // resolves to A\Content\.
            return Path.GetFullPath(Path.Combine(GetExecutingAssembly(), @"..\Content\"));
        }
        private static string GetSharedParamFilePath()
        {
            // With the example above, the result is A\Content\Revit_Gemeinsame_Parameter_BuYL.txt.
            return Path.Combine(GetContentDirectory(), sharedParameterFile);
        }

        /// <summary>
        /// Returns true only when the bundled file exists and all five setup routines finish
        /// without throwing. It returns false when the file is missing, and it also returns false
        /// after showing an error dialog when a routine throws. If a routine throws, the restore
        /// call below it is skipped.
        /// </summary>
        public static bool CreateJalriTixMEPVOBParameters(Document doc)
        {
            bool b = false;
            try
            {
                if (IsSharedParameterFileExist())
                {
                    // The setup routines open the application's current shared parameter file, so
                    // this swap must happen before them.
                    SetSharedParameterFileTemporary(doc.Application, GetSharedParamFilePath());
                    //geschossarealange
                    setupVOBLengthParameters(doc);
                    //prefabjob
                    setupPrefabJobParameter(doc);
                    //geschossarealang
                    setupVOBAreaParameters(doc);
                    //prefablang
                    setupPrefabLengthParameter(doc);
                    //vobindex
                    setupVOBIndexParameters(doc);
                    // Restores the user's own shared parameter file once the bindings are made.
                    SetSharedParameterFileOriginal(doc.Application);
                    b = true;
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", (e.InnerException ?? e).ToString());
            }
            return b;
        }

        /// <summary>
        /// Same pattern as CreateJalriTixMEPVOBParameters, running only the order state, flange and
        /// insulation code setup.
        /// </summary>
        public static bool CreateJalriTixMEPprivaRoParameters(Document doc)
        {
            bool b = false;
            try
            {
                if (IsSharedParameterFileExist())
                {
                    SetSharedParameterFileTemporary(doc.Application, GetSharedParamFilePath());
                    //privaro
                    setupPrivaroParameters(doc);
                    SetSharedParameterFileOriginal(doc.Application);
                    b = true;
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", (e.InnerException ?? e).ToString());
            }
            return b;
        }

        /// <summary>
        /// Same pattern, running only the index parameter setup; it can be used on its own without
        /// the other parameters.
        /// </summary>
        public static bool CreateJalriTixMEPVobIndexParameters(Document doc)
        {
            bool b = false;
            try
            {
                if (IsSharedParameterFileExist())
                {
                    SetSharedParameterFileTemporary(doc.Application, GetSharedParamFilePath());
                    //vobindex
                    setupVOBIndexParameters(doc);
                    SetSharedParameterFileOriginal(doc.Application);
                    b = true;
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", (e.InnerException ?? e).ToString());
            }
            return b;
        }

        /// <summary>
        /// Binds the index parameter as an instance parameter across the pipe, duct, plumbing,
        /// sprinkler and mechanical equipment categories listed below. The definition lookup result
        /// is discarded, because RawAttachSharedParameterProject searches the file again by name.
        /// </summary>
        private static void setupVOBIndexParameters(Document doc)
        {
            RawCreateSharedParameter(doc.Application, m_VOBIndex, m_sharedParamGroupAlg, true);
            CategorySet vobLengthCat = doc.Application.Create.NewCategorySet();
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeAccessory));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexPipeCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PlumbingFixtures));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Sprinklers));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctTerminal));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_MechanicalEquipment));
            RawAttachSharedParameterProject(doc.Application, m_VOBIndex, vobLengthCat, BuiltInParameterGroup.PG_DATA, true);
        }

        /// <summary>
        /// Binds the area parameter from the RLT group to duct runs and duct fittings only.
        /// </summary>
        private static void setupVOBAreaParameters(Document doc)
        {
            RawCreateSharedParameter(doc.Application, SharedParams.m_VOBArea, m_sharedParamGroupRLT, true);
            CategorySet vobLengthCat = doc.Application.Create.NewCategorySet();
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            RawAttachSharedParameterProject(doc.Application, SharedParams.m_VOBArea, vobLengthCat, BuiltInParameterGroup.PG_DATA, true);
        }

        /// <summary>
        /// Binds the length parameter to straight pipe and duct runs only, not to fittings or
        /// flexible segments.
        /// </summary>
        private static void setupVOBLengthParameters(Document doc)
        {
            RawCreateSharedParameter(doc.Application, m_VOBLength, m_sharedParamGroupAlg, true);
            CategorySet vobLengthCat = doc.Application.Create.NewCategorySet();
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            vobLengthCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            RawAttachSharedParameterProject(doc.Application, m_VOBLength, vobLengthCat, BuiltInParameterGroup.PG_DATA, true);
        }

        /// <summary>
        /// Binds the prefab length parameter to straight pipe and duct runs and to both fabrication
        /// categories.
        /// </summary>
        private static void setupPrefabLengthParameter(Document doc)
        {
            RawCreateSharedParameter(doc.Application, m_prefabLength, m_sharedParamGroupAlg, true);
            CategorySet prefabLenghtCat = doc.Application.Create.NewCategorySet();
            prefabLenghtCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            prefabLenghtCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            prefabLenghtCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationPipework));
            prefabLenghtCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork));
            RawAttachSharedParameterProject(doc.Application, m_prefabLength, prefabLenghtCat, BuiltInParameterGroup.PG_DATA, true);
        }
        /// <summary>
        /// Binds the order state, four flange and insulation code parameters. Only the order state
        /// step has its own try block, so a failure there is shown and the remaining parameters are
        /// still attempted. A failure in any later step propagates to the calling Create method.
        /// </summary>
        private static void setupPrivaroParameters(Document doc)
        {
            try
            {
                RawCreateSharedParameter(doc.Application, m_orderStateParameter, m_sharedParamGroupRLT, true);
                CategorySet orderStateCat = doc.Application.Create.NewCategorySet();
                orderStateCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
                orderStateCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
                orderStateCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
                orderStateCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
                orderStateCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork));
                RawAttachSharedParameterProject(doc.Application, m_orderStateParameter, orderStateCat, BuiltInParameterGroup.PG_DATA, true);


            }
            catch (Exception e)
            {
                TaskDialog.Show("Error", (e.InnerException ?? e).ToString());
            }
            // Flanges 0 and 1 include straight duct runs; flanges 2 and 3 below leave them out.
            RawCreateSharedParameter(doc.Application, m_RLTFlansch0, m_sharedParamGroupRLT, true);
            CategorySet flanschCat0 = doc.Application.Create.NewCategorySet();
            flanschCat0.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            flanschCat0.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            flanschCat0.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            flanschCat0.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            RawAttachSharedParameterProject(doc.Application, m_RLTFlansch0, flanschCat0, BuiltInParameterGroup.PG_DATA, true);

            RawCreateSharedParameter(doc.Application, m_RLTFlansch1, m_sharedParamGroupRLT, true);
            CategorySet flanschCat1 = doc.Application.Create.NewCategorySet();
            flanschCat1.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            flanschCat1.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            flanschCat1.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            flanschCat1.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            RawAttachSharedParameterProject(doc.Application, m_RLTFlansch1, flanschCat1, BuiltInParameterGroup.PG_DATA, true);

            RawCreateSharedParameter(doc.Application, m_RLTFlansch2, m_sharedParamGroupRLT, true);
            CategorySet flanschCat2 = doc.Application.Create.NewCategorySet();
            flanschCat2.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            flanschCat2.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            flanschCat2.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            RawAttachSharedParameterProject(doc.Application, m_RLTFlansch2, flanschCat2, BuiltInParameterGroup.PG_DATA, true);

            RawCreateSharedParameter(doc.Application, m_RLTFlansch3, m_sharedParamGroupRLT, true);
            CategorySet flanschCat3 = doc.Application.Create.NewCategorySet();
            flanschCat3.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            flanschCat3.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            flanschCat3.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            RawAttachSharedParameterProject(doc.Application, m_RLTFlansch3, flanschCat3, BuiltInParameterGroup.PG_DATA, true);

            // The insulation code is the only parameter in this class bound as a type parameter
            // (inst false), and it is bound to duct insulation alone.
            RawCreateSharedParameter(doc.Application, m_insulationCodeParameter, m_sharedParamGroupRLT, true);
            CategorySet insCodeCat = doc.Application.Create.NewCategorySet();
            insCodeCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctInsulations));
            RawAttachSharedParameterProject(doc.Application, m_insulationCodeParameter, insCodeCat, BuiltInParameterGroup.PG_DATA, false);

        }

        /// <summary>
        /// Binds the prefab job parameter to the duct and pipe runs, fittings, accessories,
        /// flexible segments and both fabrication categories.
        /// </summary>
        private static void setupPrefabJobParameter(Document doc)
        {
            RawCreateSharedParameter(doc.Application, m_prefabJob, m_sharedParamGroupAlg, true);
            CategorySet prefabJobCat = doc.Application.Create.NewCategorySet();
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeAccessory));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FlexPipeCurves));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork));
            prefabJobCat.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationPipework));
            RawAttachSharedParameterProject(doc.Application, m_prefabJob, prefabJobCat, BuiltInParameterGroup.PG_DATA, true);
        }
    }

    /// <summary>
    /// Has only an empty parameterless constructor and holds no state.
    /// </summary>
    public class UnitAbbreviationHandler
    {
        public UnitAbbreviationHandler()
        {
        }
    }


}
