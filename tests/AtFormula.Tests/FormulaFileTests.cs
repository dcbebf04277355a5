/*
 * Tests the formula file: the command-line updater run through Formula.Main, saving and loading,
 * and CleanUp. The updater tests either upgrade an old file from the Data folder and check the
 * output JSON field by field, or check the exit code of each failing input. Every file goes into
 * its own new temporary directory.
 */
using System.IO;
using System.Linq;
using AtFormula;
using Newtonsoft.Json.Linq;
using Xunit;
using Formula = AtFormula.AtFormula;

public class FormulaFileTests
{
    /// <summary>
    /// A new temporary subdirectory per call keeps file names from colliding.
    /// </summary>
    private static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    [Fact]
    public void UpdaterAppliesEachUpgradeAndSavesAtCurrentVersion()
    {
        var output = TempFile("new.json");

        // A 1.2 file comes out at version 1.12 with exit code 0; each check below looks at one
        // upgraded field.
        Assert.Equal(0, Formula.Main(new[] { "-i", Path.Combine("Data", "formula-1.2.json"), "-o", output }));

        var formula = (JObject)JObject.Parse(File.ReadAllText(output))["formula"];
        Assert.Equal("1.12", (string)formula["version"]);
        var appearances = formula["layout"]["appearances"];
        // Only the 3D view's appearance gains backgroundAlphaOf3D, at 1.0.
        Assert.Equal(1.0, (double)appearances.Single(x => (string)x["id"] == "a3d")["backgroundAlphaOf3D"]);
        Assert.Null(appearances.Single(x => (string)x["id"] == "atable")["backgroundAlphaOf3D"]);
        var widgets = formula["layout"]["widgets"];
        var view = widgets.Single(x => (string)x["id"] == "ELY_DPS_view");
        // The old single appearanceId is moved into appearanceIds.base and not written again.
        Assert.Equal("a3d", (string)view["appearanceIds"]["base"]);
        Assert.Null(view["appearanceId"]);
        Assert.Equal("FirstViewByName", (string)view["3dViewContents"]["defaultViewType"]);
        var bom = widgets.Single(x => (string)x["id"] == "ELY_DPS_bom");
        Assert.Equal("*", (string)bom["tableContents"]["columns"][0]["size"]);
        Assert.Null(bom["tableContents"]["filters"]);
        var models = formula["metadata"]["dataModels"];
        var filter = models.Single(x => (string)x["id"] == "mtable")["filters"].Single();
        Assert.True((bool)filter["isPriorityFilter"]);
        Assert.Equal(new[] { "type" }, filter["filterPaths"][0].ToObject<string[]>());
        Assert.Equal(new[] { "^001$", "^002$" }, filter["filterStrings"].ToObject<string[]>());
        var cv = widgets.Single(x => (string)x["id"] == "ELY_DPS_cv");
        // The CV widget's model is reached through its dataModelId and must be a CvResult model on
        // the CV source id.
        var cvModel = models.Single(x => (string)x["id"] == (string)cv["dataModelId"]);
        Assert.Equal("CvResult", (string)cvModel["type"]);
        Assert.Equal("ely_cv_result_source", (string)cvModel["dataSourceId"]);
        Assert.NotNull(cv["cvStubContents"]);
        var text = formula["metadata"]["dataSources"].Single(x => (string)x["id"] == "DataSource2");
        Assert.Equal("UTF-8", (string)text["textPlainParameter"]["charset"]);
    }

    [Fact]
    public void UpdaterReturnsTheCodeOfEachCheck()
    {
        var output = TempFile("new.json");
        var newer = TempFile("newer.json");
        File.WriteAllText(newer, "{\"formula\":{\"version\":\"1.13\"}}");
        var broken = TempFile("broken.json");
        File.WriteAllText(broken, "{\"formula\":");

        Assert.Equal(0, Formula.Main(new string[0]));
        // The same newer input gives 67 below, so 160 here shows the output name is checked before
        // the version.
        Assert.Equal(160, Formula.Main(new[] { "-i", newer, "-o", "new.txt" }));
        Assert.Equal(2, Formula.Main(new[] { "-i", TempFile("missing.json"), "-o", output }));
        // 1.13 is newer than the current 1.12.
        Assert.Equal(67, Formula.Main(new[] { "-i", newer, "-o", output }));
        Assert.Equal(66, Formula.Main(new[] { "-i", broken, "-o", output }));
        // No failing run leaves an output file behind.
        Assert.False(File.Exists(output));
    }

