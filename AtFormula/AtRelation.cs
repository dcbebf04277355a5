using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace AtFormula
{
    /// <summary>
    /// Relation of formula: the trigger actions linking widgets
    /// </summary>
    public class AtRelation : AtFormulaBase
    {
        /// <summary>
        /// Parent formula
        /// </summary>
        internal AtFormula _formula;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="formula"></param>
        public AtRelation(AtFormula formula)
        {
            this._formula = formula;
        }

        /// <summary>
        /// Trigger actions; only their handlers are saved
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<TriggerAction> TriggerActions { get; } = new ObservableCollection<TriggerAction>();

        /// <summary>
        /// A Proxy for the handlers of the trigger actions
        /// </summary>
        [JsonProperty("handlers")]
        private List<AtHandler> Handlers_ForSerialization { get; set; }

        /// <summary>
        /// Whether another link, neither handler nor ignoredHandler, already joins the trigger widget to the target widget
        /// </summary>
        public bool IsNotUniqueTriggerActionPair(AtHandler handler, AtWidget triggerWidget, AtWidget targetWidget, AtHandler ignoredHandler)
        {
            return this.TriggerActions.Any(x => x.Handler != handler && x.Handler != ignoredHandler
                && x.TriggerWidget == triggerWidget && x.TargetWidget == targetWidget);
        }

        /// <summary>
        /// Whether both widgets read a data source of the same type that is not the same one
        /// </summary>
        public bool IsNotSameDataSourcePair(AtWidget triggerWidget, AtWidget targetWidget)
        {
            var triggerDataSource = triggerWidget?.Option?.DataSource;
            var targetDataSource = targetWidget?.Option?.DataSource;
            return triggerDataSource != null && targetDataSource != null
                && triggerDataSource.Type == targetDataSource.Type && triggerDataSource != targetDataSource;
        }

        /// <summary>
        /// Remove the trigger actions whose trigger widget is gone, or whose target widget is gone
        /// where the service has an output (or there is none); printViews and openURL have no target
        /// </summary>
        public void CleanUp()
        {
            this.TriggerActions.Where(x => x.TriggerWidget == null || x.TargetWidget == null && (x.Service?.Output.Any() ?? true)).ToList().ForEach(x =>
            {
                x.Dispose();
                this.TriggerActions.Remove(x);
            });
        }

        [OnSerializing]
        // ReSharper disable once UnusedMember.Local
        private void OnSerializing(StreamingContext context)
        {
            this.Handlers_ForSerialization = this.TriggerActions.Select(x => x.Handler).ToList();
        }

        /// <summary>
        /// Rebuild one trigger action per handler read
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            this.Handlers_ForSerialization?.ForEach(x => this.TriggerActions.Add(new TriggerAction(x)));
            this.Handlers_ForSerialization = null;
        }
    }
}
