using FirstFloor.ModernUI.Presentation;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Runtime.Serialization;
using AtFormula.Interactions;

namespace AtFormula
{
    /// <summary>
    /// Data source layer of metadata
    /// </summary>
    public class AtDataSource : AtFormulaBase
    {
        /// <summary>
        /// Character set parameter
        /// </summary>
        public class CharsetParameter_ : NotifyPropertyChanged
        {
            /// <summary>
            /// Character set
            /// </summary>
            public string Charset
            {
                // Defaults to UTF-8 when no charset is given.
                get => this._charset;
                set => this.Set(ref this._charset, value);
            }

            private string _charset = "UTF-8";
        }

        /// <summary>
        /// Text CSV parameter
        /// </summary>
        public class TextCsvParameter_ : CharsetParameter_
        {
            /// <summary>
            /// List separator, e.g. comma
            /// </summary>
            public string ListSeparator
            {
                get => this._listSeparator;
                set => this.Set(ref this._listSeparator, value);
            }

            /// <summary>
            /// Header line
            /// </summary>
            public bool HeaderLine
            {
                get => this._headerLine;
                set => this.Set(ref this._headerLine, value);
            }

            /// <summary>
            /// Decimal symbol, e.g. period
            /// </summary>
            public string DecimalSymbol
            {
                get => this._decimalSymbol;
                set => this.Set(ref this._decimalSymbol, value);
            }

            private string _listSeparator = ",";
            private bool _headerLine = true;
            private string _decimalSymbol = ".";
        }

        /// <summary>
        /// Text plain parameter
        /// </summary>
        public class TextPlainParameter_ : CharsetParameter_
        {
        }

        /// <summary>
        /// A key word of input file key for viewer DPS
        /// </summary>
        public const string InputFileKey = "inputfile";

        /// <summary>
        /// A key word of the eligibility result key
        /// </summary>
        public const string CVResultDataSourceKey = "ely_cv_result_source";

        /// <summary>
        /// Identity
        /// </summary>
        private string _id;

        /// <summary>
        /// Type of source data
        /// </summary>
        private DataSourceType _type = DataSourceType.ENF;

        /// <summary>
        /// Decide it works with attachment or not
        /// </summary>
        private bool _attachment;

        /// <summary>
        /// Description of data source
        /// </summary>
        private string _description;

        /// <summary>
        /// CSV parameter
        /// </summary>
        private TextCsvParameter_ _textCsvParameter;

        /// <summary>
        /// Text plain parameter
        /// </summary>
        private TextPlainParameter_ _textPlainParameter;

        /// <summary>
        /// Parent metadata
        /// </summary>
        internal AtMetadata _metadata;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="metadata"></param>
        public AtDataSource(AtMetadata metadata)
        {
            // A null parent leaves the source without id and interactions; the deserializer fills
            // these in.
            if (metadata == null)
            {
                return;
            }

            this._metadata = metadata;
            // The id is made before adding to the list, so the new source does not collide with
            // itself.
            this.Id = this.MakeDataSourceID();
            metadata.DataSources.Add(this);
            this.SetInteraction();
        }

        private void SetInteraction()
        {
            // Skips the current value, so only later type changes reset parameters and id.
            this.ObserveProperty(x => x.Type, false)
                .Subscribe(t =>
                {
                    // Switching type replaces the parameter objects, so settings of the old type
                    // are lost; the type not selected gets null.
                    this.TextCsvParameter = (t == DataSourceType.CSV) ? new TextCsvParameter_() : null;
                    this.TextPlainParameter = (t == DataSourceType.Text) ? new TextPlainParameter_() : null;
                    if (t == DataSourceType.CV)
                    {
                        // A CV source always takes the fixed result key; switching away gives it a
                        // fresh generated id.
                        this.Id = CVResultDataSourceKey;
                    }
                    else if (this.Id == CVResultDataSourceKey)
                    {
                        this.Id = this.MakeDataSourceID();
                    }
                }).AddTo(this.CompositeDisposable);
        }

        /// <summary>
        /// Version change due to addition of setting TextPlain data source on conversion.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        // ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            // Interactions are rebuilt first so later changes to Type behave as in a newly made
            // source.
            this.SetInteraction();

            // Files before 1.12 had no text parameter, so Text sources get default ones on load.
            if (AtFormula.Instance.IsOlderVersion("1.12") && this.Type == DataSourceType.Text)
            {
                this.TextPlainParameter = new TextPlainParameter_();
            }
        }

        /// <summary>
        /// Generate a identity which references by data model
        /// </summary>
        /// <returns></returns>
        private string MakeDataSourceID()
        {
            // Returns the first free id, e.g. with inputfile and DataSource2 taken an ENF source
            // gets DataSource2 skipped and DataSource3 chosen; only the first candidate of an ENF
            // source is inputfile.
            for (int i = 1; ; i++)
            {
                var dataSourceCandidateID = i == 1 && this.Type == DataSourceType.ENF ?
                    InputFileKey : string.Format("DataSource{0}", i);
                if (!this._metadata.DataSources.Any(x => x.Id == dataSourceCandidateID))
                {
                    return dataSourceCandidateID;
                }
            }
        }

        /// <summary>
        /// Remove this object from the parent <c>AtMetadata</c> object
        /// </summary>
        protected override void OnDispose()
        {
            // Deleted is raised before removal so data models can clear their reference while the
            // source is still listed; the base Dispose raises Deleted again.
            AtFormula._interaction.OnNext(new Deleted(this));
            this._metadata.DataSources.Remove(this);
            base.OnDispose();
        }

        /// <summary>
        /// Identity
        /// </summary>
        public string Id
        {
            get => this._id;
            set
            {
                if (value == this._id)
                {
                    return;
                }

                var prevId = this._id;
                this.Set(ref this._id, value);
                // No IdChanged is raised for the first id, since no model can refer to a source
                // that had none.
                if (prevId != null)
                {
                    // Data models listening for IdChanged update their DataSourceId to follow this
                    // rename.
                    AtFormula._interaction.OnNext(new IdChanged(this, prevId));
                }
            }
        }

        /// <summary>
        /// Type of source data
        /// </summary>
        public DataSourceType Type
        {
            get => this._type;
            set
            {
                if (value == this._type)
                {
                    return;
                }

                this.Set(ref this._type, value);
                AtFormula._interaction.OnNext(new TypeChanged(this));
            }
        }

        /// <summary>
        /// Decide it works with attachment or not
        /// </summary>
        public bool Attachment
        {
            get => this._attachment;
            set => this.Set(ref this._attachment, value);
        }

        /// <summary>
        /// Description of data source
        /// </summary>
        public string Description
        {
            get => this._description;
            set => this.Set(ref this._description, value);
        }

        /// <summary>
        /// CSV parameter
        /// </summary>
        public TextCsvParameter_ TextCsvParameter
        {
            get => this._textCsvParameter;
            set => this.Set(ref this._textCsvParameter, value);
        }

        /// <summary>
        /// Text plain parameter
        /// </summary>
        public TextPlainParameter_ TextPlainParameter
        {
            get => this._textPlainParameter;
            set => this.Set(ref this._textPlainParameter, value);
        }
    }
}
