/*
 * Defines a layout widget that is stored with Newtonsoft.Json and keeps its content settings in
 * nested observable sections for text, tables, buttons, the 3D view and the Cv controls. A widget
 * registers itself in its AtLayout. Its behaviour object, Option, is built by the first entry of a
 * static factory list that matches either the widget itself or a display type plus a derived data
 * type. Deserialization hooks migrate data written by older format versions and then wire reactive
 * subscriptions. Those subscriptions rebuild Option and TextContents when Type, ByTriggerAction,
 * the placeholder name or the data source changes. Property values are addressed by object keys of
 * the form properties.<type>.<property>.value, which Column writes out as a path array.
 */
using FirstFloor.ModernUI.Presentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Reactive.Bindings.Extensions;
using AtFormula.Interactions;
using AtFormula.Metadata;
using AtFormula.Utilities;
namespace AtFormula
{
    public class AtWidget : AtFormulaBase
    {
        #region Constant
        /// <summary>
        /// Ordered list that pairs each option Info type with a constructor for its Option.
        /// ResetOption and CreateWidgetOption both take the first entry whose IsCorrespond accepts,
        /// so when two entries could match, the one listed earlier wins.
        /// </summary>
        private static readonly List<IWidgetOptionFactory> _factories = new List<IWidgetOptionFactory>
        {
            new WidgetOptionFactory<Model3dInfo        , Model3dOption>(w => new Model3dOption(w)),
            new WidgetOptionFactory<ViewCarouselInfo   , ViewCarouselOption>(w => new ViewCarouselOption(w)),
            new WidgetOptionFactory<TextFilterInfo     , TextFilterOption>(w => new TextFilterOption(w)),
            new WidgetOptionFactory<BoMTableInfo       , BoMTableOption>(w => new BoMTableOption(w)),
            new WidgetOptionFactory<CSVTableInfo       , CSVTableOption>(w => new CSVTableOption(w)),
            new WidgetOptionFactory<UserAttributeTableInfo, UserAttributeTableOption>(w => new UserAttributeTableOption(w)),
            new WidgetOptionFactory<InitialTextInfo    , InitialTextOption>(w => new InitialTextOption(w)),
            new WidgetOptionFactory<PlainTextInfo      , PlainTextOption>(w => new PlainTextOption(w)),
            new WidgetOptionFactory<ModelAttributeTextInfo, ModelAttributeTextOption>(w => new ModelAttributeTextOption(w)),
            new WidgetOptionFactory<ReactiveTextInfo   , ReactiveTextOption>(w => new ReactiveTextOption(w)),
            new WidgetOptionFactory<PMITableInfo       , PMITableOption>(w => new PMITableOption(w)),
            new WidgetOptionFactory<ButtonInfo         , ButtonOption>(w => new ButtonOption(w)),
            new WidgetOptionFactory<CvDiffSummariesInfo, CvDiffSummariesOption>(w => new CvDiffSummariesOption(w)),
            new WidgetOptionFactory<CvDetailListInfo   , CvDetailListOption>(w => new CvDetailListOption(w)),
            new WidgetOptionFactory<CvAssemblyTreeInfo , CvAssemblyTreeOption>(w => new CvAssemblyTreeOption(w)),
            new WidgetOptionFactory<CvPropertyTableInfo, CvPropertyTableOption>(w => new CvPropertyTableOption(w)),
            new WidgetOptionFactory<Cv3DViewInfo       , Cv3DViewOption>(w => new Cv3DViewOption(w)),
            new WidgetOptionFactory<CvColorBarInfo     , CvColorBarOption>(w => new CvColorBarOption(w)),
            new WidgetOptionFactory<CvComponentSummaryInfo, CvComponentSummaryOption>(w => new CvComponentSummaryOption(w)),
            new WidgetOptionFactory<CvTypeSummaryInfo  , CvTypeSummaryOption>(w => new CvTypeSummaryOption(w)),
            new WidgetOptionFactory<CvCadInfoInfo      , CvCadInfoOption>(w => new CvCadInfoOption(w)),
            new WidgetOptionFactory<CvExecPropertyInfo , CvExecPropertyOption>(w => new CvExecPropertyOption(w)),
            new WidgetOptionFactory<CvValidationSettingInfo     , CvValidationSettingOption>(w => new CvValidationSettingOption(w)),
        };

        /// <summary>
        /// The two property kinds that can appear as the second part of an object key.
        /// </summary>
        private static readonly String SystemPropertyType = "system";
        private static readonly String UserPropertyType = "user";
        private static readonly String SubKeyInObjectKey_Properties = "properties";
        private static readonly String SubKeyInObjectKey_Value = "value";
        /// <summary>
        /// Splits a property object key. For "properties.user.Weight.value", group 1 is "user" and
        /// group 2 is "Weight". The lazy first group stops at the first dot, so
        /// "properties.system.a.b.value" gives "system" and "a.b". The pattern is anchored only at
        /// the start.
        /// </summary>
        private static readonly String RegexPattern = "^properties\\.(.+?)\\.(.*)\\.value";
        #endregion Constant

        #region Inner Class
        /// <summary>
        /// Holds the ids of the base and header appearances; replacing an id disposes the
        /// appearance the outgoing id pointed to.
        /// </summary>
        public class AppearanceIds_ : NotifyPropertyChanged
        {
            #region Field
            private String _base;
            private String _header;
            #endregion Field

            #region Property
            public String Base {
                get { return _base; }
                set {
                    DisposeOldAppearance(_base, value);
                    Set(ref _base, value);
                }
            }
            public String Header {
                get { return _header; }
                set {
                    DisposeOldAppearance(_header, value);
                    Set(ref _header, value);
                }
            }
            #endregion Property

