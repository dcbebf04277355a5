using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace AtFormula
{
    /// <summary>
    /// Metadata of formula: data sources and the data models that refer to them
    /// </summary>
    public class AtMetadata : AtFormulaBase
    {
        /// <summary>
        /// Parent formula
        /// </summary>
        internal AtFormula _formula;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="formula"></param>
        public AtMetadata(AtFormula formula)
        {
            this._formula = formula;
        }

        /// <summary>
        /// Data sources; a data source adds and removes itself
        /// </summary>
        public ObservableCollection<AtDataSource> DataSources { get; } = new ObservableCollection<AtDataSource>();

        /// <summary>
        /// Data models; a data model adds and removes itself
        /// </summary>
        public ObservableCollection<AtDataModel> DataModels { get; } = new ObservableCollection<AtDataModel>();

        /// <summary>
        /// Find a data source by its id; null or an unknown id gives null
        /// </summary>
        public AtDataSource FindDataSourceById(string id)
        {
            return id == null ? null : this.DataSources.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Find a data model by its id; null or an unknown id gives null
        /// </summary>
        public AtDataModel FindDataModelById(string id)
        {
            return id == null ? null : this.DataModels.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Remove the data models that no widget refers to
        /// </summary>
        public void CleanUp()
        {
            this.DataModels
                .Where(x => !this._formula.Layout.Widgets.Any(w => w.DataModelId == x.Id))
                .ToList().ForEach(x => x.Dispose());
        }

        /// <summary>
        /// The deserializer builds the children without parent, so the parent link is restored here
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            this.DataSources.ToList().ForEach(x => x._metadata = this);
            this.DataModels.ToList().ForEach(x => x._metadata = this);
        }
    }
}
