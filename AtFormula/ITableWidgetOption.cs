/*
 * Contract for a table widget option: it exposes live Columns and Filters collections and the
 * operations that edit them. MoveColumn takes a direction flag and returns an int whose meaning is
 * left to the implementation.
 */
using System.Collections.ObjectModel;

namespace AtFormula
{
    public interface ITableWidgetOption : IWidgetOption
    {
        ObservableCollection<AtWidget.Column> Columns { get; }
        ObservableCollection<AtDataModel.Filter> Filters { get; }

        void AddColumn();       // カラムの追加 UI:カラム/フィルタリングタブ オプションコンテキストメニューよりの追加
        void DeleteColumn(AtWidget.Column column);  //　カラムの削除　
        int MoveColumn(AtWidget.Column column, bool up);  //　カラムの順序変更
        void AddFilter();       // フィルタの追加 UI:カラム/フィルタリングタブ オプションコンテキストメニューよりの追加
        void DeleteFilter(AtDataModel.Filter filter);   //　フィルタの削除
    }
}