            /// <summary>
            /// Looks up the outgoing id on the global layout and disposes that appearance only when
            /// the id actually changes, so assigning the same id again keeps it alive. The setters
            /// call this before Set, while the field still holds the old id.
            /// </summary>
            private void DisposeOldAppearance(string appearanceIdOld, string appearanceIdNew)
            {
                var appearance = AtFormula.Instance.Layout.FindAppearanceById(appearanceIdOld);
                if (appearance != null && appearanceIdNew != appearanceIdOld)
                {
                    appearance.Dispose();
                }
            }
        }

        /// <summary>
        /// Text field settings. ResetTextContents replaces the whole instance and carries only
        /// Editable across.
        /// </summary>
        public class TextContents_ : NotifyPropertyChanged
        {
            #region Field
            private String _objectKey;
            private PropertyType _propertyType;
            private String _alternateText;
            private bool _editable;
            #endregion Field

            #region Property
            public String ObjectKey {
                get { return _objectKey; }
                set { Set(ref _objectKey, value); }
            }
            /// <summary>
            /// Serialized under the JSON name attributeType rather than the property name.
            /// </summary>
            [JsonProperty("attributeType")]
            public PropertyType PropertyType {
                get { return _propertyType; }
                set { Set(ref _propertyType, value); }
            }
            public String AlternateText {
                get { return _alternateText; }
                set { Set(ref _alternateText, value); }
            }
            [JsonProperty("editable")]
            public bool Editable
            {
                get { return _editable; }
                set { Set(ref _editable, value); }
            }
            #endregion Property
        }

        /// <summary>
        /// Table settings. Columns point back to their owner through Column._tableContents.
        /// </summary>
        public class TableContents_ : NotifyPropertyChanged
        {
            #region Field
            private AtDataModel.Filter _ClearFilteringFilter;
            #endregion Field

            #region Property
            /// <summary>
            /// After Json.NET fills Columns, this points each column back at this table, so
            /// Column.OnDispose and Column.TableContents can reach the owner.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized(StreamingContext context) { Columns.ToList().ForEach(x => { x._tableContents = this; }); }
            public AtDataModel.Filter ClearFilteringFilter
            {
                get { return _ClearFilteringFilter; }
                set { Set(ref _ClearFilteringFilter, value); }
            }
            public ObservableCollection<Column> Columns { get; } = new ObservableCollection<Column>();
            /// <summary>
            /// The getter is internal while the setter is public, so Json.NET can fill Filters from
            /// input but does not write them out; OnDeserialized in AtWidget moves them into the
            /// data model for older files.
            /// </summary>
            public ObservableCollection<Filter> Filters { internal get; set; } = new ObservableCollection<Filter>();
            #endregion Property
        }

        public class ButtonContents_ : NotifyPropertyChanged
        {
            #region Field
            private String _buttonLabel;
            private String _buttonToolTip;
            #endregion Field

            #region Property
            [JsonProperty("label")]
            public String ButtonLabel
            {
                get { return _buttonLabel; }
                set { Set(ref _buttonLabel, value); }
            }

            [JsonProperty("tooltip")]
            public String ButtonToolTip
            {
                get { return _buttonToolTip; }
                set { Set(ref _buttonToolTip, value); }
            }
            #endregion Property
        }

        /// <summary>
        /// Settings for the 3D view. The default view type is kept as its camel-case string and
        /// exposed as an enum through two lookup tables.
        /// </summary>
        public class Model3dContents_ : NotifyPropertyChanged
        {
            #region Field
            private bool _showPmi;
            private static readonly IReadOnlyDictionary<DefaultViewTypeOption, String> _enumToCamel = new Dictionary<DefaultViewTypeOption, String>
            {
                { DefaultViewTypeOption.FirstViewByChrono, "FirstViewByChrono" },
                { DefaultViewTypeOption.FirstViewByName,   "FirstViewByName" },
                { DefaultViewTypeOption.NamedView,         "NamedView" },
                { DefaultViewTypeOption.CadDefaultView,    "CadDefaultView" },
            };
            /// <summary>
            /// Reverse of _enumToCamel, built from it so that the two tables hold the same four
            /// pairs.
            /// </summary>
            private static readonly IReadOnlyDictionary<String, DefaultViewTypeOption> _camelToEnum = _enumToCamel.ToDictionary(x => x.Value, x => x.Key);
            private String _defaultViewType;
            private String _defaultViewName;
            #endregion

            #region Property
            /// <summary>
            /// Include writes false as well, so the flag is present in every output.
            /// </summary>
            [JsonProperty("showPmi", DefaultValueHandling = DefaultValueHandling.Include)]
            public bool ShowPmi {
                get { return _showPmi; }
                set { Set(ref _showPmi, value); }
            }
            
            [JsonProperty("defaultViewType", DefaultValueHandling = DefaultValueHandling.Include)]
            public DefaultViewTypeOption DefaultViewType
            {
                get { return _camelToEnum[_defaultViewType]; }
                set
                {
                    // Values outside the four mapped options are ignored, and the previous view
                    // type stays in place.
                    if (!IsValidDefaultViewType(value)) { return; }

                    Set(ref _defaultViewType, _enumToCamel[value]);
                }
            }

            /// <summary>
            /// Ignore drops a null name from output. OnDeserialized nulls the name for every view
            /// type except NamedView, so only named views write it.
            /// </summary>
            [JsonProperty("defaultViewName", DefaultValueHandling = DefaultValueHandling.Ignore)]
            public String DefaultViewName
            {
                get { return _defaultViewName; }
                set { Set(ref _defaultViewName, value); }
            }
            #endregion Property

