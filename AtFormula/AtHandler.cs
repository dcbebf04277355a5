using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AtFormula
{
    /// <summary>
    /// Saved form of a trigger action: its triggers, listeners and inputs
    /// </summary>
    public class AtHandler : AtFormulaBase
    {
        /// <summary>
        /// Event of the trigger widget
        /// </summary>
        public class Trigger : AtHandler
        {
            private string _event;

            /// <summary>
            /// Joins the owning handler; the deserializer passes null
            /// </summary>
            public Trigger(AtHandler handler) : base(handler)
            {
                handler?.Triggers.Add(this);
            }

            public string Event
            {
                get => this._event;
                set => this.Set(ref this._event, value);
            }
        }

        /// <summary>
        /// Method of the target widget
        /// </summary>
        public class Listener : AtHandler
        {
            private string _method;
            private Dictionary<string, object> _arguments;

            /// <summary>
            /// Joins the owning handler; the deserializer passes null
            /// </summary>
            public Listener(AtHandler handler) : base(handler)
            {
                handler?.Listeners.Add(this);
            }

            public string Method
            {
                get => this._method;
                set => this.Set(ref this._method, value);
            }

            public Dictionary<string, object> Arguments
            {
                get => this._arguments;
                set => this.Set(ref this._arguments, value);
            }

            /// <summary>
            /// The filter key is read back as string[], as TriggerAction reads it
            /// </summary>
            /// <param name="context"></param>
            [OnDeserialized]
            // ReSharper disable once UnusedMember.Local
            private void OnDeserialized(StreamingContext context)
            {
                if (this.Arguments != null && this.Arguments.TryGetValue("filterKey", out var filterKey))
                {
                    this.Arguments["filterKey"] = filterKey is JArray array ? array.ToObject<string[]>()
                        : filterKey == null ? new string[0] : new[] { filterKey.ToString() };
                }
            }
        }

        /// <summary>
        /// Input of the service
        /// </summary>
        public class Input : AtHandler
        {
            private string _property;
            private string _objectKey;
            private string _dataModelId;
            private string _data;

            /// <summary>
            /// Joins the owning handler; the deserializer passes null
            /// </summary>
            public Input(AtHandler handler) : base(handler)
            {
                handler?.Inputs.Add(this);
            }

            public string Property
            {
                get => this._property;
                set => this.Set(ref this._property, value);
            }

            public string ObjectKey
            {
                get => this._objectKey;
                set => this.Set(ref this._objectKey, value);
            }

            public string DataModelId
            {
                get => this._dataModelId;
                set => this.Set(ref this._dataModelId, value);
            }

            public string Data
            {
                get => this._data;
                set => this.Set(ref this._data, value);
            }
        }

        private string _id;
        private string _serviceName;
        private string _widgetId;

        /// <summary>
        /// Constructor of a handler, with a generated id
        /// </summary>
        public AtHandler()
        {
            this._id = Guid.NewGuid().ToString();
            this.Triggers = new List<Trigger>();
            this.Listeners = new List<Listener>();
            this.Inputs = new List<Input>();
        }

        /// <summary>
        /// Constructor of a part of a handler, which holds no parts itself
        /// </summary>
        protected AtHandler(AtHandler handler)
        {
        }

        /// <summary>
        /// Identity
        /// </summary>
        public string Id
        {
            get => this._id;
            set => this.Set(ref this._id, value);
        }

        /// <summary>
        /// Name of the service, "pass" without one
        /// </summary>
        public string ServiceName
        {
            get => this._serviceName;
            set => this.Set(ref this._serviceName, value);
        }

        /// <summary>
        /// Id of the widget of this part
        /// </summary>
        public string WidgetId
        {
            get => this._widgetId;
            set => this.Set(ref this._widgetId, value);
        }

        public List<Trigger> Triggers { get; private set; }

        public List<Listener> Listeners { get; private set; }

        public List<Input> Inputs { get; private set; }

        /// <summary>
        /// The input at the index, null past the end
        /// </summary>
        public Input GetInput(int index)
        {
            return this.Inputs.ElementAtOrDefault(index);
        }
    }
}
