/*
 * Holds the root formula object with its metadata, layout and relation, reads and writes it as
 * JSON wrapped in a single top-level property, and offers a command-line entry point that rewrites
 * an old formula file at the current version. Every constructed AtFormula assigns itself to the
 * static Instance, so the object built by deserialization becomes the current formula and is
 * reached through Instance instead of through a return value. During a load, LoadingFormula is set
 * by the deserializing callback and cleared in Load's finally block. The static subject carries
 * event objects such as Loaded, which subscribers filter by type.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using AtFormula.Interactions;
using FirstFloor.ModernUI.Presentation;
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace AtFormula
{
    public class AtFormula : AtFormulaBase
    {
        /// <summary>
        /// Load formula from file
        /// </summary>
        /// <param name="filePath"></param>
        public void Load(string filePath)
        {
            // On any failure, Instance is replaced with a fresh empty formula before the exception
            // is rethrown, so it does not keep pointing at the partly deserialized one.
            try
            {
                var json = File.ReadAllText(filePath);
                var settings = new JsonSerializerSettings();
                // The result is discarded on purpose: the AtFormula constructor run by the
                // deserializer has already stored the loaded object in Instance.
                JsonConvert.DeserializeObject<TopObject>(json, settings);
            }
            catch (Exception)
            {
                Instance = new AtFormula();
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so subscribers always get Loaded. The flag
                // is cleared on whichever object Instance holds at that point.
                _interaction.OnNext(new Loaded());
                Instance.LoadingFormula = false;
            }
        }

        /// <summary>
        /// Output file
        /// </summary>
        /// <param name="filePath"></param>
        public void Save(string filePath)
        {
            File.WriteAllText(filePath, this.ToJson());
        }

        /// <summary>
        /// Clean data
        /// </summary>
        public void CleanUp()
        {
            this.Metadata.CleanUp();
            this.Layout.CleanUp();
            this.Relation.CleanUp();
        }

        /// <summary>
        /// JSON
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            // Property names are camel-cased, values equal to their defaults are left out, and
            // enums are written as names instead of numbers.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Ignore,
                Formatting = Formatting.Indented,
            };
            settings.Converters.Add(new StringEnumConverter());

            // The wrapper produces a top-level "formula" property. Load requires that property
            // through JsonRequired, so a file without it fails to load.
            return JsonConvert.SerializeObject(new TopObject { Formula = this }, settings);
        }

        /// <summary>
        /// Before saving, carousel widgets are single selectable,
        /// except view carousel widgets used by the "printViews" service.
        /// </summary>
        /// <param name="context"></param>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Order matters here. Every carousel is first made single-selectable, and only
            // afterwards are the view carousels of "printViews" actions switched back to
            // multi-selectable.
            Instance.Layout.Widgets.ToList().ForEach(widget =>
            {
                if (widget.Type == ActualWidgetType.Carousel)
                {
                    widget.MultiSelectable = false;
                }
            });

            Instance.Relation.TriggerActions.ToList().ForEach(x =>
            {
                if (x.Service?.Name == "printViews" && x.ViewCarouselWidget != null)
                {
                    x.ViewCarouselWidget.MultiSelectable = true;
                }
            });
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // The deserializer has already called the constructor, so Instance is the object being
            // filled here.
            Instance.LoadingFormula = true;
        }

        [OnDeserialized]
// ReSharper disable once UnusedMember.Local
        private void OnDeserialized(StreamingContext context)
        {
            // Runs after the nested objects are complete. Their own callbacks that call
            // IsOlderVersion still see the version read from the file, and only afterwards is it
            // stamped to the current version, so a later Save writes 1.12.
            Version = CurrentVersion.ToString();
        }

        /// <summary>
        /// Show the updated Formula TA popup-> only in ATS
        /// </summary>
        [JsonIgnore]
        public bool UpdatedFormulaTAPopup { get; set; }

        /// <summary>
        /// Check if the formula object have finished loading from file
        /// </summary>
        [JsonIgnore]
        public bool LoadingFormula { get; set; }

        public string Version
        {
            get => _version;
            set
            {
                // A newer file is rejected while it is being read. Main recognises this exception
                // by its message. A null or malformed string makes the Version constructor throw
                // instead.
                if (IsNewerVersion(value))
                {
                    throw new Exception("FormulaIsNewerVersion");
                }
                _version = value;
            }
        }

        /// <summary>
        /// Metadata of formula
        /// </summary>
        public AtMetadata Metadata { get; private set; }

        /// <summary>
        /// Layout of formula
        /// </summary>
        public AtLayout Layout { get; private set; }

        /// <summary>
        /// Relation of formula
        /// </summary>
        public AtRelation Relation { get; private set; }

        /// <summary>
        /// Version string
        /// </summary>
        private string _version;

        /// <summary>
        /// Get current version that is supported by current code
        /// </summary>
        /// <returns></returns>
        public static readonly Version CurrentVersion = new Version(1, 12);

        /// <summary>
        /// Get current As formula
        /// </summary>
        /// <returns></returns>
        public static AtFormula Instance { get; private set; } = new AtFormula();

        /// <summary>
        /// Subject
        /// </summary>
        internal static Subject<object> _interaction { get; } = new Subject<object>();

        /// <summary>
        /// Get stream of events
        /// </summary>
        public static IObservable<object> Interaction => _interaction.AsObservable();        

        /// <summary>
        /// Constructor
        /// </summary>
        public AtFormula()
        {
            // Assigned before anything else, so the children created next and any later reader of
            // Instance see this object.
            Instance = this;
            // Goes through the checking setter. The current version is never newer than itself, so
            // this cannot throw.
            this.Version = CurrentVersion.ToString();
            this.Metadata = new AtMetadata(this);
            this.Layout = new AtLayout(this);
            this.Relation = new AtRelation(this);
            UpdatedFormulaTAPopup = false;
            LoadingFormula = false;
        }

        /// <summary>
        /// For file container
        /// </summary>
        class TopObject
        {
            [JsonRequired]
            public AtFormula Formula { get; set; }
        }

        /// <summary>
        /// Check if the file is newer than this module
        /// </summary>
        /// <param name="versionToCompare">The version of formula file</param>
        /// <returns>Return true if versionToCompare is newer than this module, Return false otherwise.</returns>
        public static bool IsNewerVersion(string versionToCompare)
        {
            // The Version type compares each part numerically, so "1.3" is older than the current
            // 1.12 (3 < 12) while "1.13" is newer and makes this return true.
            Version current = new Version(versionToCompare);
            return CurrentVersion.CompareTo(current) < 0;
        }

        /// <summary>
        /// Update the old formula to newly added version here.
        /// </summary>
        /// <param name="versionToCompare">The version that you want to compare with the updating version.</param>
        /// <returns>Return true if the current version is older than this module version, Return false otherwise</returns>
        public bool IsOlderVersion(string versionToCompare)
        {
            // This compares the formula's own version against the argument. For example, a formula
            // at "1.3" checked against "1.12" gives 3 < 12, so the result is true and the upgrade
            // code runs.
            Version current = new Version(this.Version);
            return current.CompareTo(new Version(versionToCompare)) < 0;
        }

        #region DPSUpdateExe
        /// <summary>
        /// These are the process exit codes. The OnExecute handler returns them, and Main passes
        /// them back through Execute.
        /// </summary>
        private const int ErrorBadArguments = 160;
        private const int ErrorFileNotFound = 2;
        private const int ErrorNewerVersion = 67;
        private const int ErrorInvalidFormula = 66;
        private const int ErrorFormulaFormat = 65;
        private const int FormulaConverted = 0;

        // Check the output option value has json extension.
        private static bool HasJsonExtension(string source)
        {
            return source.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Update a version of formulas
        /// </summary>
        /// <param name="argsStrings"></param>
        /// <returns></returns>
        public static int Main(string[] argsStrings)
        {
            // Called with no arguments at all, the updater does nothing and reports success.
            if (argsStrings == null || argsStrings.Length == 0)
            {
                return FormulaConverted;
            }

            // With throwOnUnexpectedArg set, an unknown option makes Execute throw instead of
            // being ignored.
            var application = new CommandLineApplication(throwOnUnexpectedArg: true)
            {
                Name = "FormulaUpdater",
                Description = "Update old DPS formulas to the latest version",
                ExtendedHelpText =
                    "This is the formula updater app to update your old DPS formulas to the latest version."
            };

            application.HelpOption("-?|-h|--help");

            var outputOption = application.Option("-o|--output <optionvalue>",
                "The file path for the updated formula. It should be a JSON format.", CommandOptionType.SingleValue);

            var inputOption = application.Option("-i|--input <optionvalue>",
                "The file path for the formula you want to update. It should be a JSON format.",
                CommandOptionType.SingleValue);

            application.OnExecute(() =>
            {
                // Both options must be present and both must end in ".json", compared without
                // regard to case, so "a.JSON" passes. Anything else falls through to the
                // bad-arguments code.
                if (outputOption.HasValue() && inputOption.HasValue() &&
                    HasJsonExtension(outputOption.Value()) &&
                    HasJsonExtension(inputOption.Value()))
                {
                    var fileInput = inputOption.Value();
                    var fileOutput = outputOption.Value();

                    Console.WriteLine("DPS Formula Updater Started.");
                    Console.WriteLine("[INFO] Input Formula: {0}", fileInput);
                    Console.WriteLine("[INFO] Output Formula: {0}", fileOutput);
                    if (!File.Exists(fileInput))
                    {
                        Console.WriteLine("[ERROR] Cannot find the following DPS formula file {0}", fileInput);
                        return ErrorFileNotFound;
                    }

                    try
                    {
                        // Load is called on the current instance but replaces Instance with the
                        // loaded formula. Every later use of Instance therefore refers to the
                        // file's contents.
                        AtFormula.Instance.Load(fileInput);
                    }
                    catch (Exception e)
                    {
                        // Newtonsoft reports an exception thrown by a property setter as the inner
                        // exception of its own, so the newer-version marker is looked for there.
                        if (e.InnerException != null && e.InnerException.Message.Contains("FormulaIsNewerVersion"))
                        {
                            Console.WriteLine(
                                "[ERROR] Cannot parse the following DPS formula as the version is newer than this module knows. Please update your 3DxSUITE module. {0}",
                                fileInput);
                            return ErrorNewerVersion;
                        }
                        Console.WriteLine(
                            "[ERROR] Cannot parse the following DPS formula.Please check if the formula structure is correct. {0}. {1}",
                            fileInput, e.Message);
                        return ErrorInvalidFormula;
                    }

                    try
                    {
                        Console.WriteLine("[INFO] Save updated DPS formula.");
                        // Saving runs the OnSerializing callback, so the output also carries the
                        // carousel selectability adjustments.
                        AtFormula.Instance.Save(fileOutput);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("[ERROR] Cannot save the updated DPS formula. {0}", fileOutput);
                        return ErrorInvalidFormula;
                    }

                    // OnDeserialized has already set the version to the current one, so in
                    // practice this mainly confirms that the output file was written.
                    if (AtFormula.Instance.Version == CurrentVersion.ToString() && File.Exists(fileOutput))
                    {
                        Console.WriteLine("[INFO] DPS Formula converted successfully.  Current formula version: {0}",
                            AtFormula.Instance.Version);
                        return FormulaConverted;
                    }
                    else
                    {
                        Console.WriteLine("[ERROR] DPS Formula is not converted.");
                        return ErrorFormulaFormat;
                    }
                }
                Console.WriteLine("[ERROR] DPS Formula Options are not set correctly.");
                return ErrorBadArguments;
            });
            // Execute parses the arguments, runs the handler above, and returns its exit code.
            return application.Execute(argsStrings);
        }
        #endregion
    }
}
