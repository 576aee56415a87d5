/*
 * Writes position numbers to pipes, either the current selection or every pipe of the document,
 * ordered by element id and grouped by level id. Within each level, a counter starts at 1, and
 * each number joins the level prefix and the number pattern. With PipeRun set, the pipe's
 * connected run within that level gets the same number and is not numbered again. Values go to the
 * own parameter or to Mark, all in one transaction.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Belmevex.Tracker;
using Serilog.Events;

namespace JalriTix.Cad.Rme.MEP.PositionNumbering
{
    /// <summary>
    /// Numbers the pipes (the selected ones, or all of the document) level by level, with the settings of
    /// SettingsPipeNumbering.
    /// </summary>
    public class PosNrCmdHandler
    {
        public Result PositionNumbering(ExternalCommandData cmd, UIApplication uiapp, UIDocument uidoc, Document doc, ILogManager log)
        {
            SettingsPipeNumbering settings = SettingsPipeNumbering.Instance;
            ICollection<ElementId> selected = uidoc.Selection.GetElementIds();
            // Non-pipe elements in the selection are dropped; sorting by id keeps the order
            // repeatable between runs.
            List<Pipe> pipes = (selected.Count > 0
                ? selected.Select(id => doc.GetElement(id)).OfType<Pipe>()
                : new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>())
                .OrderBy(p => p.Id.IntegerValue).ToList();
            // With nothing to number, the command ends as Cancelled and no transaction is started.
            if (pipes.Count == 0)
            {
                return Result.Cancelled;
            }

            using (Transaction t = new Transaction(doc, "Position numbering"))
            {
                t.Start();
                // Levels are taken in order of their id, not their elevation; pipes with an
                // invalid level id form one group with an empty level name.
                foreach (var level in pipes.GroupBy(p => p.LevelId.IntegerValue).OrderBy(g => g.Key))
                {
                    string levelName = (doc.GetElement(new ElementId(level.Key)) as Level)?.Name ?? "";
                    // LevelPrefix is a format string with the level name as {0}; for example,
                    // "{0}-" on level "L1" gives "L1-".
                    string prefix = string.IsNullOrEmpty(settings.LevelPrefix) ? "" : string.Format(settings.LevelPrefix, levelName);
                    HashSet<ElementId> done = new HashSet<ElementId>();
                    int number = 0;
                    foreach (Pipe pipe in level)
                    {
                        // A pipe already numbered as part of an earlier run in this level is
                        // skipped and takes no number.
                        if (done.Contains(pipe.Id))
                        {
                            continue;
                        }
                        number++;
                        string posNr = prefix + Format(settings.PrefixPattern, number);
                        IEnumerable<Pipe> run = settings.PipeRun ? GetRun(pipe).Where(level.Contains) : new[] { pipe };
                        foreach (Pipe p in run)
                        {
                            done.Add(p.Id);
                            // The own parameter is used only when Ischecked is set and a name is
                            // given; otherwise the built-in Mark is used.
                            Parameter para = settings.Ischecked && !string.IsNullOrEmpty(settings.OwnParameter)
                                ? p.LookupParameter(settings.OwnParameter)
                                : p.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                            // The number is still consumed when it cannot be written.
                            if (para == null || para.IsReadOnly)
                            {
                                log.Log("Position number not written to pipe " + p.Id.IntegerValue, LogEventLevel.Warning);
                                continue;
                            }
                            para.Set(posNr);
                        }
                    }
                }
                t.Commit();
            }
            return Result.Succeeded;
        }

        private static string Format(string pattern, int number)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }
            // For example, "P-{0:000}" with 7 gives "P-007", "P-" gives "P-7", and an empty
            // pattern gives "7".
            return pattern.Contains("{0") ? string.Format(CultureInfo.InvariantCulture, pattern, number) : pattern + number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The pipes connected to the pipe directly or through fittings.
        /// </summary>
        private static List<Pipe> GetRun(Pipe start)
        {
            List<Pipe> run = new List<Pipe>();
            HashSet<ElementId> seen = new HashSet<ElementId> { start.Id };
            // Walks the network depth first through connectors; fittings are followed, but only
            // pipes are collected.
            Stack<Element> todo = new Stack<Element>();
            todo.Push(start);
            while (todo.Count > 0)
            {
                Element e = todo.Pop();
                if (e is Pipe p)
                {
                    run.Add(p);
                }
                ConnectorManager cm = e is MEPCurve c ? c.ConnectorManager : (e as FamilyInstance)?.MEPModel?.ConnectorManager;
                if (cm == null)
                {
                    continue;
                }
                foreach (Connector con in cm.Connectors)
                {
                    foreach (Connector other in con.AllRefs)
                    {
                        // seen.Add is false for owners already visited, so loops in the network
                        // end and each element is pushed at most once.
                        if ((other.Owner is Pipe || other.Owner is FamilyInstance) && seen.Add(other.Owner.Id))
                        {
                            todo.Push(other.Owner);
                        }
                    }
                }
            }
            return run;
        }
    }
}
