/*
 * Decides whether one DataType may stand where another is expected. It maps each listed DataType
 * to a private marker class and lets the class tree decide. Any is the root; String, Object and
 * Array branch below it, and each narrower type derives from its branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtFormula.Metadata
{
    public static class ValueTypeCompatibilityChecker
    {
        /// <summary>
        /// True when both types are mapped and self either equals expected or descends from it at
        /// any depth. Examples: Text Is String is true, String Is Text is false, and ArrayOfPMI Is
        /// Array is true through ArrayOfObject. Every mapped type Is Any. An unmapped value on
        /// either side gives false.
        /// </summary>
        public static bool Is(this DataType self, DataType expected)
        {
            // unexpected -> exit with false 
            if (!_dic.ContainsKey(self) || !_dic.ContainsKey(expected)) return false;
            return _dic[self] == _dic[expected] || _dic[self].IsSubclassOf(_dic[expected]);
        }

        // DataType.Any が親
        static Dictionary<DataType, Type> _dic = new Dictionary<DataType, Type>() {
            { DataType.Any,     typeof(_ValueTypeClass) },
            { DataType.String,  typeof(_StringClass) },
            { DataType.Text,    typeof(_TextClass) },
            { DataType.MultiLineText, typeof(_MultiLineTextClass) },
            { DataType.AliasPath, typeof(_AliasPathClass) },
            { DataType.Object,   typeof(_ObjectClass) },
            { DataType.PMIObject,   typeof(_PMIObjectClass) },
            { DataType.ModelViewObject,   typeof(_ModelViewObjectClass) },
            { DataType.PrimitiveValueObject,   typeof(_PrimitiveValueObjectClass) },
            { DataType.ObjectOfUserAttrs,   typeof(_ObjectOfUserAttrsClass) },
            { DataType.Array,     typeof(_ArrayClass) },
            { DataType.ArrayOfObject,     typeof(_ArrayOfObjectClass) },
            { DataType.ArrayOfPrimitiveValueObject,     typeof(_ArrayOfPrimitiveValueObjectClass) },
            { DataType.ArrayOfComponentProperty,     typeof(_ArrayOfComponentPropertyClass) },
            { DataType.ArrayOfModelView,     typeof(_ArrayOfModelViewClass) },
            { DataType.ArrayOfPMI,     typeof(_ArrayOfPMIClass) },
        };
        #region Private Classes
        /// <summary>
        /// These marker classes exist only for their inheritance; changing a base class here
        /// changes which types connect.
        /// </summary>
        class _ValueTypeClass { }
        class _StringClass : _ValueTypeClass { }
        class _TextClass : _StringClass { }
        class _MultiLineTextClass : _StringClass { }
        class _AliasPathClass : _StringClass { }
        class _ObjectClass : _ValueTypeClass { }
        class _PMIObjectClass : _ObjectClass { }
        class _PrimitiveValueObjectClass : _ObjectClass { }
        class _ObjectOfUserAttrsClass : _ObjectClass { }
        class _ArrayClass : _ValueTypeClass { }
        class _ArrayOfObjectClass : _ArrayClass { }
        class _ArrayOfPrimitiveValueObjectClass : _ArrayOfObjectClass { }
        class _ArrayOfComponentPropertyClass : _ArrayOfObjectClass { }
        class _ArrayOfModelViewClass : _ArrayOfObjectClass { }
        class _ArrayOfPMIClass : _ArrayOfObjectClass { }
        class _ModelViewObjectClass : _ObjectClass { }
        #endregion
    }
}
