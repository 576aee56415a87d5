/*
 * Connects the Revit AIA pane to the session's single presenter from CommandHandler.
 * RegisterEditorPanel sets the presenter's view inside the panel and registers the dockable
 * window. ShowAIAControl reads the parameters of the elements in elementIdCollection into
 * containers and hands them to the presenter, together with the classification code of the first
 * element. ApplyChanges later writes the presenter's containers back to the elements, matched by
 * element id and parameter name. The two external events are held here for other code to raise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Modules.AIA.Utils;
using JalriTix.Rvt.AIA.Editor.Lib;
using JalriTix.Rvt.AIA.Editor.UI.View;

namespace Belmevex.Suite.RVT.Modules.AIA
{
    /// <summary>
    /// The AIA editor pane: registers the panel with the presenter's view in it, shows the
    /// parameters of the selected elements and writes the edited values back.
    /// </summary>
    public static partial class EditorPanelController
    {
        /// <summary>
        /// This is set only by RegisterEditorPanel and stays null until it runs.
        /// </summary>
        public static IDockablePaneProvider DockablePanel { get; private set; }
        public static ExternalEvent ExternalEventForElementSelection { get; set; }
        public static ExternalEvent ExternalEventForApply { get; set; }
        /// <summary>
        /// ShowAIAControl reads the current selection from here. It starts empty, so the presenter
        /// receives no containers until this is filled.
        /// </summary>
        public static ICollection<ElementId> elementIdCollection { get; set; } = new List<ElementId>();

        public static void RegisterEditorPanel(UIControlledApplication application, string assemblyPath)
        {
            // The panel and the view share one presenter, which CommandHandler creates on first
            // access.
            var panel = new CustomPanel { Presenter = CommandHandler.PresenterInstance };
            var view = new BimQControl { Presenter = CommandHandler.PresenterInstance };
            CommandHandler.PresenterInstance.SetView(view);
            // Places the view in row index 3 of the panel's container grid.
            Grid.SetRow(view, 3);
            panel.EditControlContainer.Children.Add(view);
            DockablePanel = panel;
            DockablePaneUtils.RegisterDockableWindow(application, assemblyPath);
        }

        /// <summary>
        /// Hands the parameters of the selected elements to the presenter.
        /// </summary>
        public static void ShowAIAControl()
        {
            Document doc = SelectionChangedHandler.CurrentDoc.Document;
            // Ids that no longer resolve to an element are dropped. String parameters keep their
            // raw text, and the others use AsValueString, which is the value formatted with its
            // units.
            var containers = elementIdCollection.Select(doc.GetElement).Where(e => e != null).Select(e => new ObjectContainer
            {
                ElementId = e.Id.IntegerValue,
                Parameters = e.Parameters.Cast<Parameter>().Select(p => new ParamContainer
                {
                    DefinitionName = p.Definition.Name,
                    Value = p.StorageType == StorageType.String ? p.AsString() : p.AsValueString(),
                    Readonly = p.IsReadOnly
                }).ToList()
            }).ToList();
            // The classification (as the classifier wrote it) of the first element or of its type picks the properties.
            string property = CommandHandler.PresenterInstance.ClassificationProperty;
            Element first = elementIdCollection.Select(doc.GetElement).FirstOrDefault(e => e != null);
            // The instance parameter is used first, and the type's parameter is looked up only
            // when the first element lacks it. With no resolvable element the code passed on is
            // null.
            Parameter classification = first?.LookupParameter(property) ?? (first == null ? null : doc.GetElement(first.GetTypeId())?.LookupParameter(property));
            CommandHandler.PresenterInstance.SetMappingCode(classification?.AsString());
            CommandHandler.PresenterInstance.SetProperties(containers);
        }

        /// <summary>
        /// Writes the presenter's values into the elements' parameters in one transaction.
        /// </summary>
        public static void ApplyChanges(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            using (Transaction t = new Transaction(doc, "Apply AIA properties"))
            {
                t.Start();
                // A null result from the presenter is treated as an empty list.
                foreach (ObjectContainer container in CommandHandler.PresenterInstance.GetObjectContainers() ?? new List<ObjectContainer>())
                {
                    Element element = doc.GetElement(new ElementId(container.ElementId));
                    // Skips the parameters the pane marked read-only and the values left null.
                    foreach (ParamContainer value in container.Parameters.Where(p => !p.Readonly && p.Value != null))
                    {
                        Parameter parameter = element?.LookupParameter(value.DefinitionName);
                        // Also skips ids that no longer resolve, names the element does not have
                        // and parameters that are read-only in the document.
                        if (parameter == null || parameter.IsReadOnly)
                        {
                            continue;
                        }

                        // String parameters are set from the raw text. The others go through
                        // SetValueString, which parses the text in the same formatted form that
                        // AsValueString produced in ShowAIAControl.
                        if (parameter.StorageType == StorageType.String)
                        {
                            parameter.Set(value.Value.ToString());
                        }
                        else
                        {
                            parameter.SetValueString(value.Value.ToString());
                        }
                    }
                }
                // All writes are committed together. If an exception occurs before this point, the
                // transaction is disposed without being committed.
                t.Commit();
            }
        }
    }
}
