/*
 * Enumerations used by widget metadata, plus the WidgetInfo classes that load each widget kind's
 * metadata from embedded JSON and supply its default appearance. Each derived class passes only a
 * resource file name to the base constructor, which fills the public properties. IsCorrespond
 * matches a widget by its type and, when set, its data model type looked up through
 * AtFormula.Instance. The CreateDefault methods return null in the base, and the widget families
 * override them with preset AtAppearance values bound to the current layout.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;


namespace AtFormula
{
    #region settings

    /// <summary>
    /// Members start at 1, so the default 0 names no member. "3DView" is the text that a serializer
    /// honouring EnumMember uses for Model3D.
    /// </summary>
    public enum ActualWidgetType
    {
        [EnumMember(Value = "3DView")]
        Model3D = 1,
        Carousel,
        Table,
        TextFilter,
        Text,
        Button,
        CvDiffSummaries,
        CvDetailList,
        CvAssemblyTree,
        CvPropertyTable,
        Cv3DView,
        CvColorBar,
        CvComponentSummary,
        CvTypeSummary,
        CvCadInfo,
        CvExecProperty,
        CvValidationSetting,
    }

    /// <summary>
    /// Also numbered from 1; Model3D carries the EnumMember text "3Dmodel".
    /// </summary>
    public enum DataModelType
    {
        [EnumMember(Value = "3Dmodel")]
        Model3D = 1,
        ArrayOfModelView,
        ArrayOfComponentProperty,
        ArrayOfPrimitiveValueObject,
        ObjectOfUserAttrs,
        ObjectOfModelAttrs,
        ArrayOfPMI,
        Button,
        CvResult
    }

    /// <summary>
    /// Under an EnumMember-aware serializer, the EnumMember values are the media-type-like texts
    /// this enum reads and writes. CV also carries a Display name.
    /// </summary>
    public enum DataSourceType
    {
        [EnumMember(Value = "text/csv")]
        CSV = 1,
        [EnumMember(Value = "application/enf")]
        ENF,
        [EnumMember(Value = "text/plain")]
        Text,
        [EnumMember(Value = "application/cv")]
        [System.ComponentModel.DataAnnotations.Display(Name="CAD Validator Result")]
        CV,
        [EnumMember(Value = "others")]
        Others
    }

    /// <summary>
    /// Enabled is 1 and Disabled is 2; the TextInfo defaults use Disabled.
    /// </summary>
    public enum MultiLine
    {
        Enabled = 1,
        Disabled,
    }
    /// <summary>
    /// Include is 1 and Exclude is 2, so 0 is neither.
    /// </summary>
    public enum FilterListType
    {
        Include = 1,
        Exclude,
    }
    /// <summary>
    /// Values run from partName = 1 to density = 17 in declaration order, so reordering members
    /// changes their numbers.
    /// </summary>
    public enum BoMPropertyKey
    {
        partName = 1, partNumber, partRevision, partQuantity, name, changeHistory, 
        description, partComment, partDefinition, partVersion, partSource, partLayer,
        material, volume, mass, surfaceArea, density
    }

    /// <summary>
    /// FirstViewByName is 1 through CadDefaultView at 4.
    /// </summary>
    public enum DefaultViewTypeOption
    {
        FirstViewByName = 1,
        FirstViewByChrono,
        NamedView,
        CadDefaultView
    }
    #endregion
}

namespace AtFormula.Metadata
{
    /// <summary>
    /// WidgetInfo の基底クラス；
    /// 派生として Model3dInfo などを定義し
    /// 埋め込みリソース Metadata.Config.Widget.Model3d.json などからメタデータをJSONデシリアライズして取り込む
    /// </summary>
    public abstract class WidgetInfo
    {
        /// <summary>
        /// Filled by the constructor's JSON read. A property absent from the JSON keeps its
        /// default, which is null for the nullable and collection ones.
        /// </summary>
        public WidgetType DisplayType { get; set; }
        public ActualWidgetType Type { get; set; }
        public DataType? DataModelType { get; set; }
        public IEnumerable<DataSourceType> DataSourceTypes { get; set; }
        public IEnumerable<WidgetEvent> Events { get; set; }
        public IEnumerable<WidgetAction> Actions { get; set; }

        /// <summary>
        /// resource is a file name appended to the widget config prefix, so "Model3d.json" opens
        /// "AtFormula.Metadata.Config.Widget.Model3d.json". CamelCase keys such as "dataModelType"
        /// fill the matching properties. This runs before any derived constructor body.
        /// </summary>
        public WidgetInfo(string resource)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"AtFormula.Metadata.Config.Widget.{resource}"))
            using (var reader = new StreamReader(stream))
            {
                var option = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DefaultValueHandling = DefaultValueHandling.Include,
                    Formatting = Formatting.Indented,
                };

                JsonConvert.PopulateObject(reader.ReadToEnd(), this, option);

            }
        }

        /// <summary>
        /// A null widget never matches. widget.Type must equal Type. When DataModelType is set, the
        /// widget's data model is found by id through AtFormula.Instance.Metadata, and its Type
        /// must equal DataModelType too. Example: with DataModelType ArrayOfPMI and no model for
        /// that id, null is compared with ArrayOfPMI and the result is false.
        /// </summary>
        public bool IsCorrespond(AtWidget widget)
        {
            if (widget == null) return false;
            var typeIsIdentical = widget.Type == this.Type;
            if (DataModelType != null)
            {
                var model = AtFormula.Instance.Metadata.FindDataModelById(widget.DataModelId);
                // The null-conditional turns a missing model into a mismatch instead of an
                // exception here.
                typeIsIdentical &= (model?.Type) == this.DataModelType;
            }
            return typeIsIdentical;
        }

        /// <summary>
        /// Null in the base; each widget family overrides it with its own preset values.
        /// </summary>
        public virtual AtAppearance CreateDefaultAppearance()
        {
            return null;
        }
        /// <summary>
        /// Null unless overridden; among these classes only TableInfo gives headers a style.
        /// </summary>
        public virtual AtAppearance CreateDefaultHeaderAppearance()
        {
            return null;
        }
    }

    // programable widget;

    public class Model3dInfo : WidgetInfo
    {
        public Model3dInfo() : base("Model3d.json") { }

        /// <summary>
        /// Returns an appearance bound to the current layout with no preset values.
        /// </summary>
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout);
        }
    }

    public class ViewCarouselInfo : WidgetInfo
    {
        public ViewCarouselInfo() : base("ViewCarousel.json") { }

        /// <summary>
        /// Carousel defaults: thumbnail count, border, scroll bar size and a carousel-specific
        /// background color, all taken from AtAppearance constants.
        /// </summary>
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                NumberOfThumbnailsPerView = AtAppearance.DefaultNumberOfThumbnailsPerView,
                BorderThickness = AtAppearance.DefaultBorderThickness, //[px]
                BorderColor = AtAppearance.DefaultBorderColor,
                BackgroundColor = AtAppearance.DefaultViewCarouselBackgroundColor,
                ScrollBarSize = AtAppearance.DefaultScrollBarSize, //[px]
            };
        }
    }

    public class TextFilterInfo : WidgetInfo
    {
        public TextFilterInfo() : base("TextFilter.json") { }

        /// <summary>
        /// Text filter defaults set font size, border and the general background color, but no text
        /// color.
        /// </summary>
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                FontSize = AtAppearance.DefaultFontSize, //[pt]
                BorderThickness = AtAppearance.DefaultBorderThickness, //[px]
                BorderColor = AtAppearance.DefaultBorderColor,
                BackgroundColor = AtAppearance.DefaultBackgroundColor,
            };
        }
    }

    /// <summary>
    /// Shared base for the table widgets; the four table infos differ only in their JSON resource.
    /// </summary>
    public abstract class TableInfo : WidgetInfo
    {
        public TableInfo(string resource) : base(resource) { }
        /// <summary>
        /// Body rows get two background colors, BackgroundColor and BackgroundColor2, plus left
        /// alignment, Asis text case, highlight color and the default row count.
        /// </summary>
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                FontSize = AtAppearance.DefaultFontSize, //[pt]
                TextColor = AtAppearance.DefaultTextColor,
                RowCount = AtAppearance.DefaultRowCount,
                BorderThickness = AtAppearance.DefaultBorderThickness, //[px]
                BorderColor = AtAppearance.DefaultBorderColor,
                BackgroundColor = AtAppearance.DefaultTableBackgroundColor,
                BackgroundColor2 = AtAppearance.DefaultTableBackgroundColor2,
                TextAlignment = TextAlignmentType.Left,
                TextCase = TextCaseType.Asis,
                HighlightColor = AtAppearance.DefaultHighlightColor,
                ScrollBarSize = AtAppearance.DefaultScrollBarSize, //[px]
            };
        }
        /// <summary>
        /// The header style uses its own font size, text color and background color, with the same
        /// alignment and case as the body.
        /// </summary>
        public override AtAppearance CreateDefaultHeaderAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                FontSize = AtAppearance.DefaultTableHeaderFontSize, //[pt]
                TextColor = AtAppearance.DefaultTableHeaderTextColor,
                BackgroundColor = AtAppearance.DefaultTableHeaderBackgroundColor,
                TextAlignment = TextAlignmentType.Left,
                TextCase = TextCaseType.Asis,
            };
        }
    }

    public class BoMTableInfo : TableInfo
    {
        public BoMTableInfo() : base("BoMTable.json") { }
    }

    public class CSVTableInfo : TableInfo
    {
        public CSVTableInfo() : base("CSVTable.json") { }
    }

    public class UserAttributeTableInfo : TableInfo
    {
        public UserAttributeTableInfo() : base("UserAttributeTable.json") { }
    }

    public class PMITableInfo : TableInfo
    {
        public PMITableInfo() : base("PMITable.json") { }
    }

    /// <summary>
    /// Shared base for the text widgets; its defaults set MultiLine to Disabled.
    /// </summary>
    public abstract class TextInfo : WidgetInfo
    {
        public TextInfo(string resource) : base(resource) { }
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                FontSize = AtAppearance.DefaultFontSize, //[pt]
                TextColor = AtAppearance.DefaultTextColor,
                MultiLine = MultiLine.Disabled,
                BorderThickness = AtAppearance.DefaultBorderThickness, //[px]
                BorderColor = AtAppearance.DefaultBorderColor,
                BackgroundColor = AtAppearance.DefaultBackgroundColor,
                TextAlignment = TextAlignmentType.Left,
                TextCase = TextCaseType.Asis,
            };
        }
    }

    public class ButtonInfo : WidgetInfo
    {
        public ButtonInfo() : base("Button.json") { }

        /// <summary>
        /// Uses the button-specific border thickness and background color, unlike the other
        /// families.
        /// </summary>
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout)
            {
                FontSize = AtAppearance.DefaultFontSize, //[pt]
                TextColor = AtAppearance.DefaultTextColor,
                BorderThickness = AtAppearance.DefaultButtonBorderThickness, //[px]
                BorderColor = AtAppearance.DefaultBorderColor,
                BackgroundColor = AtAppearance.DefaultButtonBackgroundColor,
            };
        }
    }

    /// <summary>
    /// This and the text infos below take all their defaults from TextInfo and differ only by
    /// resource.
    /// </summary>
    public class InitialTextInfo : TextInfo
    {
        public InitialTextInfo() : base("InitialText.json") { }
    }

    public class PlainTextInfo : TextInfo
    {
        public PlainTextInfo() : base("PlainText.json") { }
    }

    public class ModelAttributeTextInfo : TextInfo
    {
        public ModelAttributeTextInfo() : base("ModelAttributeText.json") { }
    }

    public class ReactiveTextInfo : TextInfo
    {
        public ReactiveTextInfo() : base("ReactiveText.json") { }
    }


    // Cad Validator Widget 系
    public class CvWidgetInfo : WidgetInfo
    {
        /// <summary>
        /// Not abstract, but it needs a resource name; its appearance has no preset values.
        /// </summary>
        public CvWidgetInfo(string resource) : base(resource) { }
        public override AtAppearance CreateDefaultAppearance()
        {
            return new AtAppearance(AtFormula.Instance.Layout);
        }
    }
    /// <summary>
    /// Each validator info below only names its JSON resource.
    /// </summary>
    public class CvDiffSummariesInfo : CvWidgetInfo
    {
        public CvDiffSummariesInfo() : base("CvDiffSummaries.json") { }
    }
    public class CvDetailListInfo : CvWidgetInfo
    {
        public CvDetailListInfo() : base("CvDetailList.json") { }
    }
    public class CvAssemblyTreeInfo : CvWidgetInfo
    {
        public CvAssemblyTreeInfo() : base("CvAssemblyTree.json") { }
    }
    public class CvPropertyTableInfo : CvWidgetInfo
    {
        public CvPropertyTableInfo() : base("CvPropertyTable.json") { }
    }
    public class Cv3DViewInfo : CvWidgetInfo
    {
        public Cv3DViewInfo() : base("Cv3DView.json") { }
    }
    public class CvColorBarInfo : CvWidgetInfo
    {
        public CvColorBarInfo() : base("CvColorBar.json") { }
    }
    public class CvComponentSummaryInfo : CvWidgetInfo
    {
        public CvComponentSummaryInfo() : base("CvComponentSummary.json") { }
    }
    public class CvTypeSummaryInfo : CvWidgetInfo
    {
        public CvTypeSummaryInfo() : base("CvTypeSummary.json") { }
    }
    public class CvCadInfoInfo : CvWidgetInfo
    {
        public CvCadInfoInfo() : base("CvCadInfo.json") { }
    }
    public class CvExecPropertyInfo : CvWidgetInfo
    {
        public CvExecPropertyInfo() : base("CvExecProperty.json") { }
    }
    public class CvValidationSettingInfo : CvWidgetInfo
    {
        public CvValidationSettingInfo() : base("CvValidationSetting.json") { }
    }

}
