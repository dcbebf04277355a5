/*
 * Checks how a TriggerAction link between two widgets picks its event, action and service, and how
 * it is saved. Each test builds widgets and links with the Widgets helper on a fresh formula, sets
 * link properties in the order a layout editor would, then reads the result from the link or from
 * the handler JSON that SavedHandler pulls from the serialized formula. Later tests cover reverse
 * links, unique trigger and target pairs, and cleanup when a widget is retyped or disposed.
 */
using System.Linq;
using AtFormula;
using AtFormula.Metadata;
using Newtonsoft.Json.Linq;
using Xunit;
using Formula = AtFormula.AtFormula;

public class TriggerActionTests
{
    /// <summary>
    /// Serializes the whole formula and returns the handler under formula.relation.handlers whose
    /// id is the link's Id, so assertions see what would be saved; Single throws if that id is
    /// missing or repeated.
    /// </summary>
    private static JObject SavedHandler(TriggerAction link)
    {
        return (JObject)JObject.Parse(Formula.Instance.ToJson())["formula"]["relation"]["handlers"]
            .Single(x => (string)x["id"] == link.Id);
    }

    [Fact]
    public void CsvTableDrivesTheViewThroughKeyAndValueToObject()
    {
        var formula = new Formula();
        var view = Widgets.Make(WidgetType.Model3D, "view", new AtDataSource(formula.Metadata));
        var table = Widgets.Make(WidgetType.CSVTable, "table", new AtDataSource(formula.Metadata) { Type = DataSourceType.CSV });
        var link = Widgets.Link(table, null);
        Assert.Equal("onSelectedItemChanged", link.Event.Name);
        Assert.Contains(view, link.TargetWidgetCandidates.Select(x => x.Target));

        link.TargetWidget = view;
        link.PropertyKey = "Part";

        // The action and service are chosen from the target and PropertyKey; a CSV table to 3D
        // view link maps the selected row to an object through keyAndValueToObject.
        Assert.Equal("changeView", link.Action.Name);
        Assert.Equal("keyAndValueToObject", link.Service.Name);
        var handler = SavedHandler(link);
        // Saved widget ids are the placeholder names with a fixed prefix. The first input reads
        // the name data and the second carries PropertyKey as its objectKey.
        Assert.Equal("ELY_DPS_table", (string)handler["triggers"][0]["widgetId"]);
        Assert.Equal("ELY_DPS_view", (string)handler["listeners"][0]["widgetId"]);
        Assert.Equal("name", (string)handler["inputs"][0]["data"]);
        Assert.Equal("Part", (string)handler["inputs"][1]["objectKey"]);
    }

    [Fact]
    public void BomTableUpdatesUserAttributeTableFromItsSource()
    {
        var formula = new Formula();
        var first = new AtDataSource(formula.Metadata);
        var second = new AtDataSource(formula.Metadata);
        var bom = Widgets.Make(WidgetType.BoMTable, "bom", first);
        var attributes = Widgets.Make(WidgetType.UserAttributeTable, "attributes", null);

        var link = Widgets.Link(bom, attributes);

        Assert.Equal("updateData", link.Action.Name);
        Assert.Equal("getObjectValue", link.Service.Name);
        // The attribute table takes the BoM table's data source when linked and follows it when
        // the BoM source changes later.
        Assert.Same(first, attributes.Option.DataSource);
        bom.Option.DataSource = second;
        Assert.Same(second, attributes.Option.DataSource);
        Assert.Equal("getObjectValue", (string)SavedHandler(link)["serviceName"]);
    }

    [Fact]
    public void TextFilterFiltersPmiTableByColumnKeys()
    {
        var formula = new Formula();
        var pmi = Widgets.Make(WidgetType.PMITable, "pmi", new AtDataSource(formula.Metadata));
        var columns = (ITableWidgetOption)pmi.Option;
        columns.AddColumn();
        columns.Columns[0].ObjectKey = "name";
        columns.AddColumn();
        columns.Columns[1].ObjectKey = "type";
        var filter = Widgets.Make(WidgetType.TextFilter, "filter", null);

        var link = Widgets.Link(filter, pmi);
        Assert.True(link.CanSelectFilterColumn);
        // Against a PMI table, the filter key comes from user input and the columns are chosen
        // explicitly; the saved filterKey is the array of their ObjectKeys in column order.
        Assert.Equal(InputType.UserInput, link.Action.Args.Single(x => x.Name == "filterKey").InputType);
        link.FilterColumns = columns.Columns.ToList();

        Assert.Equal(new[] { "name", "type" }, SavedHandler(link)["listeners"][0]["arguments"]["filterKey"].ToObject<string[]>());
        // A save and load round trip must rebuild FilterColumns from those keys; the loaded links
        // are read through Formula.Instance.
        var file = System.IO.Path.GetTempFileName();
        formula.Save(file);
        formula.Load(file);
        Assert.Equal(new[] { "name", "type" }, Formula.Instance.Relation.TriggerActions.Single().FilterColumns.Select(x => x.ObjectKey));
    }

