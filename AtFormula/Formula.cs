/*
 * Builds option objects that link each widget to its shared widget info, data model, appearances
 * and type-specific contents, and decides which widgets may be the target of a trigger action.
 * TargetCandidateEvaluator recomputes IsCandidate whenever the trigger widget, event, service,
 * target option or target data source changes, and clears the action's target once it stops
 * qualifying. WidgetOption<T> keeps only Ids on the widget and resolves models and appearances
 * through AtFormula.Instance on every read. Subclasses attach their contents object to the widget
 * in the constructor and detach it in OnDispose before base disposal. PMIFilterOption turns
 * per-category flags into anchored "^name$" entries of a priority filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using Reactive.Bindings.Extensions;
using AtFormula.Metadata;
using AtFormula.Interactions;
using AtFormula.Utilities;

// Keep this file free of anything depending on GUI.

namespace AtFormula
{
  /// <summary>
  /// Tracks one possible target widget for one trigger action and keeps IsCandidate current for as
  /// long as its subscriptions live in CompositeDisposable.
  /// </summary>
  public class TargetCandidateEvaluator : AtFormulaBase
  {
    /// <summary>
    /// ObserveProperty with true pushes the current value at subscription, so Evaluate already runs
    /// several times during construction.
    /// </summary>
    public TargetCandidateEvaluator(TriggerAction triggerAction, AtWidget target)
    {
      _parent = triggerAction;
      _target = target;
      //  Handle when TriggerWidget has been changed
      Observable
        .Merge(
          _parent.ObserveProperty(x => x.TriggerWidget, true).Select(_ => Unit.Default),
          _parent.ObserveProperty(x => x.Event, true).Select(_ => Unit.Default),
          _parent.ObserveProperty(x => x.Service, true).Select(_ => Unit.Default),
          _target.ObserveProperty(x => x.Option, true).Select(_ => Unit.Default),
          Interaction<DataSourceChanged>().Where(x => x.Item == target).Select(_ => Unit.Default)
          )
        .Subscribe(_ =>
        {
          IsCandidate = Evaluate();
          // If this target is the one currently chosen and has become invalid, the choice is
          // cleared so the action never keeps a target that fails Evaluate.
          if (!IsCandidate && target == triggerAction.TargetWidget)
          {
            triggerAction.TargetWidget = null;
          }
        })
        .AddTo(CompositeDisposable);
      // Reacts to deletion of any TriggerAction, not only the parent, because uniqueness of
      // trigger/target pairs depends on all actions.
      Interaction<Deleted>()
        .Where(x => x.Item is TriggerAction)
        .Subscribe(x =>
        {
          // Passing the deleted action lets the uniqueness check ignore its handler, so a pair
          // that was only a duplicate of the deleted action becomes available again.
          IsCandidate = Evaluate(x.Item as TriggerAction);
          if (!IsCandidate && target == triggerAction.TargetWidget)
          {
            // A deleted trigger action may have been referring the target.
            triggerAction.TargetWidget = null;
          }
        })
        .AddTo(CompositeDisposable);
      IsCandidate = Evaluate();
    }

    public AtWidget Target => _target;

    public bool IsCandidate
    {
      get { return _isCandidate; }
      set { Set(ref _isCandidate, value); }
    }

    /// <summary>
    /// Rejects in order: no option info, self-reference, missing Id, duplicate pair, mismatched
    /// data source pair; otherwise succeeds if any target action's arguments match the event,
    /// optionally through a substituted service.
    /// </summary>
    private bool Evaluate(TriggerAction ignoreTAForUniqCheck = null)
    {
      var widgetInfo = _target.Option?.Info;
      if (widgetInfo == null)
      {
        // Target widget doesn't have option. Should not be candidate.
        return false;
      }

      if (_parent.TriggerWidget == _target)
      {
        // Should not be self-referring.
        return false;
      }

      // special case configuration
      ServiceInfo service = null;
      // BoM table to user attribute table, and CSV table to 3D model, match arguments through a
      // named service instead of the event alone; the service is chosen here but used only in the
      // final match.
      if (_parent.IsWdgtDispType(_parent.TriggerWidget, WidgetType.BoMTable)
        && _parent.IsWdgtDispType(_target, WidgetType.UserAttributeTable))
      {
        service = TriggerAction.GetService("getObjectValue");
      }
      else if (_parent.TriggerWidget?.DisplayType == WidgetType.CSVTable
        && _target.DisplayType == WidgetType.Model3D)
      {
        service = TriggerAction.GetService("keyAndValueToObject");
      }

      // A target without an Id cannot be referenced by the action, so it is never a candidate.
      if (_target.Id == null)
      {
        return false;
      }

      // The duplicate-pair check is skipped while AtFormula.Instance.LoadingFormula is set, and
      // also when no Relation exists yet.
      if (!AtFormula.Instance.LoadingFormula
        && AtFormula.Instance.Relation != null
        && AtFormula.Instance.Relation.IsNotUniqueTriggerActionPair(_parent.Handler, _parent.TriggerWidget, _target, ignoreTAForUniqCheck?.Handler))
      {
        return false;
      }

      // Needs a trigger widget; with none chosen, data source compatibility is not checked and
      // evaluation continues.
      if (AtFormula.Instance.Relation != null
        && _parent.TriggerWidget != null
        && AtFormula.Instance.Relation.IsNotSameDataSourcePair(_parent.TriggerWidget, _target))
      {
        return false;
      }

      // special case configuration
      if (service == null)
      {
        // Only when no special service applies: a CSV table triggering another CSV table on
        // onSelectedItemChanged is accepted without matching actions; the same widget was already
        // rejected above.
        if (_parent.Event?.Name == "onSelectedItemChanged"
          && _parent.IsWdgtDispType(_parent.TriggerWidget, WidgetType.CSVTable)
          && _parent.IsWdgtDispType(_target, WidgetType.CSVTable))
        {
          // Allow onSelectedItemChanged "self"-referring
          return true;
        }

       }

      // An empty Actions list yields false, so a widget type without actions is never a candidate.
      return widgetInfo.Actions.Any(x => TriggerAction.MatchArgsType(_parent.Event, service, x));
    }

    private TriggerAction _parent;
    private AtWidget _target;
    private bool _isCandidate;
  }

  /// <summary>
  /// Base for all widget options; T supplies the static description of the widget type, shared
  /// through _info.
  /// </summary>
  public abstract class WidgetOption<T> : AtFormulaBase, IWidgetOption where T : WidgetInfo, new()
  {
    protected AtWidget _widget;

    public WidgetType DisplayType => _info.DisplayType;

    public IEnumerable<DataSourceType> AcceptableDataSourceType => _info.DataSourceTypes;

    public ActualWidgetType Type => _info.Type;

    public DataType? FormulaDataModelType => _info.DataModelType;

    public AtWidget Widget => _widget;

    public WidgetInfo Info => _info;

    /// <summary>
    /// _widget must be set first because DataModel, Appearance and HeaderAppearance all resolve
    /// through Ids stored on the widget.
    /// </summary>
    public WidgetOption(AtWidget widget)
    {
      _widget = widget;
      _widget.Type = _info.Type;

      // DataModel
      if (Info.DataModelType != null)
      {
        // An existing model found by the widget's DataModelId is reused and only retyped; a new
        // one is created only when the lookup fails.
        if (DataModel == null)
        {
          // The DataModel setter stores just the new model's Id on the widget; later reads go back
          // through FindDataModelById.
          DataModel = new AtDataModel(AtFormula.Instance.Metadata) { Type = Info.DataModelType.Value };
        }
        else
        {
          DataModel.Type = Info.DataModelType.Value;
        }

        // When any data source changes type to one this widget does not accept, and it is the
        // widget's current source, the widget drops it.
        AtFormula._interaction
          .OfType<TypeChanged>()
          .Select(x => x.Item as AtDataSource)
          .Where(x => x != null && x == DataSource && !Info.DataSourceTypes.Contains(x.Type))
          .Subscribe(x =>
          {
            DataSource = null;
          })
          .AddTo(CompositeDisposable);

        // Relays changes of the model's DataSource as this option's DataSource property change.
        DataModel.ObserveProperty(x => x.DataSource, true)
          .Subscribe(_ =>
          {
            OnPropertyChanged("DataSource");
          })
          .AddTo(CompositeDisposable);
      }
      else
      {
        // Widget types without a data model type get their DataModelId cleared.
        DataModel = null;
      }

      // Appearance
      Appearance = Appearance ?? Info.CreateDefaultAppearance();
      // Only table-type widgets get a header appearance.
      if (_info.Type == ActualWidgetType.Table)
      {
        HeaderAppearance = HeaderAppearance ?? Info.CreateDefaultHeaderAppearance();
      }
    }

    /// <summary>
    /// Disposes owned model and appearances and clears their Ids on the widget before base disposal
    /// releases subscriptions.
    /// </summary>
    protected override void OnDispose()
    {
      DataModel?.Dispose();
      DataModel = null;
      Appearance?.Dispose();
      Appearance = null;
      HeaderAppearance?.Dispose();
      HeaderAppearance = null;

      base.OnDispose();
    }

    private AtDataModel DataModel
    {
      get { return AtFormula.Instance.Metadata.FindDataModelById(Widget.DataModelId); }
      set { Widget.DataModelId = value?.Id; }
    }

    public AtAppearance Appearance
    {
      get { return AtFormula.Instance.Layout.FindAppearanceById(Widget.AppearanceIds.Base); }
      private set { Widget.AppearanceIds.Base = value?.Id; }
    }

    public AtAppearance HeaderAppearance
    {
      get { return AtFormula.Instance.Layout.FindAppearanceById(Widget.AppearanceIds.Header); }
      private set { Widget.AppearanceIds.Header = value?.Id; }
    }

    /// <summary>
    /// Reading yields null when the widget has no data model.
    /// </summary>
    public AtDataSource DataSource
    {
      get { return DataModel?.DataSource; }
      set
      {
        var dataModel = AtFormula.Instance.Metadata.FindDataModelById(Widget.DataModelId);
        // Silently ignored for widget types without a data model type or when the model Id no
        // longer resolves.
        if (!Info.DataModelType.HasValue || dataModel == null)
        {
          return;
        }

        var oldDataSource = dataModel.DataSource;

        // Assign only accepted DataSource Type
        if (Info.DataSourceTypes.Any(x => x == value?.Type))
        {
          dataModel.DataSource = value;
        }
        else
        {
          dataModel.DataSource = null;
        }

        OnPropertyChanged("DataSource");

        // DataSource => Widget
        AtFormula._interaction.OnNext(new DataSourceChanged(Widget, dataModel.DataSource, oldDataSource));
      }
    }

    /// <summary>
    /// Static field of a generic class, so there is one instance per closed type, created once and
    /// shared by all options of that type.
    /// </summary>
    protected static WidgetInfo _info = new T();
  }

  /// <summary>
  /// Adds column and filter editing on top of WidgetOption for table-type widgets.
  /// </summary>
  public class TableWidgetOption<T> : WidgetOption<T>, ITableWidgetOption where T : WidgetInfo, new()
  {
    public TableWidgetOption(AtWidget widget) : base(widget)
    {
      // Reuses contents already on the widget, else starts empty.
      TableContents = widget.TableContents ?? new AtWidget.TableContents_();
      // widget.Type was set from _info in the base constructor; carousel widgets do not get the
      // contents written back to the widget.
      if (widget.Type != ActualWidgetType.Carousel)
      {
        widget.TableContents = TableContents;
      }
    }

    protected override void OnDispose()
    {
      Widget.TableContents = null;
      base.OnDispose();
    }

    protected AtWidget.TableContents_ TableContents { get; }

    public ObservableCollection<AtWidget.Column> Columns
    {
      get { return TableContents.Columns; }
    }

    public ObservableCollection<AtDataModel.Filter> Filters => _widget.ReferDataModel().Filters;

    /// <summary>
    /// Passes Widget.TableContents to the column constructor and keeps no reference to the new
    /// column.
    /// </summary>
    public void AddColumn()
    {
      new AtWidget.Column(Widget.TableContents);
    }

    public void DeleteColumn(AtWidget.Column column)
    {
      column?.Dispose();
    }

    /// <summary>
    /// Moves a column one step and clamps to the list bounds, returning the resulting index: with 3
    /// columns, moving index 0 up gives -1, clamped to 0, so nothing moves and 0 is returned; index
    /// 2 down gives 3, clamped to 2.
    /// </summary>
    public int MoveColumn(AtWidget.Column column, bool up)
    {
      var columns = Widget.TableContents.Columns;
      var index = columns.IndexOf(column);
      var newIndex = index + (up ? -1 : 1);
      if (newIndex < 0)
      {
        newIndex = 0;
      }
      if (newIndex > columns.Count - 1)
      {
        newIndex = columns.Count - 1;
      }
      if (index != newIndex)
      {
        columns.Move(index, newIndex);
      }
      return newIndex;
    }

    public void AddFilter()
    {
      // New filters start with an empty-string argument.
      _widget.ReferDataModel().Filters.Add(new AtDataModel.Filter(""));
    }

    /// <summary>
    /// A null filter is ignored; otherwise it is removed from the data model before being disposed.
    /// </summary>
    public void DeleteFilter(AtDataModel.Filter filter)
    {
      if (filter == null)
      {
        return;
      }
      _widget.ReferDataModel().Filters.Remove(filter);
      filter.Dispose();
    }
  }

  public class TextFilterWidgetOption<T> : WidgetOption<T>, ITextFilterWidgetOption where T : WidgetInfo, new()
  {
    public TextFilterWidgetOption(AtWidget widget) : base(widget) { }
  }

  public class TextWidgetOption<T> : WidgetOption<T>, ITextWidgetOption where T : WidgetInfo, new()
  {
    public TextWidgetOption(AtWidget widget) : base(widget)
    {
      // New text contents start read-only; existing contents keep their Editable value.
      TextContents = widget.TextContents ?? new AtWidget.TextContents_() { Editable = false };
      widget.TextContents = TextContents;
    }

    private AtWidget.TextContents_ TextContents { get; }

    protected override void OnDispose()
    {
      Widget.TextContents = null;
      base.OnDispose();
    }
  }

  public class Model3dOption : WidgetOption<Model3dInfo>
  {
    public Model3dOption(AtWidget widget) : base(widget)
    {
      // New 3D contents show PMI and start from the first view by name; existing contents are kept
      // as loaded.
      Model3dContents = widget.Model3dContents ?? new AtWidget.Model3dContents_() { ShowPmi = true, DefaultViewType = DefaultViewTypeOption.FirstViewByName };
      widget.Model3dContents = Model3dContents;
    }

    public AtWidget.Model3dContents_ Model3dContents { get; }

    protected override void OnDispose()
    {
      Widget.Model3dContents = null;
      base.OnDispose();
    }
  }

  public class ViewCarouselOption : TableWidgetOption<ViewCarouselInfo>
  {
    public ViewCarouselOption(AtWidget widget) : base(widget) { }
  }

  public class TextFilterOption : WidgetOption<TextFilterInfo>
  {
    public TextFilterOption(AtWidget widget) : base(widget) { }
  }

  public class ButtonOption : WidgetOption<ButtonInfo>
  {
    /// <summary>
    /// Placeholder label assigned when a button has none.
    /// </summary>
    public const string ButtonLabelKey = "Enter button label here";

    public ButtonOption(AtWidget widget) : base(widget)
    {
      ButtonContents = widget.ButtonContents ?? new AtWidget.ButtonContents_();
      widget.ButtonContents = ButtonContents;
      // Applies to loaded contents too, so a button never ends up with a null label.
      if (ButtonContents.ButtonLabel == null)
      {
        ButtonContents.ButtonLabel = ButtonLabelKey;
      }
    }

    public AtWidget.ButtonContents_ ButtonContents { get; }

    protected override void OnDispose()
    {
      Widget.ButtonContents = null;
      base.OnDispose();
    }
  }

  public class BoMTableOption : TableWidgetOption<BoMTableInfo>
  {
    public BoMTableOption(AtWidget widget) : base(widget) { }
  }

  public class CSVTableOption : TableWidgetOption<CSVTableInfo>
  {
    public CSVTableOption(AtWidget widget) : base(widget) { }

    /// <summary>
    /// The getter returns true only for a filter whose single path and single filter string are
    /// both empty; anything else, including null, reads as false.
    /// </summary>
    private bool HasEmptyTableFilterClearFilteringFilter(AtDataModel.Filter filter)
    {
      if (filter == null)
      {
        return false;
      }
      if (filter.FilterPaths.Count() != 1 || filter.FilterPaths.First() != "")
      {
        return false;
      }
      if (filter.FilterStrings.Count() != 1 || filter.FilterStrings.First() != "")
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The flag has no field of its own; it is stored as the table's ClearFilteringFilter, and
    /// false stores null.
    /// </summary>
    public bool IsShowEmptyTableAtStartup
    {
      set
      {
        AtDataModel.Filter filter = null;
        if (value)
        {
          filter = new AtDataModel.Filter("");
          filter.FilterString = "";
        }
        TableContents.ClearFilteringFilter = filter;
      }
      get { return HasEmptyTableFilterClearFilteringFilter(TableContents.ClearFilteringFilter); }
    }
  }

  public class PMITableOption : TableWidgetOption<PMITableInfo>
  {
    public PMIFilterOption PmiFilter;

    public PMITableOption(AtWidget widget) : base(widget)
    {
      // Looks the model up in the metadata list by the widget's DataModelId and hands it to the
      // PMI filter.
      var dataModel = AtFormula.Instance.Metadata.DataModels.ToList().Find(d => d.Id == widget.DataModelId);
      PmiFilter = new PMIFilterOption(dataModel);
    }
  }

  /// <summary>
  /// Exposes one boolean per PMI category, each backed by an anchored entry in the data model's
  /// priority filter.
  /// </summary>
  public class PMIFilterOption : AtFormulaBase
  {
    public const string KeyFilterObjectKey = "type";
    /// <summary>
    /// Category names used inside the filter strings; every PMIType used by the flags must have an
    /// entry, or the indexer throws.
    /// </summary>
    private static readonly Dictionary<PMIType, string> _enumToSnake = new Dictionary<PMIType, string>
        {
            { PMIType.Note, "note" },
            { PMIType.Dimension, "dimension" },
            { PMIType.Datum, "datum" },
            { PMIType.DatumTarget, "datum_target" },
            { PMIType.GDT, "gdt" },
            { PMIType.Roughness, "roughness" },
            { PMIType.BoC, "boc" },
            { PMIType.LineWeld, "line_weld" },
            { PMIType.SpotWeld, "spot_weld" },
            { PMIType.Locator, "locator" },
            { PMIType.Other, "other" }
        };

    /// <summary>
    /// An existing priority filter keeps its saved selection; only a newly created filter, keyed
    /// "type", starts with every category enabled.
    /// </summary>
    public PMIFilterOption(AtDataModel dataModel)
    {
      Filter = dataModel.Filters.ToList().Find(x => x.IsPriorityFilter);
      if (Filter == null)
      {
        Filter = new AtDataModel.Filter(KeyFilterObjectKey)
        {
          IsPriorityFilter = true
        };
        dataModel.Filters.Add(Filter);
        ContainNote = true;
        ContainDimension = true;
        ContainDatum = true;
        ContainDatumTarget = true;
        ContainGDT = true;
        ContainRoughness = true;
        ContainBoC = true;
        ContainLineWeld = true;
        ContainSpotWeld = true;
        ContainLocator = true;
        ContainOther = true;
      }
    }

    public AtDataModel.Filter Filter { get; private set; }

    private string GetFilterStringForType(PMIType pmiType)
    {
      // Example: PMIType.LineWeld gives "^line_weld$".
      return "^" + _enumToSnake[pmiType] + "$";
    }

    private bool Contains(PMIType pmiType) => Filter.Contains(GetFilterStringForType(pmiType));

    private void SetContents(PMIType pmiType, bool contain)
    {
      if (contain)
      {
        Filter.Add(GetFilterStringForType(pmiType));
      }
      else
      {
        Filter.Remove(GetFilterStringForType(pmiType));
      }
    }

    public bool ContainNote
    {
      get { return Contains(PMIType.Note); }
      set { SetContents(PMIType.Note, value); }
    }

    public bool ContainDimension
    {
      get { return Contains(PMIType.Dimension); }
      set { SetContents(PMIType.Dimension, value); }
    }

    public bool ContainDatum
    {
      get { return Contains(PMIType.Datum); }
      set { SetContents(PMIType.Datum, value); }
    }

    public bool ContainDatumTarget
    {
      get { return Contains(PMIType.DatumTarget); }
      set { SetContents(PMIType.DatumTarget, value); }
    }

    public bool ContainGDT
    {
      get { return Contains(PMIType.GDT); }
      set { SetContents(PMIType.GDT, value); }
    }

    public bool ContainRoughness
    {
      get { return Contains(PMIType.Roughness); }
      set { SetContents(PMIType.Roughness, value); }
    }

    public bool ContainBoC
    {
      get { return Contains(PMIType.BoC); }
      set { SetContents(PMIType.BoC, value); }
    }

    public bool ContainLineWeld
    {
      get { return Contains(PMIType.LineWeld); }
      set { SetContents(PMIType.LineWeld, value); }
    }

    public bool ContainSpotWeld
    {
      get { return Contains(PMIType.SpotWeld); }
      set { SetContents(PMIType.SpotWeld, value); }
    }

    public bool ContainLocator
    {
      get { return Contains(PMIType.Locator); }
      set { SetContents(PMIType.Locator, value); }
    }

    public bool ContainOther
    {
      get { return Contains(PMIType.Other); }
      set
      {
        // Besides "^other$", the Other flag adds or removes five more type names; the getter
        // checks only "^other$".
        SetContents(PMIType.Other, value);

        if (value)
        {
          //possible = free_symbol_pmi, graphic_data_pmi, mock_pmi, balloon_stack, not_supported
          Filter.Add("^free_symbol_pmi$");
          Filter.Add("^graphic_data_pmi$");
          Filter.Add("^mock_pmi$");
          Filter.Add("^balloon_stack$");
          Filter.Add("^not_supported$");
        }
        else
        {
          Filter.Remove("^free_symbol_pmi$");
          Filter.Remove("^graphic_data_pmi$");
          Filter.Remove("^mock_pmi$");
          Filter.Remove("^balloon_stack$");
          Filter.Remove("^not_supported$");
        }
      }
    }

    /// <summary>
    /// Returns the enabled categories in a fixed order, the same order as the flags are declared.
    /// </summary>
    public PMIType[] GetPMITypes()
    {
      var pmiTypesList = new List<PMIType>();

      if (ContainNote)
      {
        pmiTypesList.Add(PMIType.Note);
      }
      if (ContainDimension)
      {
        pmiTypesList.Add(PMIType.Dimension);
      }
      if (ContainDatum)
      {
        pmiTypesList.Add(PMIType.Datum);
      }
      if (ContainDatumTarget)
      {
        pmiTypesList.Add(PMIType.DatumTarget);
      }
      if (ContainGDT)
      {
        pmiTypesList.Add(PMIType.GDT);
      }
      if (ContainRoughness)
      {
        pmiTypesList.Add(PMIType.Roughness);
      }
      if (ContainBoC)
      {
        pmiTypesList.Add(PMIType.BoC);
      }
      if (ContainLineWeld)
      {
        pmiTypesList.Add(PMIType.LineWeld);
      }
      if (ContainSpotWeld)
      {
        pmiTypesList.Add(PMIType.SpotWeld);
      }
      if (ContainLocator)
      {
        pmiTypesList.Add(PMIType.Locator);
      }
      if (ContainOther)
      {
        pmiTypesList.Add(PMIType.Other);
      }

      return pmiTypesList.ToArray();
    }

    /// <summary>
    /// Property keys available for the currently enabled categories.
    /// </summary>
    public IEnumerable<PMIPropertyKey> ApplicablePropertyKeys => PMIPropertyKeyMap.GetApplicableKeys(GetPMITypes());
  }

  /// <summary>
  /// Table of key/value attributes that always ends up with a "key" column and a "value" column.
  /// </summary>
  public class UserAttributeTableOption : TableWidgetOption<UserAttributeTableInfo>
  {
    public const string KeyColumnObjectKey = "key";
    public const string ValueColumnObjectKey = "value";

    /// <summary>
    /// The base constructor has already set widget.TableContents for this type, so columns are
    /// added to that object.
    /// </summary>
    public UserAttributeTableOption(AtWidget widget) : base(widget)
    {
      // Add default key/value columns
      if (KeyColumn == null)
      {
        new AtWidget.Column(widget.TableContents)
        {
          ObjectKey = KeyColumnObjectKey
        };
      }
      if (ValueColumn == null)
      {
        new AtWidget.Column(widget.TableContents)
        {
          ObjectKey = ValueColumnObjectKey
        };
      }
    }

    /// <summary>
    /// First column whose ObjectKey is "key", or null.
    /// </summary>
    public AtWidget.Column KeyColumn
    {
      get { return Widget.TableContents.Columns.FirstOrDefault(x => x.ObjectKey == KeyColumnObjectKey); }
    }

    public AtWidget.Column ValueColumn
    {
      get { return Widget.TableContents.Columns.FirstOrDefault(x => x.ObjectKey == ValueColumnObjectKey); }
    }
  }

  public class InitialTextOption : TextWidgetOption<InitialTextInfo>
  {
    public InitialTextOption(AtWidget widget) : base(widget) { }
  }

  public class PlainTextOption : TextWidgetOption<PlainTextInfo>
  {
    public PlainTextOption(AtWidget widget) : base(widget) { }
  }

  /// <summary>
  /// One ObjectKey field holds either a system or a user property key, chosen by PropertyType; each
  /// view returns null for the other type.
  /// </summary>
  public class ModelAttributeTextOption : TextWidgetOption<ModelAttributeTextInfo>
  {
    /// <summary>
    /// Last user key set through PropertyKeyAsUserProperty, restored when switching back from
    /// system to user.
    /// </summary>
    private string _propertyKeyAsUserPropertyKeep;

    public ModelAttributeTextOption(AtWidget widget) : base(widget)
    {
      // Both views derive from ObjectKey and PropertyType, so a change in either raises changes
      // for all dependent properties.
      Widget.TextContents.ObserveProperty(x => x.ObjectKey, true)
        .Subscribe(_ =>
        {
          OnPropertyChanged("PropertyKeyAsSystemProperty");
          OnPropertyChanged("PropertyKeyAsUserProperty");
        })
        .AddTo(CompositeDisposable);
      Widget.TextContents.ObserveProperty(x => x.PropertyType, true)
        .Subscribe(_ =>
        {
          OnPropertyChanged("PropertyType");
          OnPropertyChanged("PropertyKeyAsSystemProperty");
          OnPropertyChanged("PropertyKeyAsUserProperty");
        })
        .AddTo(CompositeDisposable);
    }

    public string PropertyKeyAsSystemProperty
    {
      get
      {
        if (PropertyType != PropertyType.system)
        {
          return null;
        }
        return Widget.TextContents.ObjectKey;
      }
      set
      {
        // A non-empty value selects system, an empty one selects user. Example: user key "Mass"
        // was kept; setting "name" switches to system with ObjectKey "name"; setting "" switches
        // to user and restores "Mass".
        PropertyType targetType = string.IsNullOrEmpty(value) ? PropertyType.user : PropertyType.system;
        if (targetType != PropertyType)
        {
          PropertyType = targetType;
          if (targetType == PropertyType.user)
          {
            // Restore property name as a user property once.
            Widget.TextContents.ObjectKey = _propertyKeyAsUserPropertyKeep;
          }
        }
        // After switching to user, ObjectKey keeps the restored user key and the empty value is
        // not written.
        if (PropertyType == PropertyType.system)
        {
          Widget.TextContents.ObjectKey = value;
        }
      }
    }

    public string PropertyKeyAsUserProperty
    {
      get
      {
        if (PropertyType != PropertyType.user)
        {
          return null;
        }
        return Widget.TextContents.ObjectKey;
      }
      set
      {
        // Ignored unless the type is already user, so the kept key changes only for user
        // properties.
        if (PropertyType == PropertyType.user)
        {
          Widget.TextContents.ObjectKey = value;
          _propertyKeyAsUserPropertyKeep = value;
        }
      }
    }

    public PropertyType PropertyType
    {
      get { return Widget.TextContents.PropertyType; }
      set { Widget.TextContents.PropertyType = value; }
    }
  }

  public class ReactiveTextOption : TextWidgetOption<ReactiveTextInfo>
  {
    public ReactiveTextOption(AtWidget widget) : base(widget)
    {
      // Forces read-only even for contents loaded with Editable set.
      widget.TextContents.Editable = false;
    }
  }

  /// <summary>
  /// Attaches stub contents to the widget and lets subclasses set defaults only for newly created
  /// contents.
  /// </summary>
  public class CvWidgetOption<T> : WidgetOption<T>, ICvWidgetOption where T : WidgetInfo, new()
  {
    public CvWidgetOption(AtWidget widget) : base(widget)
    {
      if (widget.CvStubContents == null)
      {
        CvStubContents = widget.CvStubContents = new AtWidget.CvStubContents_();
        // Called only when the widget had no contents, so subclass defaults never overwrite loaded
        // values; being virtual, it runs before the subclass constructor body.
        OnInitContents();
      }
      else
      {
        CvStubContents = widget.CvStubContents;
      }
    }

    public AtWidget.CvStubContents_ CvStubContents { get; }

    protected virtual void OnInitContents()
    {
    }

    protected override void OnDispose()
    {
      Widget.CvStubContents = null;
      base.OnDispose();
    }
  }

  public class CvDiffSummariesOption : CvWidgetOption<CvDiffSummariesInfo>
  {
    public CvDiffSummariesOption(AtWidget widget) : base(widget)
    {
    }

    /// <summary>
    /// Newly created diff summaries show pass/fail and the geometry, PMI and attribute counts.
    /// </summary>
    protected override void OnInitContents()
    {
      CvStubContents.IsPassFailShown = true;
      CvStubContents.IsNumGeometryShown = true;
      CvStubContents.IsNumPMIShown = true;
      CvStubContents.IsNumAttributesShown = true;
    }
  }
}
