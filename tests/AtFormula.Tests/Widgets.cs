/*
 * Make and Link build on AtFormula.Instance, so a formula must exist first; Link registers the new
 * link in the relation before it sets the trigger and target.
 */
using AtFormula;

/// <summary>
/// Builds widgets and links as a layout editor does.
/// </summary>
internal static class Widgets
{
    public static AtWidget Make(WidgetType displayType, string name, AtDataSource dataSource)
    {
        var widget = new AtWidget(AtFormula.AtFormula.Instance.Layout) { DisplayType = displayType, PlaceholderName = name };
        // A null source keeps the option's own default.
        if (dataSource != null)
        {
            widget.Option.DataSource = dataSource;
        }
        return widget;
    }

    public static TriggerAction Link(AtWidget trigger, AtWidget target)
    {
        var link = new TriggerAction(new AtHandler());
        AtFormula.AtFormula.Instance.Relation.TriggerActions.Add(link);
        link.TriggerWidget = trigger;
        link.TargetWidget = target;
        return link;
    }
}
