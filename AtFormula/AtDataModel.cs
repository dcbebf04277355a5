using FirstFloor.ModernUI.Presentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using AtFormula.Interactions;
using AtFormula.Metadata;
using Reactive.Bindings.Extensions;

namespace AtFormula
{
    /// <summary>
    /// Sub classification of metadata
    /// </summary>
    public class AtDataModel : AtFormulaBase
    {
        /// <summary>
        /// Filter with an object key
        /// </summary>
        public class Filter : AtFormulaBase
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="objKey">Object key</param>
            public Filter(string objKey)
            {
                // A null key yields a bare filter with no type and no paths; the deserializer uses
                // this path and fills the properties from JSON.
                if (objKey == null)
                {
                    return;
                }

                // FilterType is set before ObjectKey so the key is stored as given, since
                // IsPriorityFilter is still false here.
                this.FilterType = FilterListType.Include.ToString();
                this.ObjectKey = objKey;
            }

            /// <summary>
            /// Path of filter
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<string> FilterPaths { get; set; } =
                new ObservableCollection<string>();

            /// <summary>
            /// Strings of filter
            /// </summary>
            public ObservableCollection<string> FilterStrings { get; } =
                new ObservableCollection<string>();

            /// <summary>
            /// A Proxy for Object Filter Path
            /// </summary>
// ReSharper disable once UnusedMember.Local
            [JsonProperty("filterPaths")]
            private string[][] ObjectFilterPaths_ForSerialization { get; set; }

            /// <summary>
            /// Type of filter list
            /// </summary>
            [DefaultValue(FilterListType.Include)]
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
            public string FilterType
            {
                get => _filterType;
                set => Set(ref _filterType, value);
            }

            /// <summary>
            /// Whether this is a priority filter
            /// </summary>
            public bool IsPriorityFilter
            {
                get => _isPriorityFilter;
                set => Set(ref _isPriorityFilter, value);
            }

            /// <summary>
            /// These backing fields sit after the properties but behave the same; only the JSON
            /// attributes on the properties matter to serialization.
            /// </summary>
            private string _filterType;
            private bool _isPriorityFilter;

            /// <summary>
            /// Query specified filter string
            /// </summary>
            /// <param name="val"></param>
            /// <returns></returns>
            public bool Contains(string val)
            {
                return this.FilterStrings.Contains(val);
            }

            /// <summary>
            /// Add a new string of filter
            /// </summary>
            /// <param name="val"></param>
            public void Add(string val)
            {
                // Keeps FilterStrings free of duplicates when filled through Add; direct edits to
                // the collection bypass this check.
                if (!this.FilterStrings.Contains(val))
                {
                    this.FilterStrings.Add(val);
                }
            }

            /// <summary>
            /// Remove from filter
            /// </summary>
            /// <param name="val"></param>
            public void Remove(string val)
            {
                this.FilterStrings.Remove(val);
            }

            /// <summary>
            /// Object key which is defined in ATS
            /// </summary>
            [JsonIgnore]
            public string ObjectKey
            {
                get
                {
                    // An empty path list means no key has been set; callers get null rather than
                    // an exception.
                    if (this.FilterPaths.Count == 0)
                    {
                        return null;
                    }

                    return this.FilterPaths[0];
                }

                set
                {
                    if (this.FilterPaths.Count == 0)
                    {
                        // A placeholder slot is created so index 0 always exists before comparison
                        // and assignment.
                        this.FilterPaths.Add(string.Empty);
                    }

                    // A priority filter always stores "type" as its key, whatever value is passed
                    // in.
                    var objKey = this.IsPriorityFilter ? "type" : value;

                    // No change notification is raised when the stored key is unchanged, including
                    // after the priority substitution.
                    if (objKey == this.FilterPaths[0])
                    {
                        return;
                    }

                    this.FilterPaths[0] = objKey;
                    this.OnPropertyChanged();
                }
            }

            /// <summary>
            /// Convert the filter paths before serializing
            /// </summary>
            /// <param name="context"></param>
            [OnSerializing]
            // ReSharper disable once UnusedMember.Local
            void OnSerializing(StreamingContext context)
            {
                // Cleared first so a stale array from an earlier save is never written when
                // FilterPaths is null.
                this.ObjectFilterPaths_ForSerialization = null;
                if (this.FilterPaths != null)
                {
                    this.ObjectFilterPaths_ForSerialization = this.FilterPaths
                        .Select(fp => AtWidget.ObjectKeyToObjectPath(fp)).ToArray();
                }
            }

            /// <summary>
            /// Restore the filter paths after deserializing
            /// </summary>
            /// <param name="context"></param>
            [OnDeserialized]
            // ReSharper disable once UnusedMember.Local
            void OnDeserialized(StreamingContext context)
            {
                if (this.ObjectFilterPaths_ForSerialization != null)
                {
                    // Paths are appended, not replaced, so FilterPaths must be empty before
                    // deserialization; the constructor with a null key guarantees that.
                    this.ObjectFilterPaths_ForSerialization.ToList()
                        .ForEach(fp => this.FilterPaths.Add(AtWidget.ObjectPathToObjectKey(fp)));
                }

                // Only priority filters are normalized to anchored regular expressions.
                if (!this.IsPriorityFilter)
                {
                    return;
                }

                for (int i = 0; i < this.FilterStrings.Count; i++)
                {
                    // if the priority filter does not start with '^', this filter is calculated from milestone and the old ones are using default values.
                    // we ADD ^ and $ for those filter strings to show that it's a regular expression.
                    var filter = this.FilterStrings[i];
                    // Each string is made fully anchored, e.g. "abc" becomes "^abc$" and "^abc"
                    // becomes "^abc$"; already anchored strings stay as they are.
                    if (!filter.StartsWith("^"))
                    {
                        filter = filter.Insert(0, "^");
                    }

                    if (!filter.EndsWith("$"))
                    {
                        filter = filter.Insert(filter.Length, "$");
                    }
                    this.FilterStrings[i] = filter;
                }
            }

