/*
 * Event message carrying the formula item whose data source changed, together with the new and
 * previous sources, all set once at construction.
 */
namespace AtFormula.Interactions
{
    public class DataSourceChanged
    {
        public AtFormulaBase Item { get; private set; }
        public AtDataSource DataSource { get; private set; }
        public AtDataSource DataSourcePrev { get; private set; }

        public DataSourceChanged(AtFormulaBase item, AtDataSource dataSource, AtDataSource dataSourcePrev)
        {
            Item = item;
            DataSource = dataSource;
            DataSourcePrev = dataSourcePrev;
        }
    }
}
