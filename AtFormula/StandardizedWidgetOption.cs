/*
 * Option classes for the CAD validator widgets, plus a generic factory for widget options. Each
 * option class is a thin CvWidgetOption bound to its Info type, and some override OnInitContents
 * to switch stub content controls on. WidgetOptionFactory<T, U> builds one T, which loads T's JSON
 * metadata. It uses that T to judge whether a widget, or a display type and data type pair, fits,
 * and hands creation to the supplied delegate.
 */
using System;
using AtFormula.Metadata;

namespace AtFormula
{
    // cv ウィジェット
    public class CvDetailListOption : CvWidgetOption<CvDetailListInfo>
    {
        public CvDetailListOption(AtWidget widget)
            : base(widget) { }

        /// <summary>
        /// Only sets flags to true: the navigation buttons, filter check boxes, model view combo
        /// box, and the group and element lists with their pop-up menu entries. This method turns
        /// none of them off.
        /// </summary>
        protected override void OnInitContents()
        {
            // StubContents 非表示状態で利用可能な表示はすべて表示に設定する
            CvStubContents.IsPrevButtonShown = true;
            CvStubContents.IsNextButtonShown = true;

            CvStubContents.IsShowDiffOnlyCheckBoxShown = true;
            CvStubContents.IsFilterGeometryCheckBoxShown = true;
            CvStubContents.IsFilterPMICheckBoxShown = true;
            CvStubContents.IsFilterAttributesCheckBoxShown = true;
            CvStubContents.IsModelViewComboBoxShown = true;

            CvStubContents.IsGroupListShown = true;
            CvStubContents.IsGroupListPopUpMenuShown = true;
            CvStubContents.IsGroupListPopUpMenuAddShown = true;
            CvStubContents.IsGroupListPopUpMenuEditShown = true;
            CvStubContents.IsGroupListPopUpMenuRemoveShown = true;

            CvStubContents.IsElementListShown = true;
            CvStubContents.IsElementListPopUpMenuShown = true;
            CvStubContents.IsElementListPopUpMenuMoveToGroupShown = true;
            CvStubContents.IsElementListPopUpMenuCopyToGroupShown = true;
            CvStubContents.IsElementListPopUpMenuRemoveFromGroupShown = true;
        }
    }
    /// <summary>
    /// Has no override, so contents initialisation is whatever CvWidgetOption does.
    /// </summary>
    public class CvAssemblyTreeOption : CvWidgetOption<CvAssemblyTreeInfo>
    {
        public CvAssemblyTreeOption(AtWidget widget)
            : base(widget) { }
    }
    public class CvPropertyTableOption : CvWidgetOption<CvPropertyTableInfo>
    {
        public CvPropertyTableOption(AtWidget widget)
            : base(widget) { }
    }
    public class Cv3DViewOption : CvWidgetOption<Cv3DViewInfo>
        {
        public Cv3DViewOption(AtWidget widget)
            : base(widget) { }

        /// <summary>
        /// Switches on the 3D view stub controls: selection clearing, fit mode, rendering and color
        /// map selectors, single view control, pop-up menu items, reload and show-PMI-at-start-up.
        /// </summary>
        protected override void OnInitContents()
        {
            // StubContents 非表示状態で利用可能な表示はすべて表示に設定する
            CvStubContents.IsClearSelectionButtonShown = true;
            CvStubContents.IsFitModeSelectorShown = true;
            CvStubContents.IsRenderingModeComboBoxShown = true;
            CvStubContents.IsAssemblyColorMapComboBoxShown = true;
            CvStubContents.IsSingleViewModeControllerShown = true;
            CvStubContents.IsPopUpMenuButtonShown = true;
            CvStubContents.IsPopUpMenuShowPMIShown = true;
            CvStubContents.IsPopUpMenuShowUnselectedPartsShown = true;
            CvStubContents.IsPopUpMenuShowGvtExcludeShown = true;
            CvStubContents.IsPopUpMenuHighlightWithTransparentFacesShown = true;
            CvStubContents.IsReloadButtonShown = true;
            CvStubContents.IsShowPmiAtStartUpShown = true;
        }
    }
    public class CvColorBarOption : CvWidgetOption<CvColorBarInfo>
    {
        public CvColorBarOption(AtWidget widget)
            : base(widget) { }
    }
    public class CvComponentSummaryOption : CvWidgetOption<CvComponentSummaryInfo>
    {
        public CvComponentSummaryOption(AtWidget widget)
            : base(widget) { }

        /// <summary>
        /// Switches on only the assembly and part filters and the name search box.
        /// </summary>
        protected override void OnInitContents()
        {
            // StubContents 非表示状態で利用可能な表示はすべて表示に設定する
            CvStubContents.IsFilterAssemblyCheckBoxShown = true;
            CvStubContents.IsFilterPartCheckBoxShown = true;
            CvStubContents.IsSearchNameTextBoxShown = true;
        }
    }
    public class CvTypeSummaryOption : CvWidgetOption<CvTypeSummaryInfo>
    {
        public CvTypeSummaryOption(AtWidget widget)
            : base(widget) { }

        /// <summary>
        /// Switches on only the geometry, PMI and attribute filter check boxes.
        /// </summary>
        protected override void OnInitContents()
        {
            // StubContents 非表示状態で利用可能な表示はすべて表示に設定する
            CvStubContents.IsFilterGeometryCheckBoxShown = true;
            CvStubContents.IsFilterPMICheckBoxShown = true;
            CvStubContents.IsFilterAttributesCheckBoxShown = true;
        }
    }
    public class CvCadInfoOption : CvWidgetOption<CvCadInfoInfo>
    {
        public CvCadInfoOption(AtWidget widget)
            : base(widget) { }
    }
    public class CvExecPropertyOption : CvWidgetOption<CvExecPropertyInfo>
    {
        public CvExecPropertyOption(AtWidget widget)
            : base(widget) { }
    }
    public class CvValidationSettingOption : CvWidgetOption<CvValidationSettingInfo>
    {
        public CvValidationSettingOption(AtWidget widget)
            : base(widget) { }
    }

    // WidgetOption のファクトリー
    public class WidgetOptionFactory<T, U> : IWidgetOptionFactory where T : WidgetInfo, new() where U : WidgetOption<T>
    {
        /// <summary>
        /// Built once per factory. Its constructor reads the T resource, so creating the factory
        /// performs that read.
        /// </summary>
        WidgetInfo _info;
        Func<AtWidget, U> _createOption;

        /// <summary>
        /// createOption is kept and invoked again on every Create call.
        /// </summary>
        public WidgetOptionFactory(Func<AtWidget, U> createOption)
        {
            _info = new T();
            _createOption = createOption;
        }

        /// <summary>
        /// Defers to WidgetInfo.IsCorrespond on the stored info, which also checks the widget's
        /// data model.
        /// </summary>
        public bool IsCorrespond(AtWidget widget)
        {
            return _info.IsCorrespond(widget);
        }
        /// <summary>
        /// DisplayType must match. A null dataType skips the data check; otherwise it must equal
        /// the info's DataModelType. Example: an info with null DataModelType gives false when
        /// asked with a non-null dataType, but true for the same display type with null.
        /// </summary>
        public bool IsCorrespond(WidgetType displayType, DataType? dataType)
        {
            if (_info.DisplayType != displayType) return false;
            if (dataType != null)
            {
                if(_info.DataModelType != dataType) return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the delegate each time; whether it returns a new option per call is up to the
        /// delegate.
        /// </summary>
        public IWidgetOption Create(AtWidget widget)
        {
            return _createOption(widget);
        }
    }
}
