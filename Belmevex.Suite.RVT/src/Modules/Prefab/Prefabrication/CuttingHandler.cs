/*
 * Turns the selected pipes into rods for a cutting job and proposes one default stock item per rod
 * group. The user edits the stock in a window, the cutter runs, and the cut plan is written to
 * Excel in a chosen folder. The job and the cutter come from the IoC container, and the job object
 * carries rods, stock items and the resulting slugs from step to step. Cancelling either the stock
 * window or the folder dialog ends the method without writing a file.
 */
using belmevex.Cutter.Model.ChartGeneration.Excel;
using Belmevex.Suite.RVT.Services;
using System.Collections.Generic;
using System.Linq;
using belmevex.Cutter.Model;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using Autodesk.Revit.UI;
using belmevex.Cutter.UI;
using belmevex.Cutter.Lib;
using System.Windows.Forms;
using belmevex.Cutter.Model.Support;
using JalriTix.Excel.OpenXML.Helper;
using JalriTix.Excel.OpenXML;
using System.Windows;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using Belmevex.Suite.RVT.Utils;

namespace Belmevex.Suite.RVT.Modules.Prefab.Prefabrication
{
    public class CuttingHandler
    {
        public static void cuttingMethod(ExternalCommandData cmdData, IList<Element> pipes)
        {
            // Rods and stock items are appended to whatever this container-supplied job instance
            // already holds.
            var job = IoC.Get<IJob>();
            var rods = new List<Rod>();
            foreach (var element in pipes.ToList())
            {
                // Elements that are not pipes are skipped, as are pipes for which PipeToComponent
                // returns null.
                if (element is Pipe)
                {
                    var comp = PrefabricationHandler.PipeToComponent(cmdData.Application.ActiveUIDocument.Document,element);
                    if(comp != null)
                    {
                        // Both prefab lengths are cast to float for the Rod fields.
                        var rod = new Rod
                        {
                            RevitId = comp.RevitId,
                            Comment = comp.Comment,
                            Material = comp.Material,
                            Typ = comp.Typ,
                            NominalDiameter = comp.NominalDiameter,
                            PrefabLength = (float)comp.PrefabLength,
                            PositionNumber = comp.PositionNumber,
                            System = comp.System,
                            PrefabLengthCalculated=(float)comp.PrefabLengthCalculated,
                            PrefabJob=comp.PrefabJob
                        };
                        rods.Add(rod);
                    }
                }
            }
            job.Rods.AddRange(rods);
            AddingSocklength(job);
            var window = new MainWindow(job.StockItems);
            // Only a true result goes on to cutting; false or null returns without processing the
            // job.
            if (window.ShowDialog() == true)
            {
                // The stock list edited in the window replaces the job's list before ProcessJob,
                // so the cutter works on the user's stock.
                job.StockItems = window.StockItems;
                // The cutter gets the container kernel as well as the job; its results are read
                // back from job.Slugs.
                IoC.Get<ICutter>().ProcessJob(job,IoC.Kernel);
                var slugs = job.Slugs;
                var primarySlugs = new List<Slug>();
                foreach (ISlug slug in slugs)
                {
                    // Each slug is cast to the concrete Slug to reach Cuts; slugs with no cuts are
                    // left out of the export.
                    var dslug = (Slug)slug;
                    if (dslug.Cuts.Count != 0)
                    {
                        primarySlugs.Add(dslug);
                    }
                }
                // Slugs are grouped by their key before being handed to the Excel writer in the
                // folder chosen next.
                var groupedSlugs = primarySlugs.GroupBy(g => g.GetGroupKey());
                var folderDialog = new FolderBrowserDialog
                {
                    Description = "Please select the path to save your file",
                    ShowNewFolderButton = true
                };

                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    string path = folderDialog.SelectedPath;
                    var generate = new SlugGeneratorTwo(path);
                    generate.CreateExcelFile(groupedSlugs);
                    System.Windows.MessageBox.Show($"The cutter job has been processed and saved in\n {path}");
                }
            }
        }

        private static void AddingSocklength(IJob job)
        {
            // One stock item is built per rod group key. For example, rods with keys A, A, B give
            // two stock items, each taken from the first rod of its group, which always exists
            // because GroupBy yields no empty groups.
            var groups = job.Rods.GroupBy(r => r.GetGroupKey());
            foreach (var rr in groups)
            {
                var rods = rr.FirstOrDefault();
                job.StockItems.Add(new StockItem
                {
                    NominalDiameter = rods.NominalDiameter,
                    Material = rods.Material,
                    Typ = rods.Typ,
                    System = rods.System,
                    Stockware = true,
                    StockLength = 6000,
                    Cutloss = 3,
                    Rest = "0,0,0,0,0",
                    PrefabJob=rods.PrefabJob
                });
            }
        }
    }
}
