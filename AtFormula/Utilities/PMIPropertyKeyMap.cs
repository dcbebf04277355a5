using System;
using System.Collections.Generic;
using System.Linq;

namespace AtFormula.Utilities
{
    /// <summary>
    /// Which PMI property keys apply to which PMI types, worked out from the key names
    /// </summary>
    public static class PMIPropertyKeyMap
    {
        /// <summary>
        /// Keys that every PMI type has
        /// </summary>
        private static readonly PMIPropertyKey[] _commonKeys =
        {
            PMIPropertyKey.name, PMIPropertyKey.refPMIType, PMIPropertyKey.textRep,
            PMIPropertyKey.type, PMIPropertyKey.subtype, PMIPropertyKey.coordEntity,
        };

        /// <summary>
        /// Name prefixes of the keys that only one kind of PMI has
        /// </summary>
        private static readonly Dictionary<PMIType, string[]> _prefixes = new Dictionary<PMIType, string[]>
        {
            { PMIType.Dimension, new[] { "value", "tolerance", "unitSystem", "prefix", "suffix", "upperString", "lowerString" } },
            { PMIType.Datum, new[] { "datumLabel" } },
            { PMIType.DatumTarget, new[] { "datumLabel" } },
            { PMIType.GDT, new[] { "gdt", "allAround" } },
            { PMIType.Roughness, new[] { "roughnessField" } },
            { PMIType.LineWeld, new[] { "lineWeld" } },
            { PMIType.SpotWeld, new[] { "spotWeld" } },
            { PMIType.Locator, new[] { "locator" } },
        };

        private static bool IsApplicable(PMIPropertyKey key, PMIType pmiType)
        {
            return _commonKeys.Contains(key)
                || (_prefixes.TryGetValue(pmiType, out var prefixes) && prefixes.Any(x => key.ToString().StartsWith(x)));
        }

        /// <summary>
        /// The keys that apply to any of the given PMI types, each once, in the enum's order
        /// </summary>
        public static IEnumerable<PMIPropertyKey> GetApplicableKeys(PMIType[] pmiTypes)
        {
            return Enum.GetValues(typeof(PMIPropertyKey)).Cast<PMIPropertyKey>()
                .Where(key => pmiTypes.Any(pmiType => IsApplicable(key, pmiType)));
        }
    }
}
