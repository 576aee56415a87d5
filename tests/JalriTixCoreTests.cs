/*
 * Exercises the shared library pieces one by one. It covers unit conversion, the arithmetic
 * evaluator, the config manager against the file its editor form saves, the XML serializer, the
 * log dialog, several generic dialogs and the replacement rules. The form tests show each form and
 * then reach its controls through the Controls collection to drive it as a user would. Where a
 * test writes a file, it deletes it in a finally block, so a failed assertion leaves nothing
 * behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JalriTix.ConfigManager;
using JalriTix.ConfigManager.Editor;
using JalriTix.LogManager;
using JalriTix.Mathematics.ExpressionEval;
using JalriTix.Mathematics.Units;
using JalriTix.ObjectXmlSerializer;
using JalriTix.Utils;
using JalriTix.Windows.Forms;
using JalriTix.Windows.Forms.Editors;
using JalriTix.Windows.Forms.Project;
using JalriTix.Windows.Forms.Replacement;
using Xunit;

// Mono's WinForms draws text through fontconfig and pango, which crash the test host when two
// test classes open forms on two threads at once: test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belmevex.Suite.Tests
{
    public class JalriTixCoreTests
    {
        [Theory]
        [InlineData(1d, "Foot", "Millimeter", 304.8)]
        [InlineData(1d, "Meter", "Millimeter", 1000d)]
        [InlineData(2d, "Inch", "Centimeter", 5.08)]
        [InlineData(914.4, "Millimeter", "Foot", 3d)]
        [InlineData(3d, "Decimeter", "Meter", 0.3)]
        public void UnitConvertsThroughMillimeters(double value, string from, string to, double expected)
        {
            // The unit type is built from the test's name, so "Foot" loads
            // JalriTix.Mathematics.Units.UnitFoot. A name with no matching type makes GetType
            // return null and CreateInstance throw.
            Unit source = (Unit)Activator.CreateInstance(typeof(Unit).Assembly.GetType("JalriTix.Mathematics.Units.Unit" + from));
            Unit target = (Unit)Activator.CreateInstance(typeof(Unit).Assembly.GetType("JalriTix.Mathematics.Units.Unit" + to));
            // Results are compared to 9 decimal places. For example, 914.4 millimetres divided by
            // the 304.8 in a foot gives 3.
            Assert.Equal(expected, source.Convert(value, target), 9);
            // ToMillimeters must agree with the unit's own factor, so a wrong factor fails here as
            // well as in Convert.
            Assert.Equal(value * source.MillimetersPerUnit, source.ToMillimeters(value), 9);
        }

        /// <summary>
        /// These cases pin precedence and associativity. 2^3^2 is 512, so ^ groups to the right
        /// (2^9 rather than 8^2). -2^2 is −4, so unary minus binds looser than ^. 7 % 4 / 2 is 3 /
        /// 2 = 1.5, so % and / run left to right.
        /// </summary>
        [Theory]
        [InlineData("2+3*4", 14d)]
        [InlineData("(2+3)*4", 20d)]
        [InlineData("10 - -2.5", 12.5)]
        [InlineData("2^3^2", 512d)]
        [InlineData("-2^2", -4d)]
        [InlineData("7 % 4 / 2", 1.5)]
        [InlineData("1E-05*1E+05", 1d)]
        public void ExpressionEvalComputesArithmetic(string formula, double expected)
        {
            // Evaluate returns an object, so the result is cast before the comparison.
            Assert.Equal(expected, (double)ExpressionEval.Evaluate(formula), 9);
        }

        /// <summary>
        /// A bracketed name such as [Width] is rejected like any other malformed input, and so is
        /// the empty string.
        /// </summary>
        [Theory]
        [InlineData("2+")]
        [InlineData("(1+2")]
        [InlineData("1 2")]
        [InlineData("[Width]*2")]
        [InlineData("")]
        public void ExpressionEvalRejectsMalformedFormula(string formula)
        {
            Assert.Throws<FormatException>(() => ExpressionEval.Evaluate(formula));
        }

        [Fact]
        public void ConfigManagerReadsWhatTheEditorSaves()
        {
            // A library that ships no .config of its own, so the test owns the file
            System.Reflection.Assembly library = typeof(Assert).Assembly;
            // The manager's config is the assembly's Location plus ".config". It is deleted first
            // so the test can check that the manager creates it.
            string file = library.Location + ".config";
            File.Delete(file);
            try
            {
                // With the second argument true, the test expects the file to exist right after
                // construction and to hold no StyleSource yet.
                Manager manager = new Manager(library, true);
                Assert.Equal(file, manager.MyConfiguration.FilePath);
                Assert.True(File.Exists(file));
                Assert.Null(manager.GetValueForAppsetting("StyleSource"));

                using (ConfigEditor editor = new ConfigEditor { ConfigFilename = file, RunFromApplication = true })
                {
                    editor.Show();
                    DataGridView grid = editor.Controls.OfType<DataGridView>().Single();
                    grid.Rows.Add("StyleSource", @"C:\Styles\Mep.dwg");
                    grid.Rows.Add("TextHeight", "2.5");
                    // Save is found by its Name among the form's buttons and clicked in code,
                    // which writes the grid rows to the file.
                    editor.Controls.OfType<Button>().Single(b => b.Name == "buttonSave").PerformClick();
                    editor.Close();
                }

                // A new Manager is built so the values are read back from disk rather than from
                // the first instance.
                Manager reread = new Manager(library);
                Assert.Equal(@"C:\Styles\Mep.dwg", reread.GetValueForAppsetting("StyleSource"));
                Assert.Equal("2.5", reread.GetValueForAppsetting("TextHeight"));

                using (ConfigEditor editor = new ConfigEditor { ConfigFilename = file })
                {
                    editor.Show();
                    DataGridView grid = editor.Controls.OfType<DataGridView>().Single();
                    // The grid's blank new-row placeholder is excluded, leaving exactly the two
                    // saved settings.
                    Assert.Equal(2, grid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                    grid.Rows.RemoveAt(0);
                    editor.Controls.OfType<Button>().Single(b => b.Name == "buttonSave").PerformClick();
                }
                // After the StyleSource row is removed and the grid saved again, the key is gone
                // from the file, so a save writes the grid's whole content.
                Assert.Null(new Manager(library).GetValueForAppsetting("StyleSource"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ObjectXmlSerializerRoundTripsDirectoryConfigurations()
        {
            // The second entry sets only the trade and SheetNumberBase, so the round trip also
            // covers an entry left mostly at defaults.
            DirectoryConfColl coll = new DirectoryConfColl();
            coll.Add(new DirectoryConf { ConfIsActive = true, TradeDirectory = Trades.Hvac, TradeUnit = Unit.UnitType.Foot, DwgSubType = DWGSubType.View, TargetLevels = "1,3" });
            coll.Add(new DirectoryConf { TradeDirectory = Trades.Architecture, SheetNumberBase = 100 });
            string file = Path.GetTempFileName();
            try
            {
                // The collection is saved as UTF-8 and loaded back through the same generic type.
                // Enum values, the string and the int must survive.
                ObjectXMLSerializer<DirectoryConfColl>.Save(coll, file, Encoding.UTF8);
                DirectoryConfColl loaded = ObjectXMLSerializer<DirectoryConfColl>.Load(file);
                Assert.Equal(2, loaded.Count);
                Assert.True(loaded[0].ConfIsActive);
                Assert.Equal(Trades.Hvac, loaded[0].TradeDirectory);
                Assert.Equal(Unit.UnitType.Foot, loaded[0].TradeUnit);
                Assert.Equal(DWGSubType.View, loaded[0].DwgSubType);
                Assert.Equal("1,3", loaded[0].TargetLevels);
                Assert.Equal(100, loaded[1].SheetNumberBase);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LogDialogListsEntriesAndGivesTheSelectedHandle()
        {
            using (LogDLG log = new LogDLG())
            {
                Assert.False(log.HasLogEntries());
                // The entries carry a handle, no handle, and the FEHLER level in that order.
                log.AddLogEntry("No Mapping found for BlockRef : A", LogLevel.Warning, "2F1");
                log.AddLogEntry("Device failure : x", LogLevel.Error);
                log.AddLogEntry("Nicht verankerter MvBlock", LogLevel.FEHLER, "3A");
                Assert.True(log.HasLogEntries());
                log.Show();
                ListView list = log.Controls.OfType<ListView>().Single();
                // With no row selected there is no current handle.
                Assert.Null(log.GetCurrentHandle());
                list.Items[2].Selected = true;
                Assert.Equal("3A", log.GetCurrentHandle());
                // The third row holds the FEHLER entry and shows "Error" in its first column, so
                // that level is displayed as Error.
                Assert.Equal("Error", list.Items[2].Text);
                Assert.NotNull(log.ZoomButton);
                log.EraseLog();
                Assert.False(log.HasLogEntries());
            }
        }

        [Fact]
        public void DialogsOpenWithTheirControls()
        {
            // The form's properties must reach its controls: Input fills the only TextBox and
            // InputLabel fills the only Label, and the only Button is the AcceptButton.
            using (GenericInputFrm input = new GenericInputFrm { InputLabel = "Please enter cutout offset", Text = "Offset", Input = "50" })
            {
                input.Show();
                Assert.Equal("50", input.Controls.OfType<TextBox>().Single().Text);
                Assert.Equal("Please enter cutout offset", input.Controls.OfType<Label>().Single().Text);
                Assert.Same(input.AcceptButton, input.Controls.OfType<Button>().Single());
            }

            PropertyRow row = new PropertyRow();
            row.Add(new PropertySpec("Length", typeof(string).AssemblyQualifiedName, "Element") { ReadOnlyProperty = true }, "1200");
            using (GenericPropertiesDLG props = new GenericPropertiesDLG())
            {
                props.MySelectedObjects = new PropertyRowCollection { row };
                props.Show();
                // The property grid's items are reached from the root, whose children are
                // categories that hold the properties.
                GridItem root = props.Controls.OfType<PropertyGrid>().Single().SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                GridItem length = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == "Length");
                Assert.Equal("1200", length.Value);
            }

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<IsoContainer><Name>Pipe</Name></IsoContainer>");
            try
            {
                using (XMLEditorDLG editor = new XMLEditorDLG { Filename = file })
                {
                    editor.Show();
                    // The XmlEditor sits inside the form's first control, not directly on the
                    // form.
                    XmlEditor xml = editor.Controls[0].Controls.OfType<XmlEditor>().Single();
                    Assert.Equal("<IsoContainer><Name>Pipe</Name></IsoContainer>", xml.Text);
                    // The window title must name the loaded file.
                    Assert.Contains(file, editor.Text);
                    editor.Close();
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReplacementRulesMatchBySourceTypeAndName()
        {
            ContentReplacementCollection coll = new ContentReplacementCollection { ReplacementObjects = new System.Collections.ArrayList
            {
                new ReplacementDescriptionObject { SourceName = "M-DUCT", SourceType = ReplacementObjectType.Layer, TargetStyleName = "Supply" },
                new ReplacementDescriptionObject { SourceName = "Outlet", SourceType = ReplacementObjectType.Block, UseSubString = true, TargetStyleName = "Socket" },
            } };
            // Without UseSubString, a source name must match exactly, so "M-DUCT-2" finds nothing.
            // A layer rule also does not answer for a block.
            Assert.Equal("Supply", coll.FindObjectMapping("M-DUCT", ReplacementObjectType.Layer).TargetStyleName);
            Assert.Null(coll.FindObjectMapping("M-DUCT-2", ReplacementObjectType.Layer));
            Assert.Null(coll.FindObjectMapping("M-DUCT", ReplacementObjectType.Block));
            // With UseSubString, a name only has to contain the source name: "EL_Outlet_2"
            // contains "Outlet".
            Assert.Equal("Socket", coll.FindObjectMapping("EL_Outlet_2", ReplacementObjectType.Block).TargetStyleName);
        }
    }
}
