/*
 * Checks that an AtWidget keeps its option, data model and appearances consistent as its display
 * type or data source changes. The first test retypes one widget through every WidgetType and
 * checks layout invariants after each step; the second follows the text field option through its
 * data source and trigger flag.
 */
using System;
using System.Linq;
using AtFormula;
using AtFormula.Metadata;
using Xunit;
using Formula = AtFormula.AtFormula;

public class WidgetTests
{
    [Fact]
    public void DisplayTypeBuildsTheMatchingOptionWithModelAndAppearances()
    {
        var formula = new Formula();
        // A new widget starts as a 3D model with PMI shown and the first view by name; its Id is
        // the placeholder name with a fixed prefix.
        var widget = new AtWidget(formula.Layout);
        Assert.Equal(WidgetType.Model3D, widget.DisplayType);
        Assert.True(widget.Model3dContents.ShowPmi);
        Assert.Equal(DefaultViewTypeOption.FirstViewByName, widget.Model3dContents.DefaultViewType);
        widget.PlaceholderName = "main";
        Assert.Equal("ELY_DPS_main", widget.Id);

        foreach (WidgetType displayType in Enum.GetValues(typeof(WidgetType)))
        {
            var old = widget.Option;
            var oldAppearance = widget.ReferAppearance();
            widget.DisplayType = displayType;

            Assert.Equal(displayType, widget.Option.DisplayType);
            Assert.Equal(widget.Option.Type, widget.Type);
            Assert.Equal(widget.Option.FormulaDataModelType, widget.ReferDataModel()?.Type);
            Assert.NotNull(widget.ReferAppearance());
            Assert.Equal(widget.Option is ITableWidgetOption && widget.Type == ActualWidgetType.Table, widget.ReferHeaderAppearance() != null);
            // The old appearance is removed only when the type really changed, since the loop also
            // passes the current type.
            if (old.DisplayType != displayType)
            {
                Assert.DoesNotContain(oldAppearance, formula.Layout.Appearances);
            }
            // Each widget owns one appearance plus one for a table header, and each DataModelId
            // owns one data model, so nothing leaks across retyping.
            Assert.Equal(formula.Layout.Widgets.Sum(w => w.AppearanceIds.Header == null ? 1 : 2), formula.Layout.Appearances.Count);
            Assert.Equal(formula.Layout.Widgets.Count(w => w.DataModelId != null), formula.Metadata.DataModels.Count);
        }
    }

    [Fact]
    public void TextFieldFollowsItsSourceAndTriggerActionFlag()
    {
        var formula = new Formula();
        var enf = new AtDataSource(formula.Metadata);
        var text = new AtDataSource(formula.Metadata) { Type = DataSourceType.Text };
        var widget = Widgets.Make(WidgetType.TextField, "text", null);
        // Without a source the text field starts with InitialTextOption. A Text source gives
        // PlainTextOption, a default-typed source gives ModelAttributeTextOption, and
        // ByTriggerAction gives ReactiveTextOption, which forces Editable off until the flag is
        // cleared.
        Assert.IsType<InitialTextOption>(widget.Option);
        widget.TextContents.Editable = true;

        widget.Option.DataSource = text;
        Assert.IsType<PlainTextOption>(widget.Option);
        Assert.Same(text, widget.Option.DataSource);
        widget.Option.DataSource = enf;
        Assert.IsType<ModelAttributeTextOption>(widget.Option);
        Assert.True(widget.TextContents.Editable);
        widget.ByTriggerAction = true;
        Assert.IsType<ReactiveTextOption>(widget.Option);
        Assert.False(widget.TextContents.Editable);
        widget.ByTriggerAction = false;
        Assert.IsType<ModelAttributeTextOption>(widget.Option);
        Assert.True(widget.TextContents.Editable);
    }
}
