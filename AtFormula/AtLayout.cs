using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace AtFormula
{
    /// <summary>
    /// Layout of formula: appearances and widgets
    /// </summary>
    public class AtLayout : AtFormulaBase
    {
        /// <summary>
        /// Parent formula
        /// </summary>
        internal AtFormula _formula;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="formula"></param>
        public AtLayout(AtFormula formula)
        {
            this._formula = formula;
        }

        /// <summary>
        /// Appearances; read before the widgets, whose options look them up
        /// </summary>
        public ObservableCollection<AtAppearance> Appearances { get; } = new ObservableCollection<AtAppearance>();

        /// <summary>
        /// Widgets; a widget adds and removes itself
        /// </summary>
        public ObservableCollection<AtWidget> Widgets { get; } = new ObservableCollection<AtWidget>();

        /// <summary>
        /// Find a widget by its id; null or an unknown id gives null
        /// </summary>
        public AtWidget FindWidgetById(string id)
        {
            return id == null ? null : this.Widgets.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Find an appearance by its id; null or an unknown id gives null
        /// </summary>
        public AtAppearance FindAppearanceById(string id)
        {
            return id == null ? null : this.Appearances.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Remove the appearances that no widget or column refers to
        /// </summary>
        public void CleanUp()
        {
            var usedIds = this.Widgets
                .SelectMany(w => new[] { w.AppearanceIds?.Base, w.AppearanceIds?.Header }
                    .Concat(w.TableContents?.Columns.Select(c => c.AppearanceId) ?? Enumerable.Empty<string>()))
                .ToList();
            this.Appearances.Where(x => !usedIds.Contains(x.Id)).ToList().ForEach(x => x.Dispose());
        }

        /// <summary>
        /// The deserializer builds the children without parent, so the parent link is restored here
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            this.Appearances.ToList().ForEach(x => x._layout = this);
            this.Widgets.ToList().ForEach(x => x._layout = this);
        }
    }
}
