/*
 * Creates Revit pipes from IFC flow segments, driven by two modal dialogs. The first dialog
 * supplies the property set and diameter parameter names used to read segments and levels from the
 * IFC model. The second lets the user map each segment group to a pipe type and system type, and
 * each IFC level to a Revit level. Cancelling either dialog ends the import before any transaction
 * starts. All pipes are created inside one transaction, with sub-transactions per segment, so a
 * segment that throws is logged and skipped while the rest are still committed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalriTix.Cad.IFC;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Windows.WPF;
using JalriTix.Windows.WPF.Model;
using JalriTix.Windows.WPF.ViewModel;
using Belmevex.Tracker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Element = Autodesk.Revit.DB.Element;

namespace JalriTix.Cad.Rme.MEP.IfcImport
{
    public class IfcImporterPipes
    {
        public void ImportIfcPipes(Document doc, ILogManager logService)
        {
            // A null view model means the first dialog did not close with a true result.
            var ifcSelectorViewModel = SetIfcSettings(doc);

            if (ifcSelectorViewModel == null)
                return;

            var ifcModel = IfcMep.GetIfcModel();
            var flowSegmentObjects = IfcMep.GetFlowSegments(ifcModel, ifcSelectorViewModel.PropertySetName,
                ifcSelectorViewModel.DiameterParameterName);
            var levelObjects = IfcMep.GetLevels(ifcModel);

            // Segment groups and levels found in the IFC model become the rows the user maps in
            // the second dialog.
            var selectorViewModel = SetRevitSettings(doc, flowSegmentObjects, levelObjects);

            if (selectorViewModel == null)
                return;

            using var trans = new Transaction(doc);
            trans.Start("Create pipes");

            foreach (var segmentObject in flowSegmentObjects)
            {
                try
                {
                    Pipe pipe = null;

                    using (var sub1 = new SubTransaction(doc))
                    {
                        // SetRevitSettings adds one mapping per distinct grouping key, so every
                        // segment finds its group here. The level is null when its IFC level has
                        // no mapping row or the user left it unselected.
                        var mapping = selectorViewModel.GroupingMapping.FirstOrDefault(x => x.GroupName == segmentObject.GetGroupingKey());
                        var level = selectorViewModel.LevelMapping.FirstOrDefault(x => x.LevelName == segmentObject.LevelName)?.SelectedLevel;
                        
                        // Groups the user left at the -1 placeholder are skipped silently. The
                        // pipe stays null, no sub-transaction starts and nothing is logged.
                        if (mapping.SelectedPipeType.Id > 0 && mapping.SelectedSystemType.Id > 0)
                        {
                            sub1.Start();
                            // The pipe runs straight from the first to the last point;
                            // intermediate points are ignored. Points are converted from
                            // millimetres, and the level is the one the user mapped the segment's
                            // IFC level to, else the active view's level, or the document's first
                            // level when the view has none.
                            pipe = Pipe.Create(doc, new ElementId(mapping.SelectedSystemType.Id),
                                new ElementId(mapping.SelectedPipeType.Id),
                                level != null ? new ElementId(level.Id) : doc.ActiveView.GenLevel?.Id ?? new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElementId(),
                                RmeUtils.ConvertMM3DPointToXYZ(segmentObject.Points.First()),
                                RmeUtils.ConvertMM3DPointToXYZ(segmentObject.Points.Last()));
                            sub1.Commit();
                        }
                    }
                    // The diameter is set in a second sub-transaction, only for a pipe that was
                    // actually created. A NominalDiameter of 0 keeps whatever size the pipe got on
                    // creation. Otherwise the value is written as a display string in millimetres,
                    // for example 50 becomes "50 mm".
                    using (var sub2 = new SubTransaction(doc))
                    {
                        if (pipe != null)
                        {
                            sub2.Start();
                            if (segmentObject.NominalDiameter != 0)
                            {
                                pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).SetValueString(
                                    $"{segmentObject.NominalDiameter} mm");
                            }
                            sub2.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    logService.Log($"Pipe could not be created by IFC Importer. Reason: {ex.Message}", Serilog.Events.LogEventLevel.Error);
                }
            }
            // The count is the number of segments read, including ones skipped for unmapped types
            // or failed with an exception, not the number of pipes created.
            logService.Log($"{flowSegmentObjects.Count} pipes has been imported by IFC Importer", Serilog.Events.LogEventLevel.Information);
            trans.Commit();
        }

        /// <summary>
        /// Builds the mapping view model with one row per distinct grouping key, both types preset
        /// to the -1 placeholder, and one row per IFC level. It then lists every piping system
        /// type, pipe type and level in the document as choices. Element ids are stored as
        /// IntegerValue and turned back into ElementId in ImportIfcPipes. The edited view model is
        /// returned only when the dialog closes with true; otherwise the result is null.
        /// </summary>
        private static TypeSelectorViewModel SetRevitSettings(Document doc, List<FlowSegmentObject> segmentObjects, List<LevelObject> levelObjects)
        {
            var typeSelectorViewModel = new TypeSelectorViewModel();

            foreach (var grouping in segmentObjects.GroupBy(x => x.GetGroupingKey()))
            {
                typeSelectorViewModel.GroupingMapping.Add(
                    new IfcPipeToRevit
                    {
                        GroupName = grouping.Key,
                        SelectedPipeType = new SelectorObject
                        {
                            Id = -1,
                            Name = ""
                        },
                        SelectedSystemType = new SelectorObject
                        {
                            Id = -1,
                            Name = ""
                        }
                    }
                );
            }

            foreach (var levelObject in levelObjects)
            {
                typeSelectorViewModel.LevelMapping.Add(
                    new IfcLevelToRevit
                    {
                        LevelName = levelObject.Name
                    }
                );
            }

            foreach (var item in new FilteredElementCollector(doc).OfClass(typeof(PipingSystemType)).ToElements())
            {
                typeSelectorViewModel.SystemTypes.Add(new SelectorObject {Id = item.Id.IntegerValue, Name = item.Name});
            }
            foreach (var item in new FilteredElementCollector(doc).OfClass(typeof(PipeType)).ToElements())
            {
                typeSelectorViewModel.PipeTypes.Add(new SelectorObject { Id = item.Id.IntegerValue, Name = item.Name });
            }
            foreach (var item in new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements())
            {
                typeSelectorViewModel.Levels.Add(new SelectorObject { Id = item.Id.IntegerValue, Name = item.Name });
            }

            var typeSelector = new TypeSelector(typeSelectorViewModel);

            var dialog = new Window()
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Content = typeSelector
            };

            var dialogResult = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so both null and false count as cancelled.
            return dialogResult != null && dialogResult.Value ? typeSelector.SelectorViewModel : null;
        }

        /// <summary>
        /// Shows the IFC settings dialog at a fixed 350 by 300 size. Its view model is returned
        /// only when the dialog closes with true, and null otherwise.
        /// </summary>
        internal static IfcSelectorViewModel SetIfcSettings(Document doc)
        {
            var ifcSelectorViewModel = new IfcSelectorViewModel();
            var ifcSelector = new IfcSelector(ifcSelectorViewModel);
            var dialog = new Window()
            {
                Width = 350, 
                Height = 300, 
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Content = ifcSelector
            };

            var dialogResult = dialog.ShowDialog();

            return dialogResult != null && dialogResult.Value ? ifcSelector.SelectorViewModel : null;
        }
    }
}
