using System;
using AtFormula;

// Makes a formula with a data source, a 3D view and a CSV table, links the table to the view
// with a trigger action and saves it to the file named on the command line.
var formula = new AtFormula.AtFormula();
var model = new AtDataSource(formula.Metadata);
var csv = new AtDataSource(formula.Metadata) { Type = DataSourceType.CSV };

var view = new AtWidget(formula.Layout) { PlaceholderName = "view" };
view.Option.DataSource = model;
var table = new AtWidget(formula.Layout) { DisplayType = WidgetType.CSVTable, PlaceholderName = "parts" };
table.Option.DataSource = csv;

var link = new TriggerAction(new AtHandler());
formula.Relation.TriggerActions.Add(link);
link.TriggerWidget = table;
link.TargetWidget = view;
link.PropertyKey = "Part";

formula.Save(args[0]);
Console.WriteLine($"{link.Event.Name} -> {link.Action.Name} via {link.Service.Name}, saved to {args[0]}");