            #region Method
            public static String GetDefaultViewTypeString(DefaultViewTypeOption defaultViewType)
            {
                return _enumToCamel[defaultViewType];
            }
            /// <summary>
            /// Also guards the DefaultViewType setter, so only the four mapped options are
            /// accepted.
            /// </summary>
            public static bool IsValidDefaultViewType(DefaultViewTypeOption value)
            {
                return _enumToCamel.ContainsKey(value);
            }
            #endregion

            #region Event Handler
            /// <summary>
            /// Normalizes the view settings after loading by assigning the fields directly instead
            /// of through Set. A file older than 1.10 with FirstViewByChrono becomes
            /// FirstViewByName, and a missing type also becomes FirstViewByName. The name is then
            /// cleared unless the type is NamedView, where a missing name becomes an empty string.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                if (AtFormula.Instance.IsOlderVersion("1.10") &&
                    _defaultViewType == GetDefaultViewTypeString(DefaultViewTypeOption.FirstViewByChrono))
                {
                    _defaultViewType = GetDefaultViewTypeString(DefaultViewTypeOption.FirstViewByName);
                }

                if (_defaultViewType == null)
                {
                    _defaultViewType = GetDefaultViewTypeString(DefaultViewTypeOption.FirstViewByName);
                }

                if (_defaultViewType != GetDefaultViewTypeString(DefaultViewTypeOption.NamedView))
                {
                    _defaultViewName = null;
                }
                else
                {
                    if (_defaultViewName == null)
                    {
                        _defaultViewName = "";
                    }
                }
            }
            #endregion Event Handler
        }

        /// <summary>
        /// Visibility switches for the controls of the Cv widgets, one notifying flag per control.
        /// </summary>
        public class CvStubContents_ : NotifyPropertyChanged
        {
            #region Field
            private bool _isPassFailShown;
            private bool _isNumGeometryShown;
            private bool _isNumPMIShown;
            private bool _isNumAttributesShown;
            private bool _isPrevButtonShown;
            private bool _isNextButtonShown;
            private bool _isShowDiffOnlyCheckBoxShown;
            private bool _isFilterGeometryCheckBoxShown;
            private bool _isFilterPMICheckBoxShown;
            private bool _isFilterAttributesCheckBoxShown;
            private bool _isModelViewComboBoxShown;
            private bool _isGroupListShown;
            private bool _isGroupListPopUpMenuShown;
            private bool _isGroupListPopUpMenuAddShown;
            private bool _isGroupListPopUpMenuEditShown;
            private bool _isGroupListPopUpMenuRemoveShown;
            private bool _isElementListShown;
            private bool _isElementListPopUpMenuShown;
            private bool _isElementListPopUpMenuMoveToGroupShown;
            private bool _isElementListPopUpMenuCopyToGroupShown;
            private bool _isElementListPopUpMenuRemoveFromGroupShown;
            private bool _isClearSelectionButtonShown;
            private bool _isFitModeSelectorShown;
            private bool _isRenderingModeComboBoxShown;
            private bool _isAssemblyColorMapComboBoxShown;
            private bool _isSingleViewModeControllerShown;
            private bool _isPopUpMenuButtonShown;
            private bool _isPopUpMenuShowPMIShown;
            private bool _isPopUpMenuShowUnselectedPartsShown;
            private bool _isPopUpMenuShowGvtExcludeShown;
            private bool _isPopUpMenuHighlightWithTransparentFacesShown;
            private bool _isReloadButtonShown;
            private bool _isShowPmiAtStartUpShown;
            private bool _isFilterAssemblyCheckBoxShown;
            private bool _isFilterPartCheckBoxShown;
            private bool _isSearchNameTextBoxShown;
            #endregion Field

            #region Property
            public bool IsPassFailShown { get { return _isPassFailShown; } set { Set(ref _isPassFailShown, value); } }
            public bool IsNumGeometryShown { get { return _isNumGeometryShown; } set { Set(ref _isNumGeometryShown, value); } }
            public bool IsNumPMIShown { get { return _isNumPMIShown; } set { Set(ref _isNumPMIShown, value); } }
            public bool IsNumAttributesShown { get { return _isNumAttributesShown; } set { Set(ref _isNumAttributesShown, value); } }
            public bool IsPrevButtonShown { get { return _isPrevButtonShown; } set { Set(ref _isPrevButtonShown, value); } }
            public bool IsNextButtonShown { get { return _isNextButtonShown; } set { Set(ref _isNextButtonShown, value); } }
            public bool IsShowDiffOnlyCheckBoxShown { get { return _isShowDiffOnlyCheckBoxShown; } set { Set(ref _isShowDiffOnlyCheckBoxShown, value); } }
            public bool IsFilterGeometryCheckBoxShown { get { return _isFilterGeometryCheckBoxShown; } set { Set(ref _isFilterGeometryCheckBoxShown, value); } }
            public bool IsFilterPMICheckBoxShown { get { return _isFilterPMICheckBoxShown; } set { Set(ref _isFilterPMICheckBoxShown, value); } }
            public bool IsFilterAttributesCheckBoxShown { get { return _isFilterAttributesCheckBoxShown; } set { Set(ref _isFilterAttributesCheckBoxShown, value); } }
            public bool IsModelViewComboBoxShown { get { return _isModelViewComboBoxShown; } set { Set(ref _isModelViewComboBoxShown, value); } }
            public bool IsGroupListShown { get { return _isGroupListShown; } set { Set(ref _isGroupListShown, value); } }
            public bool IsGroupListPopUpMenuShown { get { return _isGroupListPopUpMenuShown; } set { Set(ref _isGroupListPopUpMenuShown, value); } }
            public bool IsGroupListPopUpMenuAddShown { get { return _isGroupListPopUpMenuAddShown; } set { Set(ref _isGroupListPopUpMenuAddShown, value); } }
            public bool IsGroupListPopUpMenuEditShown { get { return _isGroupListPopUpMenuEditShown; } set { Set(ref _isGroupListPopUpMenuEditShown, value); } }
            public bool IsGroupListPopUpMenuRemoveShown { get { return _isGroupListPopUpMenuRemoveShown; } set { Set(ref _isGroupListPopUpMenuRemoveShown, value); } }
            public bool IsElementListShown { get { return _isElementListShown; } set { Set(ref _isElementListShown, value); } }
            public bool IsElementListPopUpMenuShown { get { return _isElementListPopUpMenuShown; } set { Set(ref _isElementListPopUpMenuShown, value); } }
            public bool IsElementListPopUpMenuMoveToGroupShown { get { return _isElementListPopUpMenuMoveToGroupShown; } set { Set(ref _isElementListPopUpMenuMoveToGroupShown, value); } }
            public bool IsElementListPopUpMenuCopyToGroupShown { get { return _isElementListPopUpMenuCopyToGroupShown; } set { Set(ref _isElementListPopUpMenuCopyToGroupShown, value); } }
            public bool IsElementListPopUpMenuRemoveFromGroupShown { get { return _isElementListPopUpMenuRemoveFromGroupShown; } set { Set(ref _isElementListPopUpMenuRemoveFromGroupShown, value); } }
            public bool IsClearSelectionButtonShown { get { return _isClearSelectionButtonShown; } set { Set(ref _isClearSelectionButtonShown, value); } }
            public bool IsFitModeSelectorShown { get { return _isFitModeSelectorShown; } set { Set(ref _isFitModeSelectorShown, value); } }
            public bool IsRenderingModeComboBoxShown { get { return _isRenderingModeComboBoxShown; } set { Set(ref _isRenderingModeComboBoxShown, value); } }
            public bool IsAssemblyColorMapComboBoxShown { get { return _isAssemblyColorMapComboBoxShown; } set { Set(ref _isAssemblyColorMapComboBoxShown, value); } }
            public bool IsSingleViewModeControllerShown { get { return _isSingleViewModeControllerShown; } set { Set(ref _isSingleViewModeControllerShown, value); } }
            public bool IsPopUpMenuButtonShown { get { return _isPopUpMenuButtonShown; } set { Set(ref _isPopUpMenuButtonShown, value); } }
            public bool IsPopUpMenuShowPMIShown { get { return _isPopUpMenuShowPMIShown; } set { Set(ref _isPopUpMenuShowPMIShown, value); } }
            public bool IsPopUpMenuShowUnselectedPartsShown { get { return _isPopUpMenuShowUnselectedPartsShown; } set { Set(ref _isPopUpMenuShowUnselectedPartsShown, value); } }
            public bool IsPopUpMenuShowGvtExcludeShown { get { return _isPopUpMenuShowGvtExcludeShown; } set { Set(ref _isPopUpMenuShowGvtExcludeShown, value); } }
            public bool IsPopUpMenuHighlightWithTransparentFacesShown { get { return _isPopUpMenuHighlightWithTransparentFacesShown; } set { Set(ref _isPopUpMenuHighlightWithTransparentFacesShown, value); } }
            public bool IsReloadButtonShown { get { return _isReloadButtonShown; } set { Set(ref _isReloadButtonShown, value); } }
            /// <summary>
            /// With IgnoreAndPopulate and DefaultValue(true), a true value is left out of the
            /// output and a missing value reads back as true, so only false is ever written.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(true)]
            public bool IsShowPmiAtStartUpShown { get { return _isShowPmiAtStartUpShown; } set { Set(ref _isShowPmiAtStartUpShown, value); } }
            public bool IsFilterAssemblyCheckBoxShown { get { return _isFilterAssemblyCheckBoxShown; } set { Set(ref _isFilterAssemblyCheckBoxShown, value); } }
            public bool IsFilterPartCheckBoxShown { get { return _isFilterPartCheckBoxShown; } set { Set(ref _isFilterPartCheckBoxShown, value); } }
            public bool IsSearchNameTextBoxShown { get { return _isSearchNameTextBoxShown; } set { Set(ref _isSearchNameTextBoxShown, value); } }
            #endregion Property
        }

        /// <summary>
        /// One table column. Its data is named by ObjectKey, which is written as an objectPath
        /// array and can also be read from the older objectKey field.
        /// </summary>
        public class Column : AtFormulaBase
        {
            #region Field
            private String _title;
            private String _type;
            private String _objectKey;
            private bool _showInfo;
            private SortType _initialSort;
            private String _appearanceId;
            /// <summary>
            /// Defaults to "*", and files older than 1.5 are reset to this value on load.
            /// </summary>
            private String _size = "*";
            internal TableContents_ _tableContents;
            #endregion Field

            #region Constructor
            /// <summary>
            /// With an owner, the column adds itself to that table's Columns. With null, it has no
            /// owner until TableContents_.OnDeserialized sets _tableContents.
            /// </summary>
            public Column(TableContents_ tableContents) : base()
            {
                if (tableContents != null)
                {
                    _tableContents = tableContents;
                    tableContents.Columns.Add(this);
                }
            }
            #endregion Constructor

            #region Method
            /// <summary>
            /// Disposal detaches the column from the table it was attached to through
            /// _tableContents.
            /// </summary>
            protected override void OnDispose(){ _tableContents.Columns.Remove(this); }
            #endregion Method

            #region Property
            public String Title {
                get { return _title; }
                set { Set(ref _title, value); }
            }
            public String Type { get { return _type; } set { Set(ref _type, value); } }
            /// <summary>
            /// Json.NET reads and writes private properties marked with JsonProperty. This one
            /// carries the path form of ObjectKey and is filled in OnSerializing.
            /// </summary>
            [JsonProperty("objectPath")]
            private String[] ObjectPath_ForSerialization { get; set; }
            /// <summary>
            /// Read from older files that stored the key directly. OnDeserialized moves it into
            /// ObjectKey and then clears it.
            /// </summary>
            [JsonProperty("objectKey")]
            private String ObjectKey_ForPastSerialization { get; set; }
            [JsonIgnore]
            public String ObjectKey
            {
                get { return _objectKey; }
                set
                {
                    // Every assignment publishes IdChanged for this column after the field is set,
                    // even when the key is unchanged.
                    Set(ref _objectKey, value);
                    AtFormula._interaction.OnNext(new IdChanged(this));
                }
            }
            public bool ShowInfo { get { return _showInfo; } set { Set(ref _showInfo, value); } }
            public SortType InitialSort { get { return _initialSort; } set { Set(ref _initialSort, value); } }
            public String AppearanceId
            {
                get { return _appearanceId; }
                set { Set(ref _appearanceId, value); }
            }
            public String Size
            {
                get { return _size; }
                set { Set(ref _size, value); }
            }
            [JsonIgnore]
            public TableContents_ TableContents { get { return _tableContents; } }
            #endregion Property

            #region Event Handler
            /// <summary>
            /// Converts ObjectKey to its path just before writing. For example,
            /// "properties.system.Name.value" becomes ["properties","system","Name","value"], and a
            /// plain key "Mass" becomes ["Mass"].
            /// </summary>
            [OnSerializing]
            private void OnSerializing(StreamingContext context){ ObjectPath_ForSerialization = ObjectKeyToObjectPath(ObjectKey); }
            /// <summary>
            /// The legacy key is applied first and the path second, so when both are present the
            /// path wins. Each assignment goes through ObjectKey and therefore publishes IdChanged.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                if (ObjectKey_ForPastSerialization != null)
                {
                    ObjectKey = ObjectKey_ForPastSerialization;
                    ObjectKey_ForPastSerialization = null;
                }
                if (ObjectPath_ForSerialization != null)
                {
                    ObjectKey = ObjectPathToObjectKey(ObjectPath_ForSerialization);
                }
                if (AtFormula.Instance.IsOlderVersion("1.5"))
                {
                    Size = "*";
                }
            }
            #endregion Event Handler
        }

        /// <summary>
        /// A set of string values for one object key. Add ignores duplicates, and Remove leaves
        /// Values unchanged when the value is absent.
        /// </summary>
        public class Filter : NotifyPropertyChanged
        {
            #region Property
            public ObservableCollection<String> Values { get; } = new ObservableCollection<String>();
            #endregion Property

            #region Constructor
            public Filter(TableContents_ tableContents)
            {
            }
            #endregion Constructor

            #region Property
            private String _objectKey;
            public String ObjectKey
            {
                get { return _objectKey; }
                set { Set(ref _objectKey, value); }
            }
            #endregion Property

            #region Method
            public bool Contains(String val)
            {
                return Values.Contains(val);
            }
            public void Add(String val)
            {
                if (!Values.Contains(val))
                {
                    Values.Add(val);
                }
            }
            public void Remove(String val)
            {
                Values.Remove(val);
            }
            #endregion Method
        }
        #endregion Inner Class

        #region Field
        /// <summary>
        /// Last Editable value saved by ResetTextContents, so that a new TextContents_ can inherit
        /// it.
        /// </summary>
        private bool _editableBackup;
        private String _id;
        private String _placeholderName;
        private String _dataModelId;
        private bool _multiSelectable;
        /// <summary>
        /// New widgets start as Model3D.
        /// </summary>
        private ActualWidgetType _type = ActualWidgetType.Model3D;
        /// <summary>
        /// Backing field for Option; DisplayType is read from this object.
        /// </summary>
        private IWidgetOption _option;
        private bool _byTriggerAction;
        private AppearanceIds_ _appearanceIds = new AppearanceIds_();
        private TextContents_ _textContents;
        private TableContents_ _tableContents;
        private ButtonContents_ _buttonContents;
        private Model3dContents_ _model3dContents;
        private CvStubContents_ _cvStubContents;
        /// <summary>
        /// Owning layout. Only the constructor sets it, and only when a layout is given.
        /// ReferDataModel, the appearance lookups and OnDispose all go through it.
        /// </summary>
        internal AtLayout _layout;
        #endregion Field

        #region Property
        /// <summary>
        /// Widget types treated as Cv widgets. The 1.12 migration gives each of them a CvResult
        /// data model and CvStubContents when these are missing.
        /// </summary>
        public static IReadOnlyCollection<ActualWidgetType> CvWidgetTypes { get; } = new[]
        {
            ActualWidgetType.Cv3DView,
            ActualWidgetType.CvAssemblyTree,
            ActualWidgetType.CvCadInfo,
            ActualWidgetType.CvColorBar,
            ActualWidgetType.CvComponentSummary,
            ActualWidgetType.CvDetailList,
            ActualWidgetType.CvDiffSummaries,
            ActualWidgetType.CvExecProperty,
            ActualWidgetType.CvPropertyTable,
            ActualWidgetType.CvTypeSummary,
            ActualWidgetType.CvValidationSetting,
        };
        public String Id {
            get { return _id; }
            set
            {
                // Only a real change is stored and announced, so the placeholder subscription can
                // assign Id repeatedly without sending duplicate IdChanged notifications.
                if (value != _id)
                {
                    Set(ref _id, value);
                    AtFormula._interaction.OnNext(new IdChanged(this));
                }
            }
        }
        /// <summary>
        /// A change here reaches the Type subscription in SetInteraction, which rebuilds Option
        /// only when the current one no longer corresponds.
        /// </summary>
        public ActualWidgetType Type { get { return _type; } set { Set(ref _type, value); } }
        public String PlaceholderName { get { return _placeholderName; } set { Set(ref _placeholderName, value); } }
        public String DataModelId
        {
            get { return _dataModelId; }
            set
            {
                // Looks up the model for the outgoing id and disposes it when the id changes;
                // assigning the same id keeps the model.
                var dataModel = AtFormula.Instance.Metadata.FindDataModelById(_dataModelId);
                if (dataModel != null && value != _dataModelId)
                {
                    dataModel.Dispose();
                }
                Set(ref _dataModelId, value);
            }
        }
        public bool MultiSelectable { get { return _multiSelectable; } set { Set(ref _multiSelectable, value); } }
        [JsonIgnore]
        public WidgetType? DisplayType
        {
            // Has no backing field: the value comes from the current Option and is null when there
            // is none.
            get {  return Option?.DisplayType; }
            set
            {
                // Assigning the current type does nothing. Otherwise the old option is disposed
                // first. The new one is built from the type and the source type of the widget's
                // data model, or Option is cleared for null. PropertyChanged is raised by hand
                // because no field goes through Set, and then TypeChanged is published.
                if (value == DisplayType) { return; }
                _option?.Dispose();
                if (value != null)
                {
                    var dataSource = AtFormula.Instance.Metadata.FindDataModelById(_dataModelId)?.DataSource;
                    Option = CreateWidgetOption(value.Value, dataSource?.Type, ByTriggerAction);
                }
                else
                {
                    Option = null;
                }
                OnPropertyChanged("DisplayType");
                AtFormula._interaction.OnNext(new TypeChanged(this));
            }
        }
        /// <summary>
        /// Set only inside this class, by ResetOption, the DisplayType setter and the
        /// subscriptions.
        /// </summary>
        [JsonIgnore]
        public IWidgetOption Option { get { return _option; } private set { Set(ref _option, value); } }
        /// <summary>
        /// Not serialized. OnDeserialized sets it to true when the rebuilt option is a
        /// ReactiveTextOption.
        /// </summary>
        [JsonIgnore]
        public bool ByTriggerAction
        {
            get { return _byTriggerAction; }
            set { Set(ref _byTriggerAction, value); }
        }
        /// <summary>
        /// Single appearance id read from files older than 1.5; OnDeserialized copies it into
        /// AppearanceIds.Base.
        /// </summary>
        [JsonProperty("appearanceId")]
        private String AppearanceId_ForSerialization { get; set; }
        public AppearanceIds_ AppearanceIds
        {
            get { return _appearanceIds; }
            set { Set(ref _appearanceIds, value); }
        }
        public TextContents_ TextContents
        {
            get { return _textContents; }
            set { Set(ref _textContents, value); }
        }
        public TableContents_ TableContents
        {
            get { return _tableContents; }
            set { Set(ref _tableContents, value); }
        }
        public ButtonContents_ ButtonContents
        {
            get { return _buttonContents; }
            set { Set(ref _buttonContents, value); }
        }
        /// <summary>
        /// Serialized under the name 3dViewContents.
        /// </summary>
        [JsonProperty("3dViewContents")]
        public Model3dContents_ Model3dContents
        {
            get { return _model3dContents; }
            set { Set(ref _model3dContents, value); }
        }
        public CvStubContents_ CvStubContents
        {
            get { return _cvStubContents; }
            set { Set(ref _cvStubContents, value); }
        }
        #endregion Property

        #region Constructor
        /// <summary>
        /// With a layout, the widget joins the layout's Widgets, gets a Model3D option and wires
        /// its subscriptions. With null, none of this runs; OnDeserialized is the other place that
        /// calls SetInteraction and builds Option.
        /// </summary>
        public AtWidget(AtLayout layout) : base()
        {
            if (layout != null)
            {
                _layout = layout;
                layout.Widgets.Add(this);
                DisplayType = WidgetType.Model3D;
                SetInteraction();
            }
        }
        #endregion Constructor

        #region Method
        /// <summary>
        /// Builds keys of the form properties.&lt;type&gt;.&lt;property&gt;.value;
        /// ToUserObjectKey("Weight") yields "properties.user.Weight.value".
        /// </summary>
        private static String ToObjectKey(String type, String property) { return String.Join(".", SubKeyInObjectKey_Properties, type, property, SubKeyInObjectKey_Value); }
        public static String ToSystemObjectKey(String property) { return ToObjectKey(SystemPropertyType, property); }
        public static String ToUserObjectKey(String property) { return ToObjectKey(UserPropertyType, property); }
        /// <summary>
        /// A null key is treated as empty. A key that does not match the pattern comes back
        /// unchanged from Regex.Replace.
        /// </summary>
        public static String TypeFromObjectKey(String objectKey) { return Regex.Replace(objectKey ?? "", RegexPattern, "$1"); }
        public static String PropertyFromObjectKey(String objectKey) { return Regex.Replace(objectKey ?? "", RegexPattern, "$2"); }
        public static bool IsSystemPropertyKey(String objectKey) { return TypeFromObjectKey(objectKey) == SystemPropertyType; }
        public static bool IsUserPropertyKey(String objectKey) { return TypeFromObjectKey(objectKey) == UserPropertyType; }
        /// <summary>
        /// Property keys split into four parts, any other key becomes a one-element path, and null
        /// stays null.
        /// </summary>
        public static String[] ObjectKeyToObjectPath(String objectKey)
        {
            if (objectKey == null) { return null; }
            // ObjectKeyがプロパティの場合
            if (IsSystemPropertyKey(objectKey) || IsUserPropertyKey(objectKey))
            {
                var type = TypeFromObjectKey(objectKey);
                var property = PropertyFromObjectKey(objectKey);
                return new[] { SubKeyInObjectKey_Properties, type, property, SubKeyInObjectKey_Value };
            }
            // ObjectKeyがグローバル要素の場合
            return new[] { objectKey };
        }
        /// <summary>
        /// Inverse of ObjectKeyToObjectPath. Four elements rebuild a property key from the second
        /// and third, ignoring the first and last, so ["properties","user","Weight","value"] gives
        /// "properties.user.Weight.value". One element is returned as it is, and any other length,
        /// including empty, gives null.
        /// </summary>
        public static String ObjectPathToObjectKey(String[] objectPath)
        {
            if (objectPath == null) { return null; }
            // ObjectKeyがプロパティの場合
            if (objectPath.Count() == 4)
            {
                return ToObjectKey(objectPath[1], objectPath[2]);
            }
            // ObjectKeyがグローバルの場合
            if (objectPath.Count() == 1)
            {
                return objectPath[0];
            }
            return null;
        }
        /// <summary>
        /// These lookups go through _layout, so they need a widget that was constructed with a
        /// layout.
        /// </summary>
        public AtDataModel ReferDataModel()    {  return _layout._formula.Metadata.FindDataModelById(DataModelId); }
        public AtAppearance ReferAppearance() { return _layout.FindAppearanceById(AppearanceIds.Base); }
        public AtAppearance ReferHeaderAppearance() { return _layout.FindAppearanceById(AppearanceIds.Header); }
        #endregion Method

        #region Event Handler
        /// <summary>
        /// Migrates data from older format versions, then wires subscriptions and rebuilds Option,
        /// since neither DisplayType nor Option is serialized.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Files older than 1.5 held one appearance id, which becomes the base appearance; the
            // field is then cleared.
            if(AtFormula.Instance.IsOlderVersion("1.5") && AppearanceId_ForSerialization != null)
            {
                AppearanceIds.Base = AppearanceId_ForSerialization;
                AppearanceId_ForSerialization = null;
            }

            // For files older than 1.12, the first filter of TableContents moves to the data model
            // with this widget's DataModelId as a priority filter on the system property key. Each
            // value becomes an exact-match pattern, so "01" becomes "^01$". Only the first filter
            // is moved, the table's filters are cleared afterwards, and the loop stops at the
            // first matching model.
            if (AtFormula.Instance.IsOlderVersion("1.12"))
            {
                foreach (var dataModel in AtFormula.Instance.Metadata.DataModels)
                {
                    // TableContentsの持っていたFilterを1行ずつ=ナンバリングサフィックスのみの正規表現にしてDataModelの持つFilterに入れる
                    if (DataModelId == dataModel.Id && TableContents != null)
                    {
                        var filter = TableContents.Filters.FirstOrDefault();
                        // No filter to move, so the search of the remaining models stops here.
                        if (filter == null) { break; }
                        var newFilter = new AtDataModel.Filter("")
                        {
                            IsPriorityFilter = true,
                            ObjectKey = ToSystemObjectKey(filter.ObjectKey),
                        };
                        foreach (var val in filter.Values)
                        {
                            // ナンバリングサフィックスのみ対応
                            newFilter.Add("^" + val + "$");
                        }
                        TableContents.Filters.Clear();
                        dataModel.Filters.Add(newFilter);
                        break;
                    }
                }
                // Cv widgets without a data model get a new CvResult model bound to the CV result
                // data source key, and missing CvStubContents are created.
                if (CvWidgetTypes.Contains(Type))
                {
                    if (DataModelId == null)
                    {
                        var dataModel = new AtDataModel(AtFormula.Instance.Metadata)
                        {
                            Type = DataType.CvResult,
                            DataSourceId = AtDataSource.CVResultDataSourceKey
                        };
                        DataModelId = dataModel.Id;
                    }
                    if (CvStubContents == null)
                    {
                        CvStubContents = new CvStubContents_();
                    }
                }
                // Cv3DView widgets from these older files get the PMI start-up control switched
                // on.
                if (ActualWidgetType.Cv3DView == Type)
                {
                    CvStubContents.IsShowPmiAtStartUpShown = true;
                }
            }

            // Subscriptions are wired before the ByTriggerAction assignment below. Because that
            // property is not serialized, it is false at this point, so setting it to true reaches
            // its handler, which resets TextContents and rebuilds Option for trigger-action mode.
            SetInteraction();
            // Builds Option from the widget's own state, using the first factory whose
            // IsCorrespond accepts this widget.
            ResetOption();
            if (Option is ReactiveTextOption)
            {
                ByTriggerAction = true;
            }
        }
        /// <summary>
        /// Before writing, a PMITable is set to sort by its first column ascending and by no other
        /// column; for columns A, B and C this writes ascending, none, none.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (WidgetType.PMITable == DisplayType)
            {
                TableContents.Columns.ToList().ForEach(c =>
                {
                    c.InitialSort = c == TableContents.Columns.First() ? SortType.ascending : SortType.none;
                });
            }
            // For widgets other than Cv3DView, the PMI start-up flag is forced to true, its
            // default, so IgnoreAndPopulate leaves it out of their output.
            if (CvStubContents != null && ActualWidgetType.Cv3DView != Type)
            {
                CvStubContents.IsShowPmiAtStartUpShown = true;
            }
        }
        /// <summary>
        /// Disposes the option first, then leaves the layout, then runs the base cleanup.
        /// </summary>
        protected override void OnDispose(){
            Option?.Dispose();
            _layout.Widgets.Remove(this);
            base.OnDispose();
        }
        #endregion Event Handler

        #region Method
        /// <summary>
        /// Picks the first factory that accepts this widget and builds Option from it; Option
        /// becomes null when no factory matches.
        /// </summary>
        public void ResetOption()
        {
            var factory = _factories.FirstOrDefault(f => f.IsCorrespond(this));
            Option = factory?.Create(this);
        }
        /// <summary>
        /// The backup is skipped only when leaving trigger-action mode (byTriggerAction false,
        /// changed true), so the value saved on entering that mode survives. Trace: with Editable
        /// true, entering trigger-action mode saves true and leaves the new contents at their
        /// default; leaving it skips the save and restores true. A data source change (changed
        /// false) saves the current value and restores it unless trigger-action mode is on.
        /// </summary>
        private void ResetTextContents(bool byTriggerAction, bool byTriggerActionChanged)
        {
            if (!(!byTriggerAction && byTriggerActionChanged))
            {
                _editableBackup = TextContents.Editable;
            }
            TextContents = new TextContents_();
            if (!byTriggerAction)
            {
                TextContents.Editable = _editableBackup;
            }
        }
        /// <summary>
        /// Only TextField needs a data type. Trigger-action mode overrides the source, a Text
        /// source maps to String, ENF maps to ObjectOfModelAttrs, and no source maps to Unknown;
        /// any other source type leaves it null. Other widget types are looked up with a null data
        /// type. The first factory that accepts the pair builds the option, and null is returned
        /// when none does.
        /// </summary>
        private IWidgetOption CreateWidgetOption(WidgetType widgetType, DataSourceType? dataSourceType, bool byTA)
        {
            DataType? dataType = null;
            if (widgetType == WidgetType.TextField)
            {
                if (byTA)
                {
                    dataType = DataType.ByTriggerAction;
                }
                else
                {
                    switch (dataSourceType)
                    {
                        case DataSourceType.Text: dataType = DataType.String; break;
                        case DataSourceType.ENF: dataType = DataType.ObjectOfModelAttrs; break;
                        case null: dataType = DataType.Unknown; break;
                    }
                }
            }
            var factory = _factories.FirstOrDefault(f => f.IsCorrespond(widgetType, dataType));
            return factory?.Create(this);
        }
        /// <summary>
        /// Wires four subscriptions, each added to CompositeDisposable. The ObserveProperty calls
        /// pass false, so their handlers run on later changes only. A placeholder name "Title" sets
        /// Id to "ELY_DPS_Title", and a null name clears Id. A Type change keeps Option when its
        /// Info still corresponds to the widget.
        /// </summary>
        private void SetInteraction()
        {
            // プレースホルダ名連動型IDの仕掛け
            this.ObserveProperty(x => x.PlaceholderName, false)
                .Subscribe(x => Id = x != null ? $"ELY_DPS_{x}" : null).AddTo(CompositeDisposable);

            // Button型のWidgetがTypeChanged経由でTextFieldTypeになるのを防ぐ reqRGXKprmGM1nDHF #305
            this.ObserveProperty(x => x.Type, false).Where(x => Option == null || !Option.Info.IsCorrespond(this))
                .Subscribe(x => ResetOption()).AddTo(CompositeDisposable);

            // TriggerActionウィジェットの切り替えで、OptionとTextContentsの初期化 reqgCyCfeuQdBaDhbk #186
            this.ObserveProperty(x => x.ByTriggerAction, false).Subscribe(x =>
            {
                // Tips: TextContents.Editableは将来的なTAウィジェット対応を考慮し、ByTAになっても保持するように
                ResetTextContents(x, true);
                // Rebuilds Option for the current DisplayType and the data model's source type,
                // entering or leaving trigger-action mode. TextContents has just been replaced,
                // with Editable restored only when leaving that mode.
                var dataSource = AtFormula.Instance.Metadata.FindDataModelById(_dataModelId)?.DataSource;
                Option = CreateWidgetOption(DisplayType.Value, dataSource?.Type, x);
            }).AddTo(CompositeDisposable);

            //  TextFieldのDataSourceTypeの変化に尻尾を震わせることで連動させるべく #232
            AtFormulaBase.Interaction<DataSourceChanged>()
                .Where(x => x.Item == this)
                .Subscribe(x =>
                {
                    // Only TextField widgets react, and only when the new source is non-null and
                    // differs from the previous one.
                    if (DisplayType == WidgetType.TextField && x.DataSource != null && x.DataSource != x.DataSourcePrev)
                    {
                        // Passing false as the change flag saves the current Editable and restores
                        // it on the new contents unless trigger-action mode is on.
                        ResetTextContents(ByTriggerAction, false);
                        // For example, a switch to a Text source rebuilds the option for
                        // DataType.String, and an ENF source rebuilds it for ObjectOfModelAttrs.
                        Option = CreateWidgetOption(WidgetType.TextField, x.DataSource.Type, ByTriggerAction);
                    }
                }).AddTo(CompositeDisposable);
        }
        #endregion Method
    }
}
