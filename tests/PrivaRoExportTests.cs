/*
 * Tests the privaRo export of MEP members. Members are built as handle, part and field pairs, then
 * sorted and numbered. Each is mapped through the user table and then the built-in table in a
 * given unit and language, and written as IMP rows and an XML project that the import reads back.
 * Unmapped members go to the log dialog. The files live in the privaRo folder beside JalriTix.dll,
 * and Dispose removes them after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;
using JalriTix.Cad.privaRo.Mapper;
using JalriTix.LogManager;
using JalriTix.Mathematics.Units;
using Xunit;

namespace Belmevex.Suite.Tests
{
    /// <summary>
    /// JalriTix.dll.config names the user table and the export files in privaRo/ beside
    /// JalriTix.dll; each test removes what it wrote there.
    /// </summary>
    public class PrivaRoExportTests : IDisposable
    {
        /// <summary>
        /// CodeBase is a URI, so it is turned into a local path before the folder is taken from it.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExportManager).Assembly.CodeBase).LocalPath), "privaRo");
        private static readonly string UserTable = Path.Combine(Folder, "UserMapping.txt");

        /// <summary>
        /// xUnit calls Dispose after every test, so no test sees another's user table or export
        /// files.
        /// </summary>
        public void Dispose()
        {
            foreach (string name in new[] { "UserMapping.txt", "Export.imp", "Export.xml" })
                File.Delete(Path.Combine(Folder, name));
        }

        private static MEPMemberCollectionObject Member(string handle, string part, params object[] fields)
        {
            var member = new MEPMemberCollectionObject { Handle = handle, PartUniqueID = part, Combine = true };
            // Fields come as name and value pairs, so an odd count would index past the end of the
            // array.
            for (int i = 0; i < fields.Length; i += 2)
                member.AddMEPDataField(fields[i], fields[i + 1]);
            return member;
        }

        private static ExportManager Export(Unit unit, string language, params MEPMemberCollectionObject[] members)
        {
            var export = new ExportManager();
            export.MappingBuiltIn = new ManufacturerMappingManager(unit, MappingType.BuiltIn, null, language);
            export.MappingUser = new ManufacturerMappingManager(unit, MappingType.User, null, language);
            foreach (var member in members)
                export.MepMemberCollection.Add(member);
            // Sorting must come before numbering, because position numbers follow the sorted
            // order.
            export.MepMemberCollection.SortByPosition();
            export.MepMemberCollection.AddPositionNumber();
            return export;
        }

        private static string[] ImpRows()
        {
            return File.ReadAllLines(Path.Combine(Folder, "Export.imp"));
        }

        [Fact]
        public void MapperSavesAnEditTheManagerReadsBack()
        {
            File.WriteAllText(UserTable, "RME;;Flex Duct;;3000;FX;Flex duct;;D=Diameter\n");
            using (var dialog = new Mapper_DLG())
            {
                dialog.Show();
                var grid = (DataGridView)dialog.Controls.Find("dataGridViewMapping", true).Single();
                Assert.Equal("Flex Duct", grid.Rows[0].Cells["CadPart"].Value);
                // The cell is edited through its editing control and Save is clicked while the
                // edit is still open; the saved table must hold 3100.
                grid.CurrentCell = grid.Rows[0].Cells["PrivaRoID"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "3100";
                ((Button)dialog.Controls.Find("buttonSave", true).Single()).PerformClick();
            }

            // A new manager reads the table from disk, proving that the dialog's save reached the
            // file.
            var manager = new ManufacturerMappingManager(Unit.Millimeters, MappingType.User, null, "de_DE");
            Assert.Equal("3100", manager.FindMapping(Member("h1", "Flex Duct"), SourceManufacturerEnum.RME).PrivaRoID);
        }

        [Fact]
        public void ExportWritesImpRowsAndXmlPositionsThatTheImportReadsBack()
        {
            var round = new object[] { "Diameter", 200.0, "Int_Length", 1000.0, "Int_PositionNumber", "2", "cadFile", "C:\\Plant.rvt", "property", "Plant" };
            // h1 and h2 are identical with Combine set, so they become one row of quantity 2 under
            // handle h1. h3 has position number 1 and comes first.
            var export = Export(Unit.Millimeters, "de_DE",
                Member("h1", "Round Duct", round),
                Member("h2", "Round Duct", round),
                Member("h3", "Rectangular Duct", "Width", 400.0, "Height", 300.0, "Int_Length", 1500.0, "Int_PositionNumber", "1", "property", "Plant"));
            var log = new LogDLG();

            export.WriteExport(FileFormat.IMPXML, SourceManufacturerEnum.RME, ref log);

            Assert.False(log.HasLogEntries());
            Assert.Equal(new[] { "1;1000;1;KR;Kanal rechteckig;h3;A=400;B=300;L=1500", "2;2000;2;RR;Rundrohr;h1;D=200;L=1000" }, ImpRows());
            Project project = export.ReadImport(FileFormat.XML, ref log);
            Assert.Equal("Plant", project.name);
            // Positions[1] is the combined round duct, after the rectangular one.
            Position position = project.Positions[1];
            Assert.Equal(new object[] { "2000", "Rundrohr", 2, "h1", "C:\\Plant.rvt", "2" },
                new object[] { position.privaRoID, position.Name, position.QuantityField, position.CadId, position.CadFile, position.LVNrField });
            Assert.Equal(new[] { "D=200", "L=1000" }, position.Parameters.Select(p => p.Name + "=" + p.Value));
            // After the export, the position's newest history entry is CADexported.
            Assert.Equal("CADexported", position.GetLatestProductionHistory());
        }

        [Fact]
        public void UserRowsComeFirstRowsInTheLanguageBeatCommonOnesAndLengthsTurnToMillimetres()
        {
            File.WriteAllText(UserTable, "RME;;Round Duct;;2222;UR;User duct;;D=Diameter\n");
            var export = Export(Unit.Meters, "en_US",
                Member("h1", "Round Duct", "Diameter", 200.0),
                Member("h2", "Rectangular Duct", "Width", 400.0),
                Member("h3", null, "PartSizeName", "Rectangular Duct", "Width", 0.4.ToString(), "Height", 0.3.ToString(), "Length", 1.5.ToString()));
            var log = new LogDLG();

            export.WriteExport(FileFormat.IMP, SourceManufacturerEnum.RME, ref log);
            // The user row 2222 wins for Round Duct. Under en_US, the built-in row reads
            // "Rectangular duct".
            Assert.Equal(new[] { "1;2222;1;UR;User duct;h1;D=200", "2;1000;1;KR;Rectangular duct;h2;A=400" }, ImpRows());

            export.WriteExport(FileFormat.IMP, SourceManufacturerEnum.AutodeskHVAC, ref log);
            // Only h3 is written for this source, keeping the number 3 given before the export,
            // and the file holds only this export's rows.
            Assert.Equal(new[] { "3;1000;1;KR;Kanal rechteckig;h3;A=400;B=300;L=1500" }, ImpRows());
        }

        [Fact]
        public void MemberWithoutMappingIsLoggedAndLeftOut()
        {
            var export = Export(Unit.Millimeters, "de_DE",
                Member("h1", "Oval Duct", "Width", 400.0),
                Member("h2", "Round Duct", "Diameter", 200.0));
            var log = new LogDLG();

            export.WriteExport(FileFormat.IMP, SourceManufacturerEnum.RME, ref log);

            var entries = log.Controls.Find("listViewLog", true).OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList();
            // The log row's second and third columns hold the message and the handle of the
            // unmapped member.
            Assert.Equal("No privaRo mapping found for part \"Oval Duct\"", entries.Single().SubItems[1].Text);
            Assert.Equal("h1", entries.Single().SubItems[2].Text);
            Assert.Equal(new[] { "2;2000;1;RR;Rundrohr;h2;D=200" }, ImpRows());
            Assert.False(export.MepMemberCollection.MyMEPExportObjects[0].Mapped);

            log.EraseLog();
            // Only the IMP file exists here, so reading the XML import yields null and logs an
            // entry.
            Assert.Null(export.ReadImport(FileFormat.XML, ref log));
            Assert.True(log.HasLogEntries());
        }

        [Fact]
        public void LatestProductionHistoryIsTheNewestEntryAndNotOrderedWithoutOne()
        {
            var position = new Position { ProductionHistory = new List<ProductionHistory>
            {
                new ProductionHistory { Status = ProductionHistory.orderStatus.winKlimaxProduced, ExportDate = new DateTime(2024, 3, 2) },
                new ProductionHistory { Status = ProductionHistory.orderStatus.privaRoOrdered, ExportDate = new DateTime(2024, 3, 1) },
            } };
            // The first entry carries the later ExportDate and is the one reported.
            Assert.Equal("winKlimaxProduced", position.GetLatestProductionHistory());
            // A position with no history reports notOrdered.
            Assert.Equal("notOrdered", new Position().GetLatestProductionHistory());
        }
    }
}
