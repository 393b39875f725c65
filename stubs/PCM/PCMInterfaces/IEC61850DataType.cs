// Stand-in for the PCM host's IEC 61850 data type enum (DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces), every spelling the packages use.
namespace DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces
{
    public enum IEC61850DataType
    {
        None, Unknown, Unkownn, BOOLEAN, Boolean, Dbpos, Double, Enum, FB_Ref, FLOAT32, Float, INT32, INT32U, INT8,
        Int32, Int64, Int8u, OctetString, STRUCT, Unicode32, VISSTRING255, VisString255
    }
}
