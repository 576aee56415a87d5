/*
 * Defines the Revit external commands of the AIA module. AIAExportBIP collects the non-annotation
 * built-in categories and fills each one with the built-in parameters of elements found through
 * the document's views. It does this inside a transaction that it rolls back, then drops
 * categories with no parameters and writes a text file and a JSON file to the desktop. The
 * CommandBase commands store the UIApplication in the static DataHolder, call the presenter's
 * DefineSettings, toggle the dockable pane, start the classifier or toggle a ribbon-tab
 * subscription. AIASelectionHandlingCmd is polled as an availability class and turns selection
 * changes into an external event for the editor panel, keeping the last selection in a static
 * list.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Belmevex.Suite.RVT.Modules.AIA.Parameters;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Belmevex.Suite.RVT.Modules.AIA
{
    internal class Commands
    {

        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class AIAExportBIP : JalriTix.Cad.Rme.Utils.CommandVisibilityNoFamily, IExternalCommand
        {
            /// <summary>
            /// Execution order matters: the category map must exist before the view loop, because
            /// elements are only matched against keys already in it. The map is pruned only after
            /// every view has been visited.
            /// </summary>
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                var uiapp = commandData.Application;
                var uiDoc = uiapp.ActiveUIDocument;
                var app = uiapp.Application;
                var doc = uiDoc.Document;

                using (var trans = new Transaction(doc))
                {
                    // Everything between Start and RollBack is discarded, so the export leaves the
                    // model as it was.
                    trans.Start("Extract BIP and BIC");

                    // Keys are the category display names returned by Revit. Each value keeps that
                    // name together with the language-independent enum code.
                    var _bipMapper = new Dictionary<string, BIMObjectType>();
                    // Get the built-in-Categories -> add BIC
                    GetBuiltinCategories(doc, _bipMapper);

                    foreach (var v in GetViews(doc))
                    {
                        // The collector is built per view, so it sees only the elements of that
                        // view. An element visible in several views is visited once per view.
                        IList<Element> assemblies = null;
                        try
                        {
                            assemblies = new FilteredElementCollector(doc, v.Id).ToElements();
                        }
                        catch (Exception)
                        {
                            // Views for which a view-scoped collector cannot be built throw here
                            // and are skipped, so one unusable view does not stop the export.
                            continue;
                        }

                        if (assemblies != null)
                        {
                            foreach (var e in assemblies)
                            {
                                // Elements without a category, or whose category was filtered out
                                // as annotation or tag, are ignored.
                                if (e.Category != null && _bipMapper.ContainsKey(e.Category.Name))
                                {
                                    // Get the parameters for each element in the project -> add BIP    
                                    var prop = ParameterUtils.GetBuiltInParametersForElement(e);
                                    _bipMapper[e.Category.Name].AddProperties(prop);
                                }
                            }
                        }
                    }
                    trans.RollBack();

                    // Runs after the rollback, so only categories that actually received
                    // properties reach the output files.
                    RemoveEmptyCategories(_bipMapper);

                    WriteValues(_bipMapper, uiapp);
                }
                return Result.Succeeded;
            }

            /// <summary>
            /// Removes every category whose MyProps is empty. Keys are gathered first and removed
            /// in a second loop, because removing entries from a Dictionary while enumerating it
            /// throws.
            /// </summary>
            private void RemoveEmptyCategories(Dictionary<string, BIMObjectType> mapper)
            {
                List<string> removeKeys = new List<string>();
                foreach (var kv in mapper.Where(x => x.Value.MyProps.Count == 0))
                {
                    removeKeys.Add(kv.Key);
                }
                foreach (var keyToRemove in removeKeys)
                {
                    mapper.Remove(keyToRemove);
                }
            }

            /// <summary>
            /// Find built-in categories and add them to the dictionary
            /// </summary>
            /// <param name="doc"></param>
            /// <param name="_mapper"></param>
            private static void GetBuiltinCategories(Document doc, Dictionary<string, BIMObjectType> _mapper)
            {
                // Walks every value of the BuiltInCategory enum. Values that the document does not
                // resolve come back as null, or throw, and are skipped.
                Array values = Enum.GetValues(typeof(BuiltInCategory));
                Category c;
                Categories cats = doc.Settings.Categories;
                foreach (BuiltInCategory bic in values)
                {
                    try
                    {
                        c = cats.get_Item(bic);

                        if (c == null || c.CategoryType == CategoryType.Annotation || c.IsTagCategory)
                        {
                            continue;
                        }
                        // Several enum values can resolve to the same display name. Only the first
                        // one keeps its Code, and later ones are ignored.
                        if (!_mapper.ContainsKey(c.Name))
                        {
                            _mapper.Add(c.Name, new BIMObjectType()
                            {
                                Name = c.Name,
                                /* Save the enum name in code, so it is language independent.LabelUtils.GetLabelFor() 
                                 * is giving back a string in the current language.
                                 * This means if the language is changed in the Revit options dialog and you do an export, 
                                 * it would insert the translation of this language as an URI -> the standard would be corrupt.
                                 */
                                Code = bic.ToString()

                            });
                        }
                    }
                    catch (Exception)
                    {
                        // get_Item throws for some enum values, and those categories are simply
                        // left out of the map.
                        continue;
                    }
                }
            }

            /// <summary>
            /// Get all views where the assembly needs to be extracted.
            /// </summary>
            /// <param name="doc"></param>
            /// <returns></returns>
            public static List<View> GetViews(Document doc)
            {
                // Keeps every view except the ones that are both a template and an assembly view.
                // For example, an ordinary floor plan is added, and so is a non-template assembly
                // view.
                var views = new List<View>();
                var collector = new FilteredElementCollector(doc);

                collector.OfClass(typeof(View));
                foreach (var e in collector)
                {
                    if (e is View)
                    {
                        View view;
                        view = e as View;
                        if (!view.IsTemplate || !view.IsAssemblyView)
                        {
                            views.Add(view);
                        }
                    }
                }
                return views;
            }

            /// <summary>
            /// Both outputs share one base path on the desktop, and the JSON name is derived from
            /// it by changing the extension. Each write opens its finished file afterwards.
            /// </summary>
            private void WriteValues(Dictionary<string, BIMObjectType> theList, UIApplication uiapp)
            {
                Environment.SpecialFolder root = Environment.SpecialFolder.Desktop;
                string dir = Environment.GetFolderPath(root);

                string fn = GetFileName(uiapp);
                var txtpath = Path.Combine(dir, fn);

                // Write to TXT file
                WriteToTxtFile(theList, txtpath);

                // Write To Json file
                WriteToJsonFile(theList, txtpath);
            }

            /// <summary>
            /// The file name carries Revit's UI language. For LanguageType.English_USA this gives
            /// "builtinCat_English_USA.txt", so exports made in different languages do not
            /// overwrite each other.
            /// </summary>
            private static string GetFileName(UIApplication uiapp)
            {
                LanguageType language = uiapp.Application.Language;
                return "builtinCat_" + language.ToString() + ".txt";
            }

            /// <summary>
            /// Write to Json file.
            /// </summary>
            /// <param name="theList"></param>
            /// <param name="path"></param>
            private void WriteToJsonFile(Dictionary<string, BIMObjectType> theList, string path)
            {
                // Same folder and base name as the text file, with a .json extension instead.
                var jsonpath = Path.ChangeExtension(path, ".json");

                if (File.Exists(jsonpath))
                {
                    // Any earlier export with the same name is deleted first, so the file holds
                    // only this run's data.
                    File.Delete(jsonpath);
                }

                if (!File.Exists(jsonpath))
                {

                    // serialize the list containing properties to a JSON string
                    string json = JsonConvert.SerializeObject(theList.Values.ToList(), Formatting.Indented);
                    // write the JSON string to a file
                    using (StreamWriter sw = new StreamWriter(jsonpath))
                    {
                        // Only the category objects are serialised, as an indented JSON array, and
                        // the dictionary keys are not written.
                        sw.Write(json);
                        sw.Close();
                    }
                }
                // open the file with the default editor
                Process.Start(jsonpath);
            }

            /// <summary>
            /// Write the dictionary containing the BIP and BIC to a defined textfile
            /// </summary>
            /// <param name="theList"></param>
            /// <param name="txtpath"></param>
            private static void WriteToTxtFile(Dictionary<string, BIMObjectType> theList, string txtpath)
            {
                // Any existing file is replaced. Each category line is followed by one line per
                // property, in dictionary order, using each object's ToString.
                if (File.Exists(txtpath))
                {
                    File.Delete(txtpath);
                }

                if (!File.Exists(txtpath))
                {
                    StreamWriter sw = new StreamWriter(txtpath);

                    foreach (var key in theList.Keys)
                    {
                        BIMObjectType value = theList[key];

                        sw.WriteLine(value.ToString());

                        foreach (var prop in value.MyProps)
                        {
                            sw.WriteLine(prop.ToString());
                        }
                    }
                    sw.Close();
                }
                // open the file with the default editor
                Process.Start(txtpath);
            }

            /// <summary>
            /// Get all levels
            /// </summary>
            /// <param name="doc"></param>
            /// <returns></returns>
            private static List<Level> GetAllLevels(Document doc)
            {
                // OfClass(typeof(Level)) guarantees that each collected element can be cast to
                // Level.
                var collector = new FilteredElementCollector(doc);
                collector.OfClass(typeof(Level));
                var levelsList = new List<Level>();
                if (collector != null)
                {
                    foreach (var e in collector)
                    {
                        Level index = (Level)e;
                        levelsList.Add(index);
                    }
                }
                return levelsList;
            }
        }


        [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
        [Transaction(TransactionMode.Manual)]
        public class AIAShowSettings : CommandBase
        {
            /// <summary>
            /// Stores the UIApplication in the shared static holder before calling DefineSettings,
            /// so the presenter can reach Revit through it. Any exception turns into Result.Failed
            /// without setting message.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Result result = Result.Failed;

                    DataHold.DataHolder.uiApplication = commandData.Application;

                    CommandHandler.PresenterInstance.DefineSettings();

                    result = Result.Succeeded;
                    return result;
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
        [Transaction(TransactionMode.Manual)]
        public class AIAShowPropertyWindow : CommandBase
        {
            /// <summary>
            /// Only records the UIApplication in DataHolder and returns Succeeded. The ribbon also
            /// uses this type's name as the availability class of the settings button.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Result result = Result.Failed;
                    DataHold.DataHolder.uiApplication = commandData.Application;

                    result = Result.Succeeded;
                    return result;
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
        [Transaction(TransactionMode.Manual)]
        public class AIAShowDockableWindow : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                UIApplication uiapp = commandData.Application;
                try
                {
                    // The pane id comes from DockablePaneUtils, so the pane must already be
                    // registered under that id before this command runs. If it is not, the call
                    // throws and the command returns Failed.
                    DockablePane dockablePane = uiapp.GetDockablePane(Utils.DockablePaneUtils.paneId);

                    // Switch between open and close
                    if (dockablePane.IsShown())
                    {
                        dockablePane.Hide();
                    }
                    else
                    {
                        dockablePane.Show();
                    }
                    return Result.Succeeded;
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
            }

            /// <summary>
            /// When attached to view activation, this posts the Revit command looked up from the
            /// fixed id string. It goes through DataHolder's UIApplication, so that field must
            /// already be set.
            /// </summary>
            private void UiApplication_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
            {
                DataHold.DataHolder.uiApplication.PostCommand(RevitCommandId.LookupCommandId("03DCBFBD-EDC2-4C02-8CDB-E42A7E4F2C72"));
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
        [Transaction(TransactionMode.Manual)]
        public class AIAShowClassifierWindow : CommandBase
        {
            public ElementId ElementId { get; private set; }

            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                UIApplication uiapp = commandData.Application;

                try
                {
                    // The classifier works on the active UI document and uses the settings manager
                    // of the shared presenter, so CommandHandler.PresenterInstance must already
                    // exist.
                    ClassifierHandler classifierHandler =
                        new ClassifierHandler(commandData.Application.ActiveUIDocument, CommandHandler.PresenterInstance.SettingsManager);
                    classifierHandler.StartClassifier();
                    return Result.Succeeded;
                }
                catch (Exception)
                {
                    return Result.Failed;
                }
            }
        }


        [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
        [Transaction(TransactionMode.ReadOnly)]
        public class AIASelectionChanged : CommandBase
        {
            /// <summary>
            /// Static, so the subscribed state is shared by every instance of the command and
            /// persists between runs.
            /// </summary>
            private static bool _subscribed = false;

            /// <summary>
            /// Reacts only to changes of the Modify tab's "Title" property and reads the current
            /// selection through DataHolder. For selected ids 101 and 205 it builds the local
            /// string "101, 205".
            /// </summary>
            public void PanelEvent(object sender, PropertyChangedEventArgs e)
            {
                // changed to "Title" because when selection changes, the "Title" property is updated
                if (e.PropertyName == "Title")
                {
                    var selectedIds = DataHold.DataHolder.uiApplication.ActiveUIDocument.Selection.GetElementIds();

                    int elementCount = selectedIds.Count;
                    if (elementCount != 0)
                    {
                        string selectedElements = string.Join(", ", selectedIds.Select(id => id.IntegerValue.ToString()));
                    }
                }
            }

            /// <summary>
            /// Each run flips the subscription on the ribbon tab whose Id is "Modify": the first
            /// run attaches PanelEvent and the next one detaches it. If no such tab exists, nothing
            /// changes and Succeeded is still returned.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                DataHold.DataHolder.uiApplication = commandData.Application;

                // Connect to selectionchanged event
                foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
                {
                    if (tab.Id == "Modify")
                    {
                        if (_subscribed == true)
                        {
                            tab.PropertyChanged -= PanelEvent;
                            _subscribed = false;
                            break;
                        }
                        else
                        {
                            tab.PropertyChanged += PanelEvent;
                            _subscribed = true;
                            break;
                        }
                    }
                }
                return Result.Succeeded;
            }
        }

        /// <summary>
        ///     A dummy command that does nothing and is invisible from the ribbon
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        public class AIADummyCmd : IExternalCommand
        {
            /// <summary>
            /// Returns Succeeded without touching the document. The ribbon uses it only as the host
            /// command for the button that carries AIASelectionHandlingCmd as its availability
            /// class.
            /// </summary>
            public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
            {
                return Result.Succeeded;
            }
        }
        /// <summary>
        /// This command is used to check if the selection has changed.
        /// It is used to update the custom panel with the new selection.
        /// </summary>
        public class AIASelectionHandlingCmd : IExternalCommandAvailability
        {
            /// <summary>
            /// Static, so it holds the last selection that was forwarded to the editor panel across
            /// every availability check.
            /// </summary>
            public static List<ElementId> savedElementIds = new List<ElementId>();
            /// <summary>
            /// Revit calls this repeatedly to decide whether the dummy button is enabled, and the
            /// method uses those calls as a selection watcher. Every path returns false, so the
            /// button always stays disabled. Family documents and the case with no open document
            /// never raise the event.
            /// </summary>
            public bool IsCommandAvailable(UIApplication uiApp,
              CategorySet catSet)
            {
                UIDocument uidoc = uiApp.ActiveUIDocument;

                if (uidoc == null)
                {
                    return false;
                }

                if (!uidoc.Document.IsFamilyDocument)
                {
                    var selElements = uidoc.Selection.GetElementIds();
                    // With several elements selected, the panel is refreshed only if the counts
                    // differ or a selected id is missing from the saved ids.
                    if (selElements.Count > 1 && savedElementIds.Count > 1)
                    {
                        // check if the selected elements contains the same elements as the saved elements
                        bool hasDifference = selElements.Count != savedElementIds.Count;
                        foreach (var item in selElements)
                        {
                            // Ids are compared by IntegerValue. For example, a saved {5, 9} and a
                            // selected {9, 5} match, so nothing is raised.
                            if (!savedElementIds.Any(x => x.IntegerValue == item.IntegerValue))
                            {
                                hasDifference = true; // mismatch found
                                break;
                            }
                        }
                        if (!hasDifference)
                        {
                            return false;
                        }
                    }
                    // Selections of different sizes, such as one saved id and two selected, fall
                    // through both checks and raise the event. With nothing selected and nothing
                    // saved, neither check applies, so the event is raised on each call.
                    if (selElements.Count == 1 && savedElementIds.Count == 1)
                    {
                        var first1 = savedElementIds.FirstOrDefault().IntegerValue;
                        var first2 = selElements.FirstOrDefault().IntegerValue;
                        if (first1 == first2)
                        {
                            return false; // same element, no need to raise event
                        }
                    }

                    // The ids are stored and handed to EditorPanelController before Raise, so the
                    // external event handler, which runs later in a valid API context, reads the
                    // new selection.
                    savedElementIds = selElements.ToList();
                    EditorPanelController.elementIdCollection = selElements;
                    EditorPanelController.ExternalEventForElementSelection.Raise();
                }

                return false;
            }
        }
    }
}
