// Stand-in for the PCM host's graphical display editor type data (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData):
// single-line diagram symbol types, LHMI widget groups and the widget property types.
namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public interface ISLDType { }

    public interface ILHMIWidgetGroupType { }

    public interface ILHMIWidgetType { }

    public interface ILHMIType { }

    public interface ISLDCategory { }

    public interface ISLDSymbolWidgetType { }

    public enum WidgetPropertyType
    {
        Integer, Boolean, Double, String, Color, Enum, ItemReference, PageReference, FileName, Scaling, NumericFormat,
        DataAccess, MeasurementData, PhaseData, EnumData, BinaryData, StringData, NumericData, OctetStringData, SymbolData,
        SymbolIndiactionData, IntegerDataMapping, BooleanDataMapping, Variant, SLDstate, ValueMap, Unit
    }
}
