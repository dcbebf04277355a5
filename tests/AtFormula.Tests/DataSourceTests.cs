/*
 * Tests data source ids, what a type change does to a source, and which sources a widget option
 * accepts. Each test builds a fresh formula, so ids start over.
 */
using AtFormula;
using Xunit;
using Formula = AtFormula.AtFormula;

public class DataSourceTests
{
    [Fact]
    public void SourcesTakeFreeIdsAndModelsFollowRenameAndDeletion()
    {
        var formula = new Formula();
        var first = new AtDataSource(formula.Metadata);
        var second = new AtDataSource(formula.Metadata);
        var third = new AtDataSource(formula.Metadata);
        second.Dispose();
        var model = new AtDataModel(formula.Metadata) { DataSource = third };

        // The first source takes inputfile; disposing second frees DataSource2, which the next new
        // source takes while third keeps DataSource3.
        Assert.Equal(new[] { "inputfile", "DataSource3", "DataSource2" },
            new[] { first.Id, third.Id, new AtDataSource(formula.Metadata).Id });
        // The model was bound to third, so it follows the rename.
        third.Id = "renamed";
        Assert.Equal("renamed", model.DataSourceId);
        Assert.Same(third, model.DataSource);
        // Disposal unbinds the model and takes the source out of the metadata.
        third.Dispose();
        Assert.Null(model.DataSourceId);
        Assert.DoesNotContain(third, formula.Metadata.DataSources);
    }

    [Fact]
    public void TypeChangeReplacesParametersAndCvSourceSwapsId()
    {
        var formula = new Formula();
        // This first source takes inputfile, so source is DataSource2, the id it gets back on
        // leaving CV.
        new AtDataSource(formula.Metadata);
        var source = new AtDataSource(formula.Metadata);
        var model = new AtDataModel(formula.Metadata) { DataSource = source };

        source.Type = DataSourceType.CSV;
        Assert.NotNull(source.TextCsvParameter);
        Assert.Null(source.TextPlainParameter);
        source.Type = DataSourceType.Text;
        Assert.Null(source.TextCsvParameter);
        Assert.NotNull(source.TextPlainParameter);
        source.Type = DataSourceType.CV;
        Assert.Equal(AtDataSource.CVResultDataSourceKey, source.Id);
        Assert.Equal(AtDataSource.CVResultDataSourceKey, model.DataSourceId);
        source.Type = DataSourceType.ENF;
        Assert.Equal("DataSource2", source.Id);
        Assert.Equal("DataSource2", model.DataSourceId);
    }

    [Fact]
    public void OptionAcceptsOnlyItsSourceTypesAndUnbindsOnTypeChange()
    {
        var formula = new Formula();
        var enf = new AtDataSource(formula.Metadata);
        var csv = new AtDataSource(formula.Metadata) { Type = DataSourceType.CSV };
        // Given the CSV source, the Model3D view ends with no source bound.
        var view = Widgets.Make(WidgetType.Model3D, "view", csv);
        Assert.Null(view.Option.DataSource);

        view.Option.DataSource = enf;
        Assert.Same(enf, view.Option.DataSource);
        // Changing the bound source to a type the option refuses unbinds it.
        enf.Type = DataSourceType.CSV;
        Assert.Null(view.Option.DataSource);
    }
}
