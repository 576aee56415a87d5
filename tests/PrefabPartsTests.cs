/*
 * Runs the prefabrication pieces end to end. A Ninject kernel wires the cutter, which fills a
 * job's slugs from stock and leaves unfit rods aside, and the plan is written to an .xlsx and read
 * back with OpenXml. An IFC file in the Data folder is read for flow segments and storeys. Version
 * comparison is also checked.
 */
using System;
using System.IO;
using System.Linq;
using belmevex.Cutter.Lib;
using belmevex.Cutter.Model;
using belmevex.Cutter.Model.ChartGeneration.Excel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using JalriTix.Cad.IFC;
using JalriTix.Web.Fetcher;
using Ninject;
using Xbim.Ifc;
using Xunit;

namespace Belmevex.Suite.Tests
{
    public class PrefabPartsTests
    {
        [Fact]
        public void CutterCutsRodsFromStockAndWritesThePlan()
        {
            // the bindings of the Revit add-in's PluginModule
            var kernel = new StandardKernel();
            kernel.Bind<ISlug>().To<Slug>();
            kernel.Bind<IJob>().To<Job>();
            kernel.Bind<ICutter>().To<Cutter>();
            var job = kernel.Get<IJob>();
            // Every rod shares type "P" and material "Steel"; its position number is "P" followed
            // by its length.
            Rod Rod(int dn, float length) => new Rod { NominalDiameter = dn, Typ = "P", Material = "Steel", PrefabLengthCalculated = length, PositionNumber = "P" + length };
            job.Rods.AddRange(new[] { Rod(50, 2500), Rod(50, 900), Rod(50, 7000), Rod(50, 4000), Rod(80, 100) });
            job.StockItems.Add(new StockItem { NominalDiameter = 50, Typ = "P", Material = "Steel", StockLength = 6000, Cutloss = 3, Rest = "1000,0" });

            kernel.Get<ICutter>().ProcessJob(job, kernel);

            // longest first: 4000 and 2500 each open a stock length, 900 goes into the 1000 rest piece
            Assert.Equal(new[] { "P7000", "P100" }, job.RodsNotProcessed.Select(r => r.PositionNumber));
            Assert.Equal(new[] { "1000:P900", "6000:P4000", "6000:P2500" }, job.Slugs.Select(s => s.Length + ":" + string.Join(" ", s.Cuts.Keys.Select(r => r.PositionNumber))));
            // The rest piece keeps 1000 − 900 − 3 (the cut loss) = 97.
            Assert.Equal(97, job.Slugs[0].FreeLength);

            string dir = Path.Combine(Path.GetTempPath(), "cutter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Slugs are grouped by their group key before the workbook is written.
            new SlugGeneratorTwo(dir).CreateExcelFile(job.Slugs.Cast<Slug>().GroupBy(s => s.GetGroupKey()));
            using (var document = SpreadsheetDocument.Open(Directory.GetFiles(dir, "*.xlsx").Single(), false))
            {
                var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>()
                    .Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.InlineString?.InnerText ?? c.CellValue?.Text))).ToList();
                Assert.Equal(4, rows.Count);
                // The remaining length is 6000 − 4000 − 3 = 1997.
                Assert.Equal("DN 50 _ P _ Steel|2|6000|P4000|||4000|1997", rows[2]);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void IfcFlowSegmentsAndStoreysAreRead()
        {
            using (var model = IfcStore.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pipes.ifc")))
            {
                // The nominal diameter is read from property "Nennweite" of set "Pset_Rohr".
                var segments = IfcMep.GetFlowSegments(model, "Pset_Rohr", "Nennweite");
                Assert.Equal(2, segments.Count);
                var pipe = segments[0];
                // placed on the upper storey (3 m), turned to run along X; the file is in metres
                Assert.Equal(new[] { "1000 2000 3500", "3500 2000 3500" }, pipe.Points.Select(p => $"{p.X:0} {p.Y:0} {p.Z:0}"));
                Assert.Equal(100, pipe.NominalDiameter, 6);
                Assert.Equal("Heizung Vorlauf | Stahl", pipe.GetGroupingKey());
                Assert.Equal("1. Obergeschoss", pipe.LevelName);
                var segment = segments[1];
                Assert.Equal(new[] { "5000 0 0" }, segment.Points.Select(p => $"{p.X:0} {p.Y:0} {p.Z:0}"));
                // The second segment lacks that property and a material, so it gets 0 and null.
                Assert.Equal(0, segment.NominalDiameter);
                Assert.Null(segment.Material);
                Assert.Equal(new[] { "Erdgeschoß", "1. Obergeschoss" }, IfcMep.GetLevels(model).Select(l => l.Name));
            }
        }

        [Theory]
        [InlineData("1.2.4", false)]
        [InlineData("1.2.3", true)]
        [InlineData("1.2.2.9", true)]
        public void VersionCheckComparesReleasedWithInstalled(string released, bool upToDate)
        {
            Assert.Equal(upToDate, VersionFetcher.IsUpToDate(new VersionModel { CurrentVersion = released }, "1.2.3.0"));
        }
    }
}
