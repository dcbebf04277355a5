/*
 * Holds metadata for widget actions, widget events and services, read from embedded JSON, and
 * decides which of them may be wired together. The type checks pair the inputs marked FromEvent
 * with what the other side produces, using DataType.Is. SetListener, SetTrigger and SetInput build
 * AtHandler parts from this metadata for a given widget. ServiceInfo.GetAll loads every service
 * resource once.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AtFormula.Metadata
{
    public class TAInterface
    {
        public DataType ValueType { get; set; }
        public InputType InputType { get; set; }
        public string FixedValue { get; set; }
    }

    public class WidgetAction
    {
        public string Name { get; set; }
        public IEnumerable<WidgetActionArg> Args { get; set; }

        /// <summary>
        /// Match is by position: the counts must be equal, and the i-th FromEvent argument in Args
        /// order must accept the service's i-th Output type. Example: FromEvent args String and
        /// Object against outputs Text and PMIObject gives true. A third output makes the counts
        /// differ and gives false.
        /// </summary>
        public bool IsConnectable(ServiceInfo service)
        {
            if (service == null) return false;
            var args = Args.Where(x => x.InputType == InputType.FromEvent);
            if (args.Count() != service.Output.Count()) return false;
            else return Enumerable.Range(0, args.Count()).All(i => 
                service.Output.ElementAt(i).Is(args.ElementAt(i).ValueType)
            );

        }

        /// <summary>
        /// An action with no FromEvent argument connects to any non-null event. With exactly one
        /// such argument, that argument must accept the event arg's type. With two or more, it
        /// never connects.
        /// </summary>
        public bool IsConnectable(WidgetEvent _event)
        {
            if (_event == null) return false;
            var args = Args.Where(x => x.InputType == InputType.FromEvent);
            if (args.Count() > 1) return false;
            if (args.Count() == 0) return true;
            return _event.EventArg.Type.Is(args.First().ValueType);
        }

        /// <summary>
        /// Builds the argument map for a listener on this action. Each FromEvent argument takes the
        /// next output slot, Fixed takes its FixedValue, and any other input type gets null.
        /// Example: A Fixed "x", B FromEvent, C FromEvent give A = "x", B = "$output[0]", C =
        /// "$output[1]". This is the same order that IsConnectable(ServiceInfo) uses to pair
        /// arguments with outputs.
        /// </summary>
        public void SetListener(AtHandler handler, AtWidget widget)
        {
            var arguments = new Dictionary<string, object>();
            var index = 0;
            Args.ToList().ForEach(y => {
                string value;
                switch (y.InputType)
                {
                    case InputType.FromEvent:
                        value = $"$output[{index++}]";
                        break;
                    case InputType.Fixed:
                        value = y.FixedValue;
                        break;
                    default:
                        value = null;
                        break;
                }
                // When an argument name repeats, the value from its last occurrence wins.
                arguments[y.Name] = value;
            });

            var listener = new AtHandler.Listener(handler);
            listener.WidgetId = widget?.Id;
            listener.Method = Name;
            listener.Arguments = arguments;
        }

    }

    public class WidgetActionArg : TAInterface
    {
        public string Name { get; set; }
    }
    public class WidgetEvent
    {
        public string Name { get; set; }
        public WidgetEventArg EventArg { get; set; }
        public void SetTrigger(AtHandler handler, AtWidget widget)
        {
            var trigger = new AtHandler.Trigger(handler);
            trigger.WidgetId = widget?.Id;
            trigger.Event = Name;
        }
        public void SetInput(AtHandler handler, AtWidget widget)
        {
            var input = new AtHandler.Input(handler);
            input.WidgetId = widget?.Id;
            input.Property = EventArg.Property;
            input.ObjectKey = EventArg.ObjectKey;
        }
    }

    public class WidgetEventArg
    {
        public DataType Type { get; set; }
        public string Property { get; set; }
        public string ObjectKey { get; set; }
    }

    /// <summary>
    /// WidgetService をメタデータから読み込むためのモデルだよ。
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// Filled by the first GetAll call and reused afterwards.
        /// </summary>
        static IReadOnlyList<ServiceInfo> _services;
        public string Name { get; set; }
        public IEnumerable<TAInterface> Input { get; set; }
        public IEnumerable<DataType> Output { get; set; }

        /// <summary>
        /// resource is a full manifest resource name. The JSON is merged into this instance with
        /// camelCase keys, so "output" fills Output.
        /// </summary>
        public ServiceInfo(string resource)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            using (var reader = new StreamReader(stream))
            {
                var option = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DefaultValueHandling = DefaultValueHandling.Include,
                    Formatting = Formatting.Indented,
                };

                JsonConvert.PopulateObject(reader.ReadToEnd(), this, option);

            }
        }

        /// <summary>
        /// Same rule as WidgetAction.IsConnectable(WidgetEvent), applied to the FromEvent entries
        /// of Input.
        /// </summary>
        public bool IsConnectable(WidgetEvent _event)
        {
            if (_event == null) return false;
            var inputs = Input.Where(x => x.InputType == InputType.FromEvent);
            if (inputs.Count() > 1) return false;
            if (inputs.Count() == 0) return true;
            return _event.EventArg.Type.Is(inputs.First().ValueType);
        }

        /// <summary>
        /// Builds one ServiceInfo for each embedded resource whose name starts with the service
        /// prefix; later calls return that same list.
        /// </summary>
        public static IReadOnlyList<ServiceInfo> GetAll()
        {
            if (_services == null)
            {
                _services = Assembly.GetExecutingAssembly()
                    .GetManifestResourceNames()
                    .Where(x => x.StartsWith("AtFormula.Metadata.Config.Service."))
                    .Select(x => new ServiceInfo(x))
                    .ToList();
            }
            return _services;
        }

    }
}
