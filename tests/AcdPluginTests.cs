/*
 * Tests the AutoCAD MEP plug-in end to end: start-up against a licence service that refuses, the
 * ribbon it builds, the CAFM, property-exchange and privaRo commands run in-process on drawings
 * built by AcaTests and AmeTests, and the plug-in loaded by a separate host program. The commands
 * read their prompts from doc.Editor.Input, so each test queues its answers beforehand, in the
 * order the commands ask for them. Files go to temp paths with a fresh GUID in their name and are
 * deleted once the assertions have passed. The LicenseServer collection keeps these tests from
 * running in parallel with the others in that collection.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using Belmevex.Suite.ACD;
using Belmevex.Suite.ACD.Services;
using Belmevex.Suite.ACD.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using LicenseManagement.ApiClient;
using Ninject;
using Xunit;
using CafmCommands = Belmevex.Suite.ACD.Modules.CAFMTools.Commands;
using PrivaRoCommands = Belmevex.Suite.ACD.Modules.privaRo.Commands;

namespace Belmevex.Suite.Tests
{
    /// <summary>The AutoCAD MEP plug-in (Belmevex.Suite.ACD): start-up and shut-down, and its commands on stand-in drawings.</summary>
    [Collection("LicenseServer")]
    public class AcdPluginTests
    {
        /// <summary>
        /// The GUID comes before the name, so the name acts as a suffix such as ".csv", and
        /// separate runs do not share a file.
        /// </summary>
        static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);

        /// <summary>A space 101 (5 x 4 m) and a sensor block with an attribute inside it.</summary>
        static (Autodesk.AutoCAD.ApplicationServices.Document doc, ObjectId space, ObjectId sensor) CafmDrawing()
        {
            // Both ids start as Null and are set inside the callback, which runs while NewDrawing
            // builds the drawing.
            ObjectId space = ObjectId.Null, sensor = ObjectId.Null;
            var doc = AcaTests.NewDrawing((db, tr, ms) =>
            {
                space = AcaTests.AddSpace(db, ms, "101", 0, 5, 4).ObjectId;
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // The block is placed at (1, 1, 0), inside the 5 x 4 space, so the room lookup can
                // find space 101 for it.
                var block = new BlockReference(new Point3d(1, 1, 0), bt.Add(new BlockTableRecord { Name = "Sensor" }));
                sensor = ms.AppendEntity(block);
                // The attribute value holds a comma, which the CSV export has to quote.
                block.AttributeCollection.AppendAttribute(new AttributeReference { Tag = "TYPE", TextString = "CO2, wall" });
            });
            return (doc, space, sensor);
        }

        [Fact]
        public void StartUpBuildsTheRibbonAfterTheRefusedLicenceFetchAndShutDownCloses()
        {
            // Pending collects what the plug-in sends to this document's command line, and it is
            // read back after a ribbon button runs.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add(null);
            var licences = IoC.Kernel.Get<ILicenseManager>(LicenseManager.LICENSE_SERVICE_BINDING_NAME);

            // Wait blocks until the asynchronous start-up, including its licence fetch, has
            // finished.
            new StartupTask().Execute().Wait();

            // The refused fetch neither switches to offline mode nor yields a licence, yet
            // start-up still goes on to build the ribbon.
            Assert.False(licences.IsOffline());
            Assert.Empty(licences.GetLicenseInfo());
            var tab = ComponentManager.Ribbon.Tabs.Single(t => t.Title == "Belmevex Suite");
            Assert.Equal(new[] { "Property Exchange", "AME privaRo", "CAFM Tools", "AME Utils", "Help" }, tab.Panels.Select(p => p.Source.Title));
            // Item counts per panel, in the order of the titles above; the AME Utils panel is
            // built empty.
            Assert.Equal(new[] { 1, 4, 4, 0, 1 }, tab.Panels.Select(p => p.Source.Items.Count));
            var help = (RibbonSplitButton)tab.Panels[4].Source.Items.Single();
            Assert.Equal(new[] { "EULA", "Release notes", "Update" }, help.Items.Select(i => i.Text));
            var button = (RibbonButton)tab.Panels[0].Source.Items[0];
            button.CommandHandler.Execute(button);
            // The first Property Exchange button queues its command name with a leading underscore
            // and a closing newline.
            Assert.Equal("_BelmevexSuitePropertyExchangeExcelImport\n", doc.Pending.Dequeue());

            new AddinInterface().Terminate();
        }

        [Fact]
        public void CafmCommandsWriteAreasRelationsTheBlockCsvAndOpenTheSettings()
        {
            var (doc, space, sensor) = CafmDrawing();
            string csv = Temp(".csv");
            // The five answers are consumed in order by the three commands below: an "N" reply,
            // the space and sensor handles, an empty answer, then the CSV path.
            foreach (var answer in new[] { "N", space.Handle.ToString(), sensor.Handle.ToString(), "", csv })
                doc.Editor.Input.Enqueue(answer);
            var commands = new CafmCommands();

            commands.FMUpdateSpaceAreas();
            commands.FindRoomRelationsForBlocks();
            commands.MyFMBlockExport();
            // Dismissing runs the editor command, closes each form it opens and returns the config
            // file name of each form.
            var shown = AcaTests.Dismissing(commands.ConfigurationEditor, f => ((JalriTix.ConfigManager.Editor.ConfigEditor)f).ConfigFilename);

            var spaceObj = (DBObject)space.GetObject(OpenMode.ForRead);
            // A space of 5 x 4 m gives an area of 20, which is written as text to
            // Reinigungsflaeche in the BeltalioCAFM set.
            Assert.Equal("20", AcaTests.Value(spaceObj, "BeltalioCAFM", "Reinigungsflaeche"));
            Assert.Equal("Raum 101", AcaTests.Value((DBObject)sensor.GetObject(OpenMode.ForRead), "DeviceToRoom", "Spacename"));
            // The header comes from the block's attribute tag, and the value with a comma is
            // quoted.
            Assert.Equal(new[] { "Handle,Block,TYPE", sensor.Handle + ",Sensor,\"CO2, wall\"" }, File.ReadAllLines(csv));
            Assert.EndsWith("JalriTix.Cad.Aca.dll.config", shown.Single());
            File.Delete(csv);
        }

        [Fact]
        public void ExcelImportWritesTheSheetsValuesByHandle()
        {
            var (doc, space, _) = CafmDrawing();
            string xlsx = Temp(".xlsx");
            using (var book = SpreadsheetDocument.Create(xlsx, SpreadsheetDocumentType.Workbook))
            {
                var workbook = book.AddWorkbookPart();
                var sheet = workbook.AddNewPart<WorksheetPart>();
                // Each header cell names its property as set:property, and row 2 finds the space
                // by its handle; C2 is a numeric cell with no data type, so the import must read
                // numbers as well as inline strings.
                var data = new SheetData(
                    new Row(Text("A1", "Handle"), Text("B1", "BeltalioCAFM:RaumNummer"), Text("C1", "BeltalioCAFM:Geschoss")),
                    new Row(Text("A2", space.Handle.ToString()), Text("B2", "R-1"), new Cell { CellReference = "C2", CellValue = new CellValue("3") }));
                sheet.Worksheet = new Worksheet(data);
                workbook.Workbook = new Workbook(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Rooms" }));
            }
            // The only answer needed is the workbook path.
            doc.Editor.Input.Enqueue(xlsx);

            new Belmevex.Suite.ACD.Modules.PropertyExchange.Commands().PropertyExchangeExcelImpCmd();

            var spaceObj = (DBObject)space.GetObject(OpenMode.ForRead);
            Assert.Equal("R-1", AcaTests.Value(spaceObj, "BeltalioCAFM", "RaumNummer"));
            // The numeric cell reaches the property set as the text "3".
            Assert.Equal("3", AcaTests.Value(spaceObj, "BeltalioCAFM", "Geschoss"));
            File.Delete(xlsx);
        }

        /// <summary>
        /// Inline strings keep their text in the cell itself, so the workbook needs no
        /// shared-string part.
        /// </summary>
        static Cell Text(string reference, string text) => new Cell { CellReference = reference, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text)) };

        [Fact]
        public void PrivaRoCommandsExportAddTheSetAndStartTheMapper()
        {
            File.WriteAllText(Path.Combine(AmeTests.Folder, "UserMapping.txt"), "");
            var (doc, duct, _) = AmeTests.Drawing();
            var commands = new PrivaRoCommands();
            // The handle is queued once for each of the two export commands.
            doc.Editor.Input.Enqueue(duct.Handle.ToString());
            doc.Editor.Input.Enqueue(duct.Handle.ToString());
            // Neither export may show a form.
            Assert.Empty(AcaTests.Dismissing(() => { commands.ExportKlimaxDataSelectionIMPCmd(); commands.ExportKlimaxDataSelectionXMLCmd(); }));
            Assert.Single(File.ReadAllLines(Path.Combine(AmeTests.Folder, "Export.imp")));
            Assert.Contains("Kanal rechteckig", File.ReadAllText(Path.Combine(AmeTests.Folder, "Export.xml")));

            var (bare, a, b) = AmeTests.Drawing(definition: false);
            AmeTests.Shipped("privaRo_PSet.dwg");
            // Both handles go in one answer; the check that follows is that b got exactly one
            // property set.
            bare.Editor.Input.Enqueue(a.Handle + " " + b.Handle);
            commands.AddPropertySetCmd();
            Assert.Single(PropertyDataServices.GetPropertySets(b));

            var (third, _, _) = AmeTests.Drawing(definition: false);
            var definition = new Belmevex.Suite.ACD.UI.privaRo.Settings.Settings().WriteBelmevexPropertiesToPsetsAndReturnID();
            // The returned id must be the privaRo definition in the database of the third drawing,
            // the one made last.
            Assert.Equal(new DictionaryPropertySetDefinitions(third.Database).GetAt("privaRo"), definition);
            var mapperExe = "JalriTix.Cad.privaRo.Mapper.exe";
            var plugin = typeof(AddinInterface).Assembly;
            // The mapper is copied from the assembly's code base folder to the folder it was
            // loaded from, which differ when the assembly is shadow-copied, so a copy sits next to
            // the loaded plug-in.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(plugin.CodeBase).LocalPath), mapperExe), Path.Combine(Path.GetDirectoryName(plugin.Location), mapperExe), true);
            using (var mapper = new Belmevex.Suite.ACD.UI.privaRo.Mapper.Mapper().BelmevexToPsetMapper())
            {
                Assert.Equal(("WW", mapperExe), (mapper.StartInfo.Arguments, Path.GetFileName(mapper.StartInfo.FileName)));
                // A mapper that is still running is killed, so it does not outlive the test.
                if (!mapper.HasExited) mapper.Kill();
            }
            foreach (var name in new[] { "UserMapping.txt", "Export.imp", "Export.xml" })
                File.Delete(Path.Combine(AmeTests.Folder, name));
        }

        [Fact]
        public void HostLoadsThePluginGoesOnAfterTheFailedIdleCheckAndRunsACommand()
        {
            var (doc, _, sensor) = CafmDrawing();
            string file = Temp(".dwg"), csv = Temp(".csv"), bin = AppDomain.CurrentDomain.BaseDirectory;
            doc.Database.SaveAs(file, DwgVersion.Current);
            // Runs the host on the plug-in and the saved drawing, with the CSV path given as the
            // answer to the export prompt and the temp folder as working directory.
            var (output, exitCode) = HostProgram.Run("AcadHost.exe", $"\"{Path.Combine(bin, "Belmevex.Suite.ACD.dll")}\" --open \"{file}\" --input \"{csv}\" BelmevexSuiteCAFMBlockExtract", Path.GetDirectoryName(file));
            // The host's output is the failure message, so a nonzero exit code shows its log.
            Assert.True(exitCode == 0, output);
            Assert.Contains("Initializing Belmevex Suite for AutoCAD MEP", output);
            // The idle handler fails on a missing file, and the host still finishes with exit code
            // 0.
            Assert.Contains("Idle handler failed: System.IO.FileNotFoundException", output);
            // Index 0 is the header, so index 1 is the sensor's row.
            Assert.Equal(sensor.Handle + ",Sensor,\"CO2, wall\"", File.ReadAllLines(csv)[1]);
            File.Delete(file);
            File.Delete(csv);
        }
    }
}
