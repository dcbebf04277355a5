/*
 * Defines the enumerations shared across the program: sorting, service, render-mode and
 * text-styling options, keys for PMI and system properties, and the widget kinds, plus input and
 * data types for metadata in a nested namespace. None holds state or logic; each is a fixed set of
 * named integers that other code can compare, switch on or serialize. Almost every enum numbers
 * its members from 1, so the default value 0 of such a type matches no member; SortType is the
 * exception. Values after an explicit one are implicit, so inserting or reordering members
 * renumbers every later member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace AtFormula {
    #region Other types
    /// <summary>
    /// key is 1 and value is 2; the lowercase names are the text that Enum.ToString and name-based
    /// serialization produce.
    /// </summary>
    public enum UserAttributeHeaderKey {
        key = 1,
        value
    }
    /// <summary>
    /// Starts at 0, so default(SortType) and an uninitialized field read as none; ascending is 1
    /// and descending is 2.
    /// </summary>
    public enum SortType {
        none = 0,
        ascending,
        descending
    }
    public enum ServiceNameType {
        Pass = 1,
        PrintViews,
        OpenURL
    }
    /// <summary>
    /// EnumMember on the two later members sets the string, with a space, that serializers honoring
    /// the attribute write in place of the member name; Illustration has none and keeps its own
    /// name. Values run 1, 2, 3.
    /// </summary>
    public enum RenderModeType {
        Illustration = 1,
        [EnumMember(Value = "shaded illustration")]
        ShadedIllustration,
        [EnumMember(Value = "solid outline")]
        SolidOutline
    }
    #endregion

    #region Property keys
    public enum ViewCarouselPropertyKey {
        name = 1,
    }

    /// <summary>
    /// Annotation kinds run from Note at 1 to Other at 11; a kind added before Other changes
    /// Other's value.
    /// </summary>
    public enum PMIType {
        Note = 1,
        Dimension,
        Datum,
        DatumTarget,
        GDT,
        Roughness,
        BoC,
        LineWeld,
        SpotWeld,
        Locator,
        Other
    }

    public enum TextCaseType {
        Asis = 1,
        Sentence,
        Lowercase,
        Uppercase,
        Capitalize
    }

    public enum TextAlignmentType {
        Left = 1,
        Center,
        Right
    }

    /// <summary>
    /// Keys follow one another from allAround at 1: gdtModifier2 is 7, name is 32 and
    /// lineWeldFieldFlag is 45, so any insertion shifts every later key. Numbered names such as
    /// tolerance2 and tolerance3 are separate keys, not indices into one.
    /// </summary>
    public enum PMIPropertyKey {
        allAround = 1,
        datumLabel,
        gdtCharacteristic,
        gdtCharacteristic2,
        gdtCharacteristic3,
        gdtModifier,
        gdtModifier2,
        gdtPrimaryCompoundModifier,
        gdtPrimaryCompoundModifier2,
        gdtPrimaryDatumLabel,
        gdtPrimaryDatumLabel2,
        gdtPrimaryDatumLabel3,
        gdtPrimaryModifier,
        gdtPrimaryModifier2,
        gdtProjectedValue,
        gdtProjectedValue2,
        gdtProjectedValue3,
        gdtSecondaryCompoundModifier,
        gdtSecondaryCompoundModifier2,
        gdtSecondaryDatumLabel,
        gdtSecondaryDatumLabel2,
        gdtSecondaryDatumLabel3,
        gdtSecondaryModifier,
        gdtSecondaryModifier2,
        gdtTertiaryCompoundModifier,
        gdtTertiaryCompoundModifier2,
        gdtTertiaryDatumLabel,
        gdtTertiaryDatumLabel2,
        gdtTertiaryDatumLabel3,
        gdtTertiaryModifier,
        gdtTertiaryModifier2,
        name,
        refPMIType,
        textRep,
        tolerance,
        tolerance2,
        tolerance3,
        toleranceClass,
        toleranceClass2,
        type,
        unitSystem,
        unitSystem2,
        value,
        value2,
        lineWeldFieldFlag,
        lineWeldLowerGrooveAngle,
        lineWeldLowerLongitudinalSize,
        lineWeldLowerRootRadius,
        lineWeldLowerRootSpacing,
        lineWeldLowerStaggeredSize,
        lineWeldLowerSurfaceFinish,
        lineWeldLowerSurfaceCondition,
        lineWeldLowerWeldType,
        lineWeldLowerWeldSize,
        lineWeldLowerTotalSize,
        lineWeldUpperGrooveAngle,
        lineWeldUpperLongitudinalSize,
        lineWeldUpperRootRadius,
        lineWeldUpperRootSpacing,
        lineWeldUpperStaggeredSize,
        lineWeldUpperSurfaceFinish,
        lineWeldUpperSurfaceCondition,
        lineWeldUpperWeldType,
        lineWeldUpperWeldSize,
        lineWeldUpperTotalSize,
        lineWeldReferenceFlag,
        lineWeldSpecialDirective,
        lineWeldStaggeredFlag,
        lineWeldTestMethod,
        spotWeldCritical,
        spotWeldDiameter,
        spotWeldGeometryFlag,
        spotWeldGroupId,
        spotWeldInspectionFlag,
        spotWeldJointId,
        spotWeldLifeCycleStandard,
        spotWeldMfgCode,
        spotWeldProcess,
        spotWeldShapeType,
        spotWeldType,
        subtype,
        roughnessField5,
        roughnessField6,
        roughnessField7,
        roughnessField8,
        roughnessField9,
        roughnessField10,
        coordEntity,
        locatorNote,
        locatorPartNumber,
        locatorReference,
        locatorSymbolType,
        locatorType,
        lowerString,
        prefix,
        prefix2,
        prefix3,
        suffix,
        suffix2,
        suffix3,
        upperString
    }

    /// <summary>
    /// system is 1 and user is 2.
    /// </summary>
    public enum PropertyType {
        system = 1,
        user,
    }
    /// <summary>
    /// Keys count from name at 1 to density at 22.
    /// </summary>
    public enum SystemPropertyKeys {
        name = 1,
        partName,
        partNumber,
        nativeFileName,
        nativeFileBaseName,
        nativeCadSystem,
        nativeExecutedCadSystem,
        changeHistory,
        description,
        partComment,
        partDefinition,
        partVersion,
        partRevision,
        partSource,
        partLayer,
        nativeFileLastWriteTime,
        nativeFileSize,
        material,
        volume,
        mass,
        surfaceArea,
        density
    }
    #endregion
    #region Widget types

    /// <summary>
    /// Display attributes carry a readable label for each kind, separate from the member name and
    /// its number.
    /// </summary>
    public enum WidgetType {
        [Display(Name = "3D View")]
        Model3D = 1,

        [Display(Name = "BoM Table")]
        BoMTable,

        [Display(Name = "Button")]
        Button,

        [Display(Name = "Custom Table")]
        CSVTable,

        [Display(Name = "PMI Table")]
        PMITable,

        [Display(Name = "Table Column Filter")]
        TextFilter,

        [Display(Name = "Text Field")]
        TextField,

        [Display(Name = "User Property Table")]
        UserAttributeTable,

        [Display(Name = "View Carousel")]
        ViewCarousel,

        /// <summary>
        /// The explicit 10 equals what would follow ViewCarousel at 9 anyway, and fixes this block
        /// at 10 through 20 for CvValidationSetting; a member added above would push ViewCarousel
        /// onto 10 as well, since C# allows two enum names to share a value without error.
        /// </summary>
        [Display(Name = "Difference Summary (CAD Validator)")]
        CvDiffSummaries = 10,

        [Display(Name = "Detail List (CAD Validator)")]
        CvDetailList,

        [Display(Name = "Assembly Tree (CAD Validator)")]
        CvAssemblyTree,

        [Display(Name = "Property Table (CAD Validator)")]
        CvPropertyTable,

        [Display(Name = "3D View (CAD Validator)")]
        Cv3DView,

        [Display(Name = "Color Bar (CAD Validator)")]
        CvColorBar,

        [Display(Name = "Component Summary (CAD Validator)")]
        CvComponentSummary,

        [Display(Name = "Type Summary (CAD Validator)")]
        CvTypeSummary,

        [Display(Name = "CAD Information (CAD Validator)")]
        CvCadInfo,

        [Display(Name = "Execution Property (CAD Validator)")]
        CvExecProperty,

        [Display(Name = "Validation Setting (CAD Validator)")]
        CvValidationSetting,
    }
    #endregion
}

namespace AtFormula.Metadata {
    #region Data types
    /// <summary>
    /// Fixed is 1, UserInput 2, FromEvent 3 and PropertyFocus 4.
    /// </summary>
    public enum InputType {
        Fixed = 1,
        UserInput,
        FromEvent,
        PropertyFocus
    }

    /// <summary>
    /// EnumMember gives Model3D the serialized string "3Dmodel", a form no C# identifier can take
    /// because it starts with a digit.
    /// </summary>
    public enum DataType {
        [EnumMember(Value = "3Dmodel")]
        Model3D = 1,
        String,
        Text,
        MultiLineText,
        AliasPath,
        PMIObject,
        ModelViewObject,
        Object,
        PrimitiveValueObject,
        /* Attributes */
        ObjectOfUserAttrs,
        /// <summary>
        /// ObjectOfUserAttrs is 10 and ObjectOfModelAttrs is 11.
        /// </summary>
        ObjectOfModelAttrs,
        /* Arrays */
        Array,
        ArrayOfObject,
        ArrayOfPrimitiveValueObject,
        ArrayOfComponentProperty,
        ArrayOfModelView,
        ArrayOfPMI,
        /* Event args */
        ByTriggerAction,
        
        /* Other special types */
        CvResult,
        /// <summary>
        /// With ByTriggerAction at 18 and CvResult at 19, Any is 20, Unknown 21 and Document 22; a
        /// type added in any group above shifts all of these.
        /// </summary>
        Any,
        Unknown,
        Document
    }
    #endregion
}
