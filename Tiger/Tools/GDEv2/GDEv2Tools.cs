/*
 * Turns a widget property type name, read as text, into a WidgetPropertyType value. The one static
 * method checks the text against each known name in turn and returns the first match. Names that
 * match none are logged to the console and treated as String.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.Tools.GDEv2
{
    public class GDEv2Tools
    {
        /// <summary>
        /// Each check calls string.Compare with ignoreCase set to true, so "INT", "Int" and "int"
        /// all give Integer. A null argument compares unequal to every name here, so it falls
        /// through to the default at the end.
        /// </summary>
        public static WidgetPropertyType StringToPropertyType(string propertyString)
        {
            if (string.Compare(propertyString, "int", true) == 0)
                return WidgetPropertyType.Integer;

            if (string.Compare(propertyString, "boolean", true) == 0)
                return WidgetPropertyType.Boolean;

            if (string.Compare(propertyString, "double", true) == 0)
                return WidgetPropertyType.Double;

            if (string.Compare(propertyString, "string", true) == 0)
                return WidgetPropertyType.String;

            if (string.Compare(propertyString, "color", true) == 0)
                return WidgetPropertyType.Color;

            if (string.Compare(propertyString, "enum", true) == 0)
                return WidgetPropertyType.Enum;

            if (string.Compare(propertyString, "ItemReference", true) == 0)
                return WidgetPropertyType.ItemReference;

            if (string.Compare(propertyString, "PageReference", true) == 0)
                return WidgetPropertyType.PageReference;

            if (string.Compare(propertyString, "FileName", true) == 0)
                return WidgetPropertyType.FileName;

            if (string.Compare(propertyString, "Scaling", true) == 0)
                return WidgetPropertyType.Scaling;

            if (string.Compare(propertyString, "NumericFormat", true) == 0)
                return WidgetPropertyType.NumericFormat;

            if (string.Compare(propertyString, "DataAccess", true) == 0)
                return WidgetPropertyType.DataAccess;

            if (string.Compare(propertyString, "MeasurementData", true) == 0)
                return WidgetPropertyType.MeasurementData;

            if (string.Compare(propertyString, "PhaseData", true) == 0)
                return WidgetPropertyType.PhaseData;

            if (string.Compare(propertyString, "EnumData", true) == 0)
                return WidgetPropertyType.EnumData;

            // The text "BooleanData" gives the enum member BinaryData, so the text and the member
            // name differ here; "boolean" on its own gives Boolean instead.
            if (string.Compare(propertyString, "BooleanData", true) == 0)
                return WidgetPropertyType.BinaryData;

            if (string.Compare(propertyString, "StringData", true) == 0)
                return WidgetPropertyType.StringData;

            if (string.Compare(propertyString, "NumericData", true) == 0)
                return WidgetPropertyType.NumericData;

            if (string.Compare(propertyString, "OctetStringData", true) == 0)
                return WidgetPropertyType.OctetStringData;

            if (string.Compare(propertyString, "SymbolData", true) == 0)
                return WidgetPropertyType.SymbolData;

            // Only input with exactly this spelling matches, although case is ignored; the enum
            // member carries the same spelling.
            if (string.Compare(propertyString, "SymbolIndiactionData", true) == 0)
                return WidgetPropertyType.SymbolIndiactionData;

            if (string.Compare(propertyString, "IntegerDataMapping", true) == 0)
                return WidgetPropertyType.IntegerDataMapping;

            if (string.Compare(propertyString, "BooleanDataMapping", true) == 0)
                return WidgetPropertyType.BooleanDataMapping;

            if (string.Compare(propertyString, "Variant", true) == 0)
                return WidgetPropertyType.Variant;

            // Because case is ignored, "SLDState" and "SLDSTATE" also give SLDstate.
            if (string.Compare(propertyString, "sldstate", true) == 0)
                return WidgetPropertyType.SLDstate;

            if (string.Compare(propertyString, "ValueMap", true) == 0)
                return WidgetPropertyType.ValueMap;

            if (string.Compare(propertyString, "Unit", true) == 0)
                return WidgetPropertyType.Unit;

            // Unknown, empty or null names are written to standard output, not thrown, and fall
            // back to String. So a caller cannot tell from the result alone whether the input was
            // "string" or a name that matched nothing.
            System.Console.WriteLine("GDEv2Tools::StringToPropertyType - Unknown property type : " + propertyString);
            return WidgetPropertyType.String;
        }
    }
}
