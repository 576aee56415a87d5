/*
 * Keeps a list of prefabrication jobs for each open Revit project and swaps it in and out of the
 * shared PrefabricationJobs.Instance.PrefabJobs collection. GetPrefabJobsForCurrentProject fills
 * that collection for a document, either by adding a new held entry or by merging the held jobs
 * with those read from the document. SavePreviousPrefabJobs writes the shared collection back into
 * the entry of the document being left, and ReleasePrefabJobsFromClosingDoc drops an entry. Each
 * of these three methods catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Utils;
using Belmevex.Suite.RVT.Utils;

namespace Belmevex.Suite.RVT.Modules.Prefab.DataHold
{
    /// <summary>
    /// One held entry per project; its title and path identify it, and PrefabJobs is the job list
    /// saved for it.
    /// </summary>
    public class PrefabJobHolderModel
    {
        public string ProjectTitle { get; set; }

        public string ProjectPath { get; set; }

        public List<PrefabJobModel> PrefabJobs { get; set; }
    }

    /// <summary>
    /// Static properties, so each value is a single instance shared across the whole process, not
    /// one per document.
    /// </summary>
    public class HangerConfigurationsHolder
    {
        public static PfvManager.ViewModel.FamiliesViewModel FamiliesHolder { get; set; }
        public static Prefab.UI.ViewModel.HangersFamilyConfigsVM HangersFamilyConfigs { get; set; }
        public static Prefab.UI.ViewModel.HangersFamilyConfigNames HangersFamilyConfigNames { get; set; }
    }


    public static class DataHolder
    {
        /// <summary>
        /// Null until GetPrefabJobsForCurrentProject first runs, which is why the other two methods
        /// check for null first.
        /// </summary>
        public static ObservableCollection<PrefabJobHolderModel> ProjectsPrefabJobCollection { get; set; }

        public static void GetPrefabJobsForCurrentProject(Document doc)
        {
            try
            {
                if (ProjectsPrefabJobCollection == null)
                    ProjectsPrefabJobCollection = new ObservableCollection<PrefabJobHolderModel>();

                // Cleared first, so if the method returns early or throws, the shared collection
                // stays empty and does not show the previous document's jobs.
                PrefabricationJobs.Instance.PrefabJobs = new ObservableCollection<PrefabJobModel>();

                var prefabJobsFromDoc = Utils.Utils.GetPrefabJobsFromElements(doc);

                // A project counts as new only when neither its title nor its non-empty path is
                // already held.
                if (!ProjectsPrefabJobCollection.Any(p => p.ProjectTitle == doc.Title) &&
                    (string.IsNullOrEmpty(doc.PathName) || !ProjectsPrefabJobCollection.Any(p => p.ProjectPath == doc.PathName)))
                {
                    // The held entry gets its own list copy, so later additions to the shared
                    // collection do not reach it until SavePreviousPrefabJobs copies them back.
                    ProjectsPrefabJobCollection.Add(new PrefabJobHolderModel()
                    {
                        ProjectTitle = doc.Title,
                        ProjectPath = doc.PathName,
                        PrefabJobs = prefabJobsFromDoc.ToList()
                    });
                    PrefabricationJobs.Instance.PrefabJobs = prefabJobsFromDoc;
                }
                else
                {
                    // The lookup is by title only, so a project recognised only by its path
                    // reaches the return below and leaves the shared collection empty.
                    var prefabJobsListFromHolder = ProjectsPrefabJobCollection.FirstOrDefault(x => x.ProjectTitle == doc.Title)?.PrefabJobs;
                    if (prefabJobsListFromHolder == null)
                    {
                        return;
                    }

                    List<PrefabJobModel> jobsToAdd = new List<PrefabJobModel>();

                    foreach (var prefabJob in prefabJobsFromDoc)
                    {
                        // Jobs are matched by PrefabJobName: with held A and B and document B and
                        // C, only C is queued, and the shared collection ends as A, B, C.
                        if (!prefabJobsListFromHolder.Any(a => a.PrefabJobName == prefabJob.PrefabJobName))
                        {
                            jobsToAdd.Add(prefabJob);
                        }
                    }

                    foreach (var job in prefabJobsListFromHolder)
                    {
                        PrefabricationJobs.Instance.PrefabJobs.Add(job);
                    }

                    // When nothing is new the collection object is kept; otherwise the property is
                    // reassigned to the Convert result of the concatenated list.
                    PrefabricationJobs.Instance.PrefabJobs = jobsToAdd.Count > 0 ? (PrefabricationJobs.Instance.PrefabJobs.Concat(jobsToAdd)).ToList().Convert() : PrefabricationJobs.Instance.PrefabJobs;
                }
            }
            catch (Exception)
            {
                // Any exception ends the method here, and only this fixed message is logged, not
                // the exception details.
                ModuleManager.LogService.Log("Issue occured in the HoldPrefabJobsForProject method.",
                    Serilog.Events.LogEventLevel.Error);
            }
        }

        /// <summary>
        /// currentDoc and currentDocTitle describe the document being left and are compared with
        /// doc, the one becoming active; the shared collection is snapshotted with ToList into the
        /// held entry.
        /// </summary>
        public static void SavePreviousPrefabJobs(String currentDoc, string currentDocTitle, Document doc)
        {
            try
            {
                // Runs only when path or title differs from the new document and the holder
                // exists.
                if ((currentDoc != doc.PathName || currentDocTitle != doc.Title) && ProjectsPrefabJobCollection != null)
                {
                    if (ProjectsPrefabJobCollection.Any(x => x.ProjectTitle == currentDocTitle))
                    {
                        // The check above matches by title but this lookup matches by path and
                        // title; if no entry has both, the null result throws and only the log
                        // line is written.
                        ProjectsPrefabJobCollection.FirstOrDefault(x => x.ProjectPath == currentDoc && x.ProjectTitle == currentDocTitle).PrefabJobs =
                            PrefabricationJobs.Instance.PrefabJobs.ToList();
                    }
                }
            }
            catch (Exception)
            {
                ModuleManager.LogService.Log("Issue occured in the SavePreviousPrefabJobs method.",
                    Serilog.Events.LogEventLevel.Error);
            }
        }

        /// <summary>
        /// Drops the held jobs of a closing document, matched by path and title.
        /// </summary>
        internal static void ReleasePrefabJobsFromClosingDoc(Document document)
        {
            try
            {
                if (ProjectsPrefabJobCollection != null)
                {
                    // Only the first entry matching both path and title is removed; nothing
                    // happens when the holder is null or no entry matches.
                    if (ProjectsPrefabJobCollection.Any(x => x.ProjectPath == document.PathName && x.ProjectTitle == document.Title))
                    {
                        ProjectsPrefabJobCollection.Remove(
                            ProjectsPrefabJobCollection.FirstOrDefault(x => x.ProjectPath == document.PathName && x.ProjectTitle == document.Title));
                    }
                }
            }
            catch (Exception)
            {
                ModuleManager.LogService.Log(
                    $"Issue occured in the ReleasePrefabJobsFromClosingDoc method.",
                    Serilog.Events.LogEventLevel.Error);
            }
        }
    }
}
