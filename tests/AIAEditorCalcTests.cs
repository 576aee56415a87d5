/*
 * Tests a presenter that turns an element's parameters into one editable row of a guideline
 * classification's properties and writes edits back, and a data manager that stores calculation
 * configurations as JSON, either plain or in an encrypted file. The presenter is built from three
 * local fakes: host settings that report nothing configured, a project storage holding one
 * settings object, and a view that keeps the rows last handed to it. The presenter test runs its
 * steps in sequence on one presenter, so later assertions depend on the settings changed before
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Rvt.AIA.Editor.Lib;
using JalriTix.Rvt.AIA.Editor.UI.Presenter;
using JalriTix.Utils;
using Xunit;

namespace Belmevex.Suite.Tests
{
    public class AIAEditorCalcTests
    {
        // The host's (Belmevex.Suite.RVT's) settings: none stored in the document, the project settings handed in.
        private class NoGuidelineSettings : IGuidelineSettingsManager
        {
            public string GuidelineFile { get; set; }
            public string SharedParameterFile { get; set; }
            public string ClassificationParameter { get; set; }
            public bool IsIdentifiedById { get; set; }
            public void SaveSettings() { }
            public void LoadSettings() { }
            /// <summary>
            /// CheckSettings reports false and every save or load does nothing, so the test's
            /// guideline file and classification parameter exist only in the project settings.
            /// </summary>
            public bool CheckSettings() => false;
        }

        private class ProjectStorage : IXStorage<AIAProjectSettings>
        {
            /// <summary>
            /// LoadSettings hands back this same instance, so the test's later change to
            /// settings.IsIdentifiedById is made on the object the storage returns.
            /// </summary>
            public AIAProjectSettings Value { get; set; }
            public AIAProjectSettings LoadSettings() => Value;
            public void SaveSettings(AIAProjectSettings settings) => Value = settings;
            public bool Exists() => true;
        }

        private class RowsView : IView
        {
            public List<PropertyRow> Rows;
            /// <summary>
            /// Only the list from the latest call is kept, so each read of view.Rows below sees the
            /// rows of the SetProperties call just before it.
            /// </summary>
            public void SetSupportedItemProperties(List<PropertyRow> lstRow) => Rows = lstRow;
        }

        private static ParamContainer Param(string name, object value) => new ParamContainer { DefinitionName = name, Value = value };

        [Fact]
        public void PresenterRowsShowTheMappedParametersOfTheClassificationAndWriteEditsBack()
        {
            // The guideline XML is read from a Guideline subfolder of the test output folder.
            string guideline = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Guideline", "Guideline.xml");
            var settings = new AIAProjectSettings { AIAFile = guideline, AIAClassifyProperty = "Classification", IsIdentifiedById = true };
            var presenter = new AIAPresenter(new NoGuidelineSettings(), new ProjectStorage { Value = settings });
            var view = new RowsView();
            presenter.SetView(view);
            presenter.SetMappingCode("C11");
            var wall = new ObjectContainer
            {
                ElementId = 42,
                Parameters = { Param("Fire Rating", "EI60"), Param("Load Bearing", "1"), Param("Width", "240"), new ParamContainer { DefinitionName = "Manufacturer", Value = "Acme", Readonly = true }, Param("Comments", "x") }
            };
            presenter.SetProperties(new List<ObjectContainer> { wall });

            // Distinct collapses repeated entries of the same row object, and Single then checks
            // that the one wall produced exactly one row.
            PropertyRow row = view.Rows.Distinct().Single();
            // With IsIdentifiedById on, the row is named by the element id, so 42 appears as the
            // text "42".
            Assert.Equal("42", row.ModuleName);
            // Rows use the classification's property names, not the element's: Width shows up as
            // Thickness and Load Bearing as LoadBearing, while Comments, which C11 does not map,
            // is left out.
            Assert.Equal(new[] { "FireRating", "LoadBearing", "Thickness", "Manufacturer" }, row.Properties.Cast<PropertySpec>().Select(s => s.Name));
            Assert.Equal("EI60", row["FireRating"]);
            // Values are typed by the guideline: the text "1" reads as true and the text "240" as
            // the double 240.
            Assert.Equal(true, row["LoadBearing"]);
            Assert.Equal(240d, row["Thickness"]);
            Assert.Equal("Pset_WallCommon", row.Properties["Thickness"].Category);
            Assert.True(row.Properties["Manufacturer"].ReadOnlyProperty);
            // FireRating is a closed list of three values, so free text is turned off for it.
            Assert.Equal(new[] { "EI30", "EI60", "EI90" }, presenter.GetSupportedValuesForEnum("FireRating"));
            Assert.False(presenter.IsFreeTextEnabled("FireRating"));

            row["FireRating"] = "EI90";
            // Editing the row alone does not change the element; UpdateExternalProperties copies
            // the row's value back to the mapped parameter, Fire Rating at index 0.
            presenter.UpdateExternalProperties(view.Rows);
            Assert.Equal("EI90", wall.Parameters[0].Value);

            // a writable parameter keeps the guideline's read-only; the element has one row
            wall.Parameters[3].Readonly = false;
            presenter.SetProperties(new List<ObjectContainer> { wall });
            // Single is used without Distinct here: after the second SetProperties the view holds
            // just this element's one row.
            Assert.True(view.Rows.Single().Properties["Manufacturer"].ReadOnlyProperty);

            // by name, the parent classification: its unmapped property gets no row entry
            settings.IsIdentifiedById = false;
            presenter.SetMappingCode("Wall");
            presenter.SetProperties(new List<ObjectContainer> { wall });
            Assert.Equal(new[] { "FireRating", "LoadBearing" }, view.Rows.Distinct().Single().Properties.Cast<PropertySpec>().Select(s => s.Name));
        }

        private static ParameterCalculationConfigs Configs()
        {
            // IsConfigOn and IsFormulaActive are left unset, so the expected true for both in
            // AssertSameConfigs rests on their defaults or on what loading restores.
            var config = new CalculationConfig { ConfigName = "Area", Category = "OST_DuctCurves" };
            config.Formulas.Add(new Formula { Id = "1", TargetParameter = "Area", Calculation = "[Width]*[Height]" });
            var configs = new ParameterCalculationConfigs { IsAutoCalculationOn = true };
            configs.CalculationConfigs.Add(config);
            return configs;
        }

        private static void AssertSameConfigs(ParameterCalculationConfigs configs)
        {
            Assert.True(configs.IsAutoCalculationOn);
            var config = configs.CalculationConfigs.Single();
            Assert.Equal(("Area", "OST_DuctCurves", true), (config.ConfigName, config.Category, config.IsConfigOn));
            var formula = config.Formulas.Single();
            Assert.Equal(("1", "Area", "[Width]*[Height]", true), (formula.Id, formula.TargetParameter, formula.Calculation, formula.IsFormulaActive));
        }

        [Fact]
        public void CalcConfigsRoundTripThroughTheStoredJson()
        {
            string json = DataManager.CreateJSONStructure(Configs());
            // The stored JSON uses its own key names: Formulas is written as CalculationFormulas,
            // Id as ID, ConfigName as Name, IsConfigOn as IsActive, CalculationConfigs as Configs
            // and IsAutoCalculationOn as the outer IsActive.
            Assert.Contains("\"Configs\":[{\"CalculationFormulas\":[{\"ID\":\"1\",\"TargetParameter\":\"Area\",\"Calculation\":\"[Width]*[Height]\",\"IsFormulaActive\":true}],\"Name\":\"Area\",\"Category\":\"OST_DuctCurves\",\"IsActive\":true}],\"IsActive\":true", json);
            // The dictionary overload picks the JSON out by its key, here "calc".
            AssertSameConfigs(DataManager.LoadJSONFromExtensibleStorage(new Dictionary<string, string> { ["calc"] = json }, "calc"));

            // Missing keys fall back to defaults: the outer IsActive to false, a config's IsActive
            // to true and its formulas to an empty list rather than null.
            var defaults = DataManager.LoadJSONFromExtensibleStorage("{\"Configs\":[{\"Name\":\"Walls\"}]}");
            Assert.False(defaults.IsAutoCalculationOn);
            Assert.True(defaults.CalculationConfigs.Single().IsConfigOn);
            Assert.Empty(defaults.CalculationConfigs.Single().Formulas);
        }

        [Fact]
        public void CalcConfigsRoundTripThroughAnEncryptedFileAndAWrongFileGivesNoConfigs()
        {
            string file = Path.Combine(Path.GetTempPath(), "calc-" + Guid.NewGuid().ToString("N") + ".configenc");
            try
            {
                Assert.True(DataManager.SaveJsonAsEncryptedFile(file, Configs()));
                // The saved file must not hold the JSON in readable form, so the formula text
                // "Width" must not appear in it.
                Assert.DoesNotContain("Width", File.ReadAllText(file));
                AssertSameConfigs(DataManager.LoadJSONFromExtensibleStorage(DataManager.LoadJsonAsEncryptedFile(file)));

                File.WriteAllText(file, DataManager.CreateJSONStructure(Configs()));
                // Reading a plain JSON file through the encrypted path must end in a JsonException
                // or a subclass of it, not in configs.
                Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => DataManager.LoadJSONFromExtensibleStorage(DataManager.LoadJsonAsEncryptedFile(file)));
                // A missing file gives an empty string rather than an exception.
                Assert.Equal("", DataManager.LoadJsonAsEncryptedFile(file + ".missing"));

                // saving over an existing file replaces it; saving into a missing folder fails
                Assert.True(DataManager.SaveJsonAsEncryptedFile(file, Configs()));
                AssertSameConfigs(DataManager.LoadJSONFromExtensibleStorage(DataManager.LoadJsonAsEncryptedFile(file)));
                // Saving into a folder that does not exist returns false rather than throwing.
                Assert.False(DataManager.SaveJsonAsEncryptedFile(Path.Combine(file + ".missing", "calc.configenc"), Configs()));
            }
            finally
            {
                // The finally block removes the file even when an assertion fails; File.Delete
                // does not throw for a path that is absent.
                File.Delete(file);
            }
        }
    }
}