    [Fact]
    public void CsvTableFiltersCsvTableByTargetPropertyKey()
    {
        var formula = new Formula();
        var csv = new AtDataSource(formula.Metadata) { Type = DataSourceType.CSV };
        var trigger = Widgets.Make(WidgetType.CSVTable, "trigger", csv);
        var target = Widgets.Make(WidgetType.CSVTable, "target", csv);

        var link = Widgets.Link(trigger, target);
        link.TargetPropertyKey = "Part";

        Assert.Equal("changeFilter", link.Action.Name);
        // Between two CSV tables no filter columns are chosen. The single TargetPropertyKey is
        // saved as a plain string filterKey and is cleared when the target goes.
        Assert.False(link.CanSelectFilterColumn);
        Assert.Equal("Part", (string)SavedHandler(link)["listeners"][0]["arguments"]["filterKey"]);
        link.TargetWidget = null;
        Assert.Null(link.TargetPropertyKey);
    }

    [Fact]
    public void PrintViewsKeepsOnlyItsCarouselMultiSelectableAndOpenUrlReadsTheCell()
    {
        var formula = new Formula();
        var view = Widgets.Make(WidgetType.Model3D, "view", null);
        var chosen = Widgets.Make(WidgetType.ViewCarousel, "chosen", null);
        var other = Widgets.Make(WidgetType.ViewCarousel, "other", null);
        chosen.MultiSelectable = other.MultiSelectable = true;
        var print = Widgets.Link(Widgets.Make(WidgetType.Button, "button", null), null);
        var url = Widgets.Link(Widgets.Make(WidgetType.CSVTable, "table", null), null);

        // Services can be set by name without a target. Setting the carousel for printViews keeps
        // it multi-selectable and turns the flag off on the other carousel.
        print.Service = TriggerAction.GetService("printViews");
        print.Model3dWidget = view;
        print.ViewCarouselWidget = chosen;
        print.RenderMode = RenderModeType.SolidOutline;
        url.Service = TriggerAction.GetService("openURL");
        var handler = SavedHandler(print);

        Assert.True(chosen.MultiSelectable);
        Assert.False(other.MultiSelectable);
        // printViews inputs are ordered view, carousel, render mode; the render mode has no widget
        // and is saved by its enum name.
        Assert.Equal(new[] { "ELY_DPS_view", "ELY_DPS_chosen", null }, handler["inputs"].Select(x => (string)x["widgetId"]));
        Assert.Equal("SolidOutline", (string)handler["inputs"][2]["data"]);
        print.Model3dWidget = null;
        print.ViewCarouselWidget = null;
        // Clearing the widgets empties every input's WidgetId in the in-memory handler. openURL on
        // a CSV table has one input that reads the table's selectedCellValue.
        Assert.Equal(new string[] { null, null, null }, print.Handler.Inputs.Select(x => x.WidgetId));
        Assert.Equal("ELY_DPS_table", url.Handler.Inputs.Single().WidgetId);
        Assert.Equal("selectedCellValue", url.Handler.Inputs.Single().Property);
    }

    [Fact]
    public void ReverseLinksBetweenViewAndPmiTableAndUniquePairs()
    {
        var formula = new Formula();
        var source = new AtDataSource(formula.Metadata);
        var view = Widgets.Make(WidgetType.Model3D, "view", source);
        var pmi = Widgets.Make(WidgetType.PMITable, "pmi", source);
        var table = Widgets.Make(WidgetType.CSVTable, "table", null);

        var forward = Widgets.Link(view, pmi);
        Assert.Equal(InputType.PropertyFocus, forward.Action.Args.Single(x => x.Name == "filterKey").InputType);
        Assert.True(forward.CanSelectReverseTriggerAction);
        Assert.True(forward.CanSetReverseTriggerAction);
        // Once the reverse link exists, neither side can set another reverse link, though both can
        // still select one; a CSV table has no reverse link to a view.
        var reverse = Widgets.Link(pmi, view);
        Assert.True(reverse.CanSelectReverseTriggerAction);
        Assert.False(reverse.CanSetReverseTriggerAction);
        Assert.False(forward.CanSetReverseTriggerAction);
        Assert.False(Widgets.Link(table, view).CanSelectReverseTriggerAction);

        // While the view to PMI link exists, a new link from the view does not offer the PMI
        // table. Removing that link from the relation and disposing it frees the pair and drops
        // its id from the saved JSON.
        var duplicate = Widgets.Link(view, null);
        Assert.DoesNotContain(pmi, duplicate.TargetWidgetCandidates.Select(x => x.Target));
        formula.Relation.TriggerActions.Remove(forward);
        forward.Dispose();
        Assert.Contains(pmi, duplicate.TargetWidgetCandidates.Select(x => x.Target));
        Assert.DoesNotContain(forward.Id, formula.ToJson());
    }

    [Fact]
    public void DeletingOrRetypingAWidgetClearsTheLinks()
    {
        var formula = new Formula();
        var enf = new AtDataSource(formula.Metadata);
        var bom = Widgets.Make(WidgetType.BoMTable, "bom", enf);
        var attributes = Widgets.Make(WidgetType.UserAttributeTable, "attributes", null);
        var table = Widgets.Make(WidgetType.CSVTable, "table", null);
        var view = Widgets.Make(WidgetType.Model3D, "view", enf);
        var first = Widgets.Link(bom, attributes);
        var second = Widgets.Link(table, view);

        // Retyping the target to a Button detaches it from the first link but keeps that link's
        // trigger. Disposing the CSV table clears both ends of its own link and leaves the first
        // link alone.
        attributes.DisplayType = WidgetType.Button;
        Assert.Same(bom, first.TriggerWidget);
        Assert.Null(first.TargetWidget);
        Assert.Same(view, second.TargetWidget);
        table.Dispose();
        Assert.Null(second.TriggerWidget);
        Assert.Null(second.TargetWidget);
        Assert.Same(bom, first.TriggerWidget);
    }
}
