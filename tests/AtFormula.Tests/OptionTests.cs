/*
 * Exercises widget option objects directly: each test creates a fresh formula, builds one widget
 * through the Widgets helper, casts its Option to the concrete option type and checks how setters
 * change related state. The cases are column and filter editing on a CSV table, the fixed columns
 * of a user attribute table, PMI type flags and the keys they make applicable, Cv stub contents,
 * and how a model attribute text keeps its two kinds of key apart.
 */
using System.Linq;
using AtFormula;
using Xunit;
using Formula = AtFormula.AtFormula;

public class OptionTests
{
    [Fact]
    public void TableColumnsAndFiltersAreAddedMovedAndDeleted()
    {
        // Widgets.Make reads AtFormula.Instance, so this formula, though unused here, gives the
        // test its own empty layout; the tests rely on the constructor making it the instance.
        new Formula();
        var table = (CSVTableOption)Widgets.Make(WidgetType.CSVTable, "table", null).Option;
        foreach (var title in new[] { "A", "B", "C" })
        {
            table.AddColumn();
            table.Columns.Last().Title = title;
        }

        // MoveColumn returns the column's new index and stops at the ends. From ABC, moving A
        // toward the front stays at 0 and moving C toward the back stays at 2; moving A back then
        // gives BAC with A at 1.
        Assert.Equal(0, table.MoveColumn(table.Columns[0], true));
        Assert.Equal(2, table.MoveColumn(table.Columns[2], false));
        Assert.Equal(1, table.MoveColumn(table.Columns[0], false));
        Assert.Equal("BAC", string.Concat(table.Columns.Select(x => x.Title)));
        table.DeleteColumn(table.Columns[0]);
        Assert.Equal("AC", string.Concat(table.Columns.Select(x => x.Title)));
        table.AddFilter();
        Assert.Single(table.Filters);
        table.DeleteFilter(table.Filters[0]);
        Assert.Empty(table.Filters);
        table.IsShowEmptyTableAtStartup = true;
        Assert.True(table.IsShowEmptyTableAtStartup);
        table.IsShowEmptyTableAtStartup = false;
        Assert.False(table.IsShowEmptyTableAtStartup);
    }

    [Fact]
    public void UserAttributeTableStartsWithKeyAndValueColumns()
    {
        new Formula();
        var table = (UserAttributeTableOption)Widgets.Make(WidgetType.UserAttributeTable, "table", null).Option;

        Assert.Equal(new[] { "key", "value" }, table.Columns.Select(x => x.ObjectKey));
        Assert.Same(table.Columns[0], table.KeyColumn);
        Assert.Same(table.Columns[1], table.ValueColumn);
    }

    [Fact]
    public void PmiTypeFilterGivesTypesAndApplicableKeys()
    {
        new Formula();
        var filter = ((PMITableOption)Widgets.Make(WidgetType.PMITable, "pmi", null).Option).PmiFilter;
        Assert.Equal(11, filter.GetPMITypes().Length);
        Assert.True(filter.Filter.IsPriorityFilter);

        // Reflection turns off every property whose name starts with Contain, so the test needs no
        // list of the type flags; with none set, the filter strings stay empty, also after a null
        // filter string.
        foreach (var contain in typeof(PMIFilterOption).GetProperties().Where(x => x.Name.StartsWith("Contain")))
        {
            contain.SetValue(filter, false);
        }
        Assert.Empty(filter.Filter.FilterStrings);
        filter.Filter.FilterString = null;
        Assert.Empty(filter.Filter.FilterStrings);
        filter.ContainDatum = true;
        filter.ContainOther = true;

        Assert.Equal(new[] { PMIType.Datum, PMIType.Other }, filter.GetPMITypes());
        Assert.Contains("^not_supported$", filter.Filter.FilterStrings);
        // The key list is ordered and fits Datum and Other only; adding Dimension then brings in
        // tolerance but not gdtCharacteristic.
        Assert.Equal(new[] { PMIPropertyKey.datumLabel, PMIPropertyKey.name, PMIPropertyKey.refPMIType, PMIPropertyKey.textRep,
            PMIPropertyKey.type, PMIPropertyKey.subtype, PMIPropertyKey.coordEntity }, filter.ApplicablePropertyKeys);
        filter.ContainDimension = true;
        Assert.Contains(PMIPropertyKey.tolerance, filter.ApplicablePropertyKeys);
        Assert.DoesNotContain(PMIPropertyKey.gdtCharacteristic, filter.ApplicablePropertyKeys);
    }

    [Fact]
    public void CvOptionsTurnOnTheirOwnStubContents()
    {
        new Formula();
        var view = Widgets.Make(WidgetType.Cv3DView, "cv3d", null);
        var summary = Widgets.Make(WidgetType.CvDiffSummaries, "cvsum", null);

        Assert.True(view.CvStubContents.IsReloadButtonShown);
        Assert.False(view.CvStubContents.IsPassFailShown);
        Assert.True(summary.CvStubContents.IsPassFailShown);
        Assert.False(summary.CvStubContents.IsReloadButtonShown);
        Assert.Equal(AtFormula.Metadata.DataType.CvResult, view.ReferDataModel().Type);
    }

    [Fact]
    public void ModelAttributeTextKeepsSystemAndUserKeysApart()
    {
        var formula = new Formula();
        var text = (ModelAttributeTextOption)Widgets.Make(WidgetType.TextField, "text", new AtDataSource(formula.Metadata)).Option;
        text.PropertyType = PropertyType.user;

        // Setting the system key switches PropertyType to system and hides the user key; clearing
        // it with an empty string switches back, and the earlier user key Color returns, so both
        // keys are kept.
        text.PropertyKeyAsUserProperty = "Color";
        text.PropertyKeyAsSystemProperty = "partName";
        Assert.Equal(PropertyType.system, text.PropertyType);
        Assert.Null(text.PropertyKeyAsUserProperty);
        Assert.Equal("partName", text.PropertyKeyAsSystemProperty);
        text.PropertyKeyAsSystemProperty = "";
        Assert.Equal(PropertyType.user, text.PropertyType);
        Assert.Equal("Color", text.PropertyKeyAsUserProperty);
    }
}
