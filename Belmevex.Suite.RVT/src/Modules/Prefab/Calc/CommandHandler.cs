/*
 * Drives a formula-based parameter calculator for a Revit document. SetConfiguration shows a
 * configuration window, saves the chosen formulas as JSON in project extensible storage, and turns
 * the automatic updater on or off. ApplyCalculations runs every active formula over all elements
 * of each enabled category on demand, and UpdateModel does the same only for the element ids an
 * updater run reports. All three share the configuration through the static
 * StaticDataStructureVM.ParameterCalculationConfigs, and both calculation paths do nothing while
 * it is null. Formulas name parameters in square brackets, which are replaced by the element's
 * numeric values before ExpressionEval computes the number written to the target parameter.
 * UpdateModel's writes are recorded in addedIds, which CalcUpdater checks and clears.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LicenseManagement.ApiClient.Module;
using Belmevex.Tracker;
using Belmevex.Suite.RVT.Utils;
using System.Collections.Generic;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Storage;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater;
using JalriTix.Localizator;
using JalriTix.Calc.UI.View;
using JalriTix.Calc.UI.DataStructure;
using Belmevex.Suite.RVT.Modules.Prefab.Base;
using System;
using System.Text.RegularExpressions;
using JalriTix.Mathematics.ExpressionEval;
using JalriTix.Calc.UI.Models;
using Belmevex.Suite.RVT.Services;
namespace Belmevex.Suite.RVT.Modules.Prefab.Calc
{
    class CommandHandler
    {
        /// <summary>
        /// Dictionary key that holds the configuration JSON; WriteSettingsExtensibleStorage writes
        /// this entry and ReadJSONFromExtensibleStorage reads it.
        /// </summary>
        public static string configKey = "config";

        /// <summary>
        /// Runs the configuration dialog from start to finish and shows an error dialog instead of
        /// throwing if any step fails. Before the dialog, the shared static configuration is
        /// pointed at the object given to the window's view model. It is assigned again inside the
        /// save transaction.
        /// </summary>
        public static void SetConfiguration(ExternalCommandData cmdData, ILogManager logService)
        {
            try
            {
                //Active document
                Document doc = cmdData.Application.ActiveUIDocument.Document;
                // Built only for its UpdaterId, which comes from the add-in id and a fixed GUID
                // and so matches the registered updater. The constructor also replaces
                // CommandHandler.addedIds with a new empty list.
                CalcUpdater _updater = new CalcUpdater(cmdData.Application.ActiveAddInId);

                List<BuiltInCategoryModel> builtInCategoryModel = new List<BuiltInCategoryModel>();
                builtInCategoryModel = Utils.Utils.GetBuiltInCategories(doc, builtInCategoryModel);
                ConfigurationsWindow configWindow = new ConfigurationsWindow(builtInCategoryModel);
                configWindow.CalculationConfigsVM = new DataStructureViewModel();

                // No stored settings means the window starts from a newly constructed
                // ParameterCalculationConfigs with no cards filled. Otherwise the stored JSON is
                // loaded and shown as cards.
                if (ProjectSettingsStorage.ReadSettings(doc) == null)
                {
                    //Create new config
                    ParameterCalculationConfigs configs = new ParameterCalculationConfigs();
                    configWindow.CalculationConfigsVM.ParameterCalculationConfigs = configs;
                    StaticDataStructureVM.ParameterCalculationConfigs = configWindow.CalculationConfigsVM.ParameterCalculationConfigs;
                }
                else
                {
                    //Add existing configs
                    configWindow.CalculationConfigsVM.ParameterCalculationConfigs = ReadJSONFromExtensibleStorage(doc, configKey);
                    StaticDataStructureVM.ParameterCalculationConfigs = configWindow.CalculationConfigsVM.ParameterCalculationConfigs;
                    configWindow.FillCardsPanel(configWindow.CalculationConfigsVM);
                }

                //After hitting start button
                bool? returnValue = configWindow.ShowDialog();
                // ShowDialog returns null or false when the window is closed without confirming,
                // and then nothing is saved or switched.
                if (returnValue.HasValue && returnValue.Value)
                {
                    // Writing extensible storage modifies the document, and the command runs in
                    // manual transaction mode, so the transaction is opened here.
                    using (Transaction transaction = new Transaction(doc))
                    {
                        transaction.Start(TranslationProvider.GetTranslation("Saving Configs to ES"));

                        WriteSettingsExtensibleStorage(doc,
                                                       configWindow.CalculationConfigsVM.ParameterCalculationConfigs);
                        logService.Log($"{configWindow.CalculationConfigsVM.ParameterCalculationConfigs.CalculationConfigs.Count}" + " calc config has been saved!");
                        StaticDataStructureVM.ParameterCalculationConfigs = configWindow.CalculationConfigsVM.ParameterCalculationConfigs;
                        transaction.Commit();
                    }

                    //Enable CalcUpdater if switch is on
                    if (configWindow.CalculationConfigsVM.ParameterCalculationConfigs != null && configWindow.CalculationConfigsVM.ParameterCalculationConfigs.IsAutoCalculationOn)
                    {
                        // Enabling is skipped when the updater is already on, and the else branch
                        // does the same for turning it off. A null configuration leaves the
                        // updater as it was.
                        if (!UpdaterRegistry.IsUpdaterEnabled(_updater.GetUpdaterId()))
                        {
                            UpdaterRegistry.EnableUpdater(_updater.GetUpdaterId());
                            logService.Log($"Auto calc is used now!");
                        }
                    }
                    else if (configWindow.CalculationConfigsVM.ParameterCalculationConfigs != null && !configWindow.CalculationConfigsVM.ParameterCalculationConfigs.IsAutoCalculationOn)
                    {
                        if (UpdaterRegistry.IsUpdaterEnabled(_updater.GetUpdaterId()))
                        {
                            UpdaterRegistry.DisableUpdater(_updater.GetUpdaterId());
                        }
                    }

                    // Stored settings live in the document, so they are kept only if the project
                    // file is saved.
                    TaskDialog.Show(TranslationProvider.GetTranslation("Reminder"), TranslationProvider.GetTranslation("Please do not forget to save project or to export configurations to not lose them!"));
                }
            }
            catch (Exception ex)
            {
                // The exception text is placed directly before the translated sentence, with no
                // separator between them.
                TaskDialog.Show(TranslationProvider.GetTranslation("Error"), ex.Message + TranslationProvider.GetTranslation("The configuration could not be set!"));
            }
        }

        /// <summary>
        /// Recalculates every active formula on every element of each enabled category, committing
        /// one transaction per written value so a failed write loses only that value. Does nothing
        /// when the shared static configuration is null.
        /// </summary>
        public static void ApplyCalculations(ExternalCommandData cmdData, ILogManager logService)
        {
            // Active document
            Document doc = cmdData.Application.ActiveUIDocument.Document;
            try
            {
                // Set when a bracketed parameter is missing on an element. Each element loop
                // checks it first, so it also stops all later elements and configs, not just the
                // current formula.
                bool stopOperation = false;
                if (StaticDataStructureVM.ParameterCalculationConfigs != null)
                {
                    //Get configured categories
                    foreach (CalculationConfig config in StaticDataStructureVM.ParameterCalculationConfigs.CalculationConfigs)
                    {
                        if (config.IsConfigOn)
                        {
                            FilteredElementCollector collector = ObjectFilter.GetElementsByCategory(doc, config.Category);
                            foreach (Element element in collector.ToElements())
                            {
                                if (stopOperation)
                                {
                                    break;
                                }
                                foreach (Formula formula in config.Formulas)
                                {
                                    //Calculations of which is checked
                                    if (formula.IsFormulaActive == true)
                                    {
                                        Parameter targetParameter = ObjectFilter.GetParameter(doc, element, formula.TargetParameter);
                                        if (targetParameter != null)
                                        {
                                            // The lazy pattern takes each bracketed name
                                            // separately: '[Width]*[Height]' gives 'Width' and
                                            // 'Height', where a greedy pattern would give one
                                            // match spanning 'Width]*[Height'.
                                            MatchCollection matches = Regex.Matches(formula.Calculation, @"\[(.*?)\]");

                                            //Collect parameters inside the []
                                            List<string> stringlist = new List<string>();
                                            foreach (Match match in matches)
                                            {
                                                stringlist.Add(match.Groups[1].Value);
                                            }

                                            string replacedCalculation = formula.Calculation;
                                            //Get value of each parameter and replace them in the calculation string
                                            foreach (string parameterName in stringlist)
                                            {
                                                Parameter elemParameter = ObjectFilter.GetParameter(doc, element, parameterName);
                                                if (elemParameter == null)
                                                {
                                                    TaskDialog.Show(TranslationProvider.GetTranslation("Incorrect parameter use"), TranslationProvider.GetTranslation("The parameter {0} is not exist. Please check parameter name in element properties.", parameterName));
                                                    stopOperation = true;
                                                    break;
                                                }
                                                double valueToReplace = ObjectFilter.GetParameterValueDouble(elemParameter);
                                                // With Width 2.5 and Height 4, '[Width]*[Height]'
                                                // becomes '2.5*4', or '2,5*4' under a comma-decimal
                                                // culture, which CalculateFormula turns back into
                                                // dots. A name used twice is fully replaced on the
                                                // first pass, so the second pass finds nothing left
                                                // to change.
                                                replacedCalculation = replacedCalculation.Replace("[" + parameterName + "]", valueToReplace.ToString());
                                            }
                                            // The missing-parameter break only leaves the name
                                            // loop; this second check carries it out of the
                                            // formula loop as well.
                                            if (stopOperation)
                                            {
                                                break;
                                            }

                                            // CalculateFormula runs outside the inner try, so any
                                            // exception it raises reaches the outer catch and ends
                                            // the whole run with the generic error.
                                            double result = 0;

                                            //Calculate final value
                                            result = CalculateFormula(formula, replacedCalculation);

                                            //Set value in revit
                                            // Start transaction
                                            try
                                            {
                                                // One transaction per value: a failure rolls back
                                                // only this write, and continue moves on to the next
                                                // formula.
                                                using (Transaction transaction = new Transaction(doc))
                                                {
                                                    transaction.Start(TranslationProvider.GetTranslation("Set Parameter"));
                                                    // SetValueString always gets a dot as the decimal
                                                    // separator, so a result printed as '10,5' in a
                                                    // comma-decimal culture is passed as '10.5'.
                                                    targetParameter.SetValueString(result.ToString().Replace(',', '.'));
                                                    transaction.Commit();
                                                }
                                            }
                                            catch
                                            {
                                                TaskDialog.Show(TranslationProvider.GetTranslation("Warning"), TranslationProvider.GetTranslation("The {0} parameter value could not be set. Please check the data type of {0} parameter.", targetParameter));
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            TaskDialog.Show(TranslationProvider.GetTranslation("Incorrect parameter use"), TranslationProvider.GetTranslation("The parameter {0} is not exist. Please check parameter name in element properties.", formula.TargetParameter));
                                            // A missing target parameter shows a dialog and leaves
                                            // the formula loop for this element only; the next
                                            // element is still processed.
                                            break;
                                        }

                                    }
                                }
                                logService.Log($"{collector.ToElements().Count} element parameters calculated by calc!");
                            }
                        }
                    }
                }
            }
            catch
            {
                // Reached by any uncaught exception, including a failed evaluation. All remaining
                // calculations are dropped.
                TaskDialog.Show(TranslationProvider.GetTranslation("Error"), TranslationProvider.GetTranslation("Something went wrong. Please try again"));
                logService.Log("Translation error" + TranslationProvider.GetTranslation("Error"));
            }
        }

        /// <summary>
        /// Ids of elements whose target parameter SetParameterUpdater has written; CalcUpdater
        /// compares reported changes against it and clears it. It is null until assigned, and each
        /// CalcUpdater constructor assigns a new list.
        /// </summary>
        public static ICollection<ElementId> addedIds { get; set; }

        /// <summary>
        /// Updater-path counterpart of ApplyCalculations, called by CalcUpdater.Execute with the
        /// changed element ids, and active only when auto calculation is on. Writes go through
        /// SetParameterUpdater, which uses sub-transactions because an updater runs inside the
        /// transaction that made the change.
        /// </summary>
        public static void UpdateModel(Document doc, ICollection<ElementId> elementIds)
        {
            try
            {
                ParameterCalculationConfigs calculationConfigList = StaticDataStructureVM.ParameterCalculationConfigs;
                bool stopOperation = false;

                if (elementIds != null)
                {

                    ICollection<ElementId> elements = elementIds;

                    if (calculationConfigList != null && calculationConfigList.IsAutoCalculationOn)
                    {
                        foreach (ElementId eId in elements)
                        {
                            if (stopOperation)
                            {
                                break;
                            }
                            Element element = doc.GetElement(eId);
                            // Elements without a category are skipped.
                            if (element.Category != null)
                            {
                                // The category's integer id is cast to BuiltInCategory so it can
                                // be compared with the enum value parsed from each config's
                                // category name.
                                BuiltInCategory categoryId = (BuiltInCategory)element.Category.Id.IntegerValue;

                                foreach (CalculationConfig config in calculationConfigList.CalculationConfigs)
                                {
                                    if (config.IsConfigOn)
                                    {
                                        // config.Category must be a BuiltInCategory member name
                                        // such as 'OST_Walls'. Any other text makes Enum.Parse
                                        // throw, and the outer catch shows an error dialog and
                                        // stops all further updates.
                                        BuiltInCategory builtInCategoryId = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), config.Category);

                                        if (categoryId == builtInCategoryId)
                                        {
                                            foreach (Formula formula in config.Formulas)
                                            {
                                                if (formula.IsFormulaActive)
                                                {
                                                    Parameter targetParameter = ObjectFilter.GetParameter(doc, element, formula.TargetParameter);
                                                    if (targetParameter != null)
                                                    {
                                                        MatchCollection matches = Regex.Matches(formula.Calculation, @"\[(.*?)\]");

                                                        //Collect parameters inside the []
                                                        List<string> stringlist = new List<string>();
                                                        foreach (Match match in matches)
                                                        {
                                                            stringlist.Add(match.Groups[1].Value);
                                                        }

                                                        string replacedCalculation = formula.Calculation;
                                                        //Get value of each parameter and replace them in the calculation string
                                                        foreach (string parameterName in stringlist)
                                                        {
                                                            Parameter elemParameter = ObjectFilter.GetParameter(doc, element, parameterName);
                                                            if (elemParameter == null)
                                                            {
                                                                TaskDialog.Show(TranslationProvider.GetTranslation("Incorrect parameter use"), TranslationProvider.GetTranslation("The parameter {0} is not exist. Please check parameter name in element properties.", parameterName));
                                                                stopOperation = true;
                                                                break;
                                                            }
                                                            double valueToReplace = ObjectFilter.GetParameterValueDouble(elemParameter);
                                                            replacedCalculation = replacedCalculation.Replace("[" + parameterName + "]", valueToReplace.ToString());
                                                        }
                                                        if (stopOperation)
                                                        {
                                                            // Leaves the formula loop after a missing bracketed
                                                            // parameter; the element loop then stops at its next
                                                            // check of stopOperation.
                                                            break;
                                                        }

                                                        SetParameterUpdater(doc, element, formula, targetParameter, replacedCalculation);
                                                    }
                                                    else
                                                    {
                                                        TaskDialog.Show(TranslationProvider.GetTranslation("Incorrect parameter use"), TranslationProvider.GetTranslation("The parameter {0} is not exist. Please check parameter name in element properties.", formula.TargetParameter));
                                                        // A missing target parameter ends the formulas of
                                                        // this config for this element only.
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch 
            {
                TaskDialog.Show(TranslationProvider.GetTranslation("Error"), TranslationProvider.GetTranslation("The model could not be updated through configuration!"));
            }
        }

        /// <summary>
        /// Evaluates the already substituted expression and writes it inside a sub-transaction,
        /// recording the element id before commit. A failed write rolls back and shows a warning.
        /// The evaluation runs outside the try, so its errors go to UpdateModel's catch.
        /// </summary>
        private static void SetParameterUpdater(Document doc, Element elem, Formula formula, Parameter targetParameter, string replacedCalculation)
        {
            double result = 0;

            result = CalculateFormula(formula, replacedCalculation);

            try
            {
                using (SubTransaction transaction = new SubTransaction(doc))
                {
                    transaction.Start();
                    targetParameter.SetValueString(result.ToString().Replace(',', '.'));
                    // Needs addedIds to have been assigned, which CalcUpdater's constructor does.
                    addedIds.Add(elem.Id);
                    transaction.Commit();
                }
            }
            catch 
            {
                TaskDialog.Show(TranslationProvider.GetTranslation("Warning"), TranslationProvider.GetTranslation("The {0} parameter value could not be set. Please check the data type of {0} parameter.", targetParameter));
            }
        }

        /// <summary>
        /// Falls back to the raw formula text when the substituted string is null or empty. Before
        /// evaluation, commas become dots and the U+202C directional formatting mark is trimmed
        /// from both ends, so '2,5*4' evaluates as 2.5*4 = 10.
        /// </summary>
        private static double CalculateFormula(Formula formula, string replacedCalculation)
        {
            double result;

            if (string.IsNullOrEmpty(replacedCalculation))
            {
                result = (double)ExpressionEval.Evaluate(formula.Calculation.Replace(',', '.').Trim('\u202C'));
            }
            else
            {
                result = (double)ExpressionEval.Evaluate(replacedCalculation.Replace(',', '.').Trim('\u202C'));
            }

            return result;
        }

        /// <summary>
        /// Returns null when the document has no stored settings or they hold no dictionary;
        /// otherwise DataManager loads the configuration from the JSON under configKey. The
        /// parameter hides the static field of the same name.
        /// </summary>
        public static ParameterCalculationConfigs ReadJSONFromExtensibleStorage(Document doc, string configKey)
        {
            IDictionary<string, string> configStorages = new Dictionary<string, string>();

            ConfigStorage configStorage = ProjectSettingsStorage.ReadSettings(doc);
            configStorages = configStorage?.StorageDictionary;

            if (configStorages == null)
            {
                return null;
            }

            return DataManager.LoadJSONFromExtensibleStorage(configStorages, configKey);
        }

        /// <summary>
        /// Serializes the configuration and passes storage a dictionary whose only entry maps
        /// configKey to that JSON. SetConfiguration calls it inside an open transaction.
        /// </summary>
        public static void WriteSettingsExtensibleStorage(Document doc, ParameterCalculationConfigs configValue)
        {
            string jsonConfig = DataManager.CreateJSONStructure(configValue);

            ConfigStorage configStorages = new ConfigStorage();
            IDictionary<string, string> configStoragesDictionary = new Dictionary<string, string>
            {
                { configKey, jsonConfig }
            };
            configStorages.StorageDictionary = configStoragesDictionary;
            ProjectSettingsStorage.AddSettingsToStorage(doc, configStorages.StorageDictionary);
        }
    }
}