            /// <summary>
            /// Filter of string
            /// </summary>
            [JsonIgnore]
            public string FilterString
            {
                get
                {
                    if (this.FilterStrings.Count == 0)
                    {
                        return null;
                    }

                    return this.FilterStrings[0];
                }

                set
                {
                    // A null placeholder gives index 0 so the first assignment can go through the
                    // compare-and-set below. An empty filter already reads as null, so null leaves
                    // it empty.
                    if (this.FilterStrings.Count == 0)
                    {
                        if (value == null)
                        {
                            return;
                        }

                        this.FilterStrings.Add(null);
                    }

                    if (value == this.FilterStrings[0])
                    {
                        return;
                    }

                    this.FilterStrings[0] = value;
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Identity
        /// In this version, it's a random generated string from GUID.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Type of data model
        /// </summary>
        private DataType _type;

        /// <summary>
        /// Id of data source
        /// </summary>
        private string _dataSourceId;

        /// <summary>
        /// Parent metadata
        /// </summary>
        internal AtMetadata _metadata;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="metadata"></param>
        public AtDataModel(AtMetadata metadata)
        {
            // As with AtAppearance, a null parent skips registration and interactions;
            // deserialization restores the interactions in OnDeserialized.
            if (metadata != null)
            {
                this._metadata = metadata;
                metadata.DataModels.Add(this);
                this.SetInteraction();
            }
        }

        /// <summary>
        /// Subscriptions go into CompositeDisposable so they end when the model is disposed;
        /// calling this twice would double every handler.
        /// </summary>
        private void SetInteraction()
        {
            // Clear Data Model's DataSource when its DataSource been deleted.
            Interaction<Deleted>()
                .Select(x => x.Item as AtDataSource)
                .Where(x => x == this.DataSource)
                .Subscribe(x => { this.DataSource = null; })
                .AddTo(this.CompositeDisposable);
            // Follow the new Id of the DataSource when its Id has been changed
            Interaction<IdChanged>()
                .Subscribe(x =>
                {
                    // Only data source id changes matter; other items raising IdChanged are
                    // ignored.
                    var ds = x.Item as AtDataSource;
                    // Compares with the previous id so the model follows a rename, e.g.
                    // DataSource1 renamed to inputfile moves DataSourceId to inputfile.
                    if (ds != null && x.PrevId == this.DataSourceId)
                    {
                        this.DataSourceId = ds.Id;
                    }
                }).AddTo(this.CompositeDisposable);
        }

        /// <summary>
        /// Restore the interactions after deserializing
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            // Interactions are not serialized, so they are rebuilt here after the parent link is
            // restored.
            this.SetInteraction();
        }

        /// <summary>
        /// Remove this object from the parent <c>AtMetadata</c> object
        /// </summary>
        protected override void OnDispose()
        {
            // Removes itself from the parent list; throws if the model was created without
            // metadata.
            this._metadata.DataModels.Remove(this);
            base.OnDispose();
        }

        /// <summary>
        /// Check whether this type has filter option in official Implementation
        /// </summary>
        /// <param name="value">DataType</param>
        /// <returns></returns>
        private bool TypeHasFilter(DataType value)
        {
            // Only these types carry filters; any other type has Filters set to null.
            return new[] { DataType.ArrayOfComponentProperty, DataType.ArrayOfModelView, DataType.ArrayOfPMI,
                DataType.ArrayOfPrimitiveValueObject, DataType.ObjectOfUserAttrs }.Contains(value);
        }

        /// <summary>
        /// Identity
        /// In this version, it's a random generated string from GUID.
        /// </summary>
        public string Id
        {
            get => this._id;
            set => this.Set(ref this._id, value);
        }

        /// <summary>
        /// Type of data model
        /// </summary>
        public DataType Type
        {
            get => this._type;
            set
            {
                // Changing the type discards existing filters; setting the same type keeps them.
                if (this._type != value)
                {
                    this.Filters = TypeHasFilter(value) ? new ObservableCollection<Filter>() : null;
                }

                this.Set(ref this._type, value);
            }
        }

        /// <summary>
        /// Referring data source
        /// </summary>
        [JsonIgnore]
        public AtDataSource DataSource
        {
            // Resolved by id each time, so the reference stays correct after the source is
            // renamed; requires a parent metadata.
            get => this._metadata.FindDataSourceById(this.DataSourceId);
            set => this.DataSourceId = value?.Id;
        }

        /// <summary>
        /// Id of data source
        /// </summary>
        public string DataSourceId
        {
            get => this._dataSourceId;
            set
            {
                if (value == this._dataSourceId)
                {
                    return;
                }

                this.Set(ref this._dataSourceId, value);
                // DataSource is computed from DataSourceId, so its change is announced too.
                this.OnPropertyChanged(nameof(DataSource));
            }
        }

        /// <summary>
        /// List of filter target
        /// </summary>
        public ObservableCollection<Filter> Filters { get; protected set; }

        /// <summary>
        /// Referring the data source
        /// </summary>
        /// <returns></returns>
        public AtDataSource ReferDataSource()
        {
            return this.DataSource;
        }
    }
}
