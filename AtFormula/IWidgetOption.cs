/*
 * Contract for a widget's option object and the factory that builds it. A factory says whether it
 * fits a widget, or a display type with an optional data type, and Create builds the disposable
 * option that exposes metadata, data source and appearances.
 */
using AtFormula.Metadata;
using System;
using System.Collections.Generic;

namespace AtFormula
{
    public interface IWidgetOption : IDisposable
    {
        WidgetType DisplayType { get; }      //　UI的なウィジェットの種類
        IEnumerable<DataSourceType> AcceptableDataSourceType { get; }   //　このウィジェットで使用することが可能なデータソースの種類
        ActualWidgetType Type { get; }      //　ウィジェットの実質的な種類
        DataType? FormulaDataModelType { get; }   //　そのウィジェットが処理できるデータの型
        AtWidget Widget { get; }
        WidgetInfo Info { get; }
        AtDataSource DataSource { get; set; }
        AtAppearance Appearance { get; }
        AtAppearance HeaderAppearance { get; }
    }

    public interface IWidgetOptionFactory
    {
        IWidgetOption Create(AtWidget widget);
        bool IsCorrespond(AtWidget widget);
        bool IsCorrespond(WidgetType displayType, DataType? dataType);
    }
}