    [Fact]
    public void SaveAndLoadGiveTheSameFormulaAgain()
    {
        var formula = new Formula();
        var enf = new AtDataSource(formula.Metadata);
        var csv = new AtDataSource(formula.Metadata) { Type = DataSourceType.CSV };
        var view = Widgets.Make(WidgetType.Model3D, "view", enf);
        var table = Widgets.Make(WidgetType.CSVTable, "table", csv);
        Widgets.Make(WidgetType.PMITable, "pmi", enf);
        Widgets.Make(WidgetType.TextField, "text", null);
        var options = (ITableWidgetOption)table.Option;
        options.AddColumn();
        options.Columns[0].ObjectKey = "Part";
        options.AddFilter();
        var link = Widgets.Link(table, view);
        link.PropertyKey = "Part";
        var file = TempFile("formula.json");
        formula.Save(file);

        // Load reads the file into a new instance published as Formula.Instance, not into formula
        // itself.
        formula.Load(file);

        var loaded = Formula.Instance;
        Assert.NotSame(formula, loaded);
        // Reloaded JSON must equal the saved text exactly, so nothing is lost or reordered.
        Assert.Equal(File.ReadAllText(file), loaded.ToJson());
        Assert.Equal(new WidgetType?[] { WidgetType.Model3D, WidgetType.CSVTable, WidgetType.PMITable, WidgetType.TextField },
            loaded.Layout.Widgets.Select(x => x.DisplayType));
        // The one trigger action is rebuilt from its saved handler.
        var loadedLink = loaded.Relation.TriggerActions.Single();
        Assert.Equal("ELY_DPS_table", loadedLink.TriggerWidget.Id);
        Assert.Equal("changeView", loadedLink.Action.Name);
        Assert.Equal("Part", loadedLink.PropertyKey);
    }

    [Fact]
    public void CleanUpRemovesWhatNothingRefersTo()
    {
        var formula = new Formula();
        var view = Widgets.Make(WidgetType.Model3D, "view", new AtDataSource(formula.Metadata));
        var table = Widgets.Make(WidgetType.CSVTable, "table", null);
        var orphanModel = new AtDataModel(formula.Metadata);
        var orphanAppearance = new AtAppearance(formula.Layout);
        var link = Widgets.Link(table, view);
        // printViews needs no target, so this link survives CleanUp while its button exists.
        var print = Widgets.Link(Widgets.Make(WidgetType.Button, "button", null), null);
        print.Service = TriggerAction.GetService("printViews");
        formula.Relation.TriggerActions.Add(new TriggerAction(new AtHandler { ServiceName = "printViews" })); // its trigger is gone
        var models = formula.Metadata.DataModels.Count;
        var appearances = formula.Layout.Appearances.Count;

        // Disposing the view leaves link with no target, so CleanUp drops it and the trigger-less
        // action, leaving only print.
        view.Dispose();
        formula.CleanUp();

        Assert.DoesNotContain(orphanModel, formula.Metadata.DataModels);
        Assert.DoesNotContain(orphanAppearance, formula.Layout.Appearances);
        // Each count drops by two: the orphan made here and one more that no remaining widget
        // refers to.
        Assert.Equal(models - 2, formula.Metadata.DataModels.Count);
        Assert.Equal(appearances - 2, formula.Layout.Appearances.Count);
        Assert.Equal(new[] { print }, formula.Relation.TriggerActions);
        // The table still refers to its data model, so that model stays.
        Assert.NotNull(table.ReferDataModel());
    }
}
