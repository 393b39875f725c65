// Stand-in for the PCM host's object type kinds of navigator objects (DRAVEVIO.PCM.PCMInterfaces.PCMNSOObjectTypes):
// the two kinds of function objects that carry parameters, given as the object type's Type (AG and UDP objects),
// and the IED kind under its older names.
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public static class PCMNSOObjectTypes
    {
        public const DataStructureObjectType Channel = DataStructureObjectType.AG;
        public const DataStructureObjectType SubDeviceSoftware = DataStructureObjectType.UDP;
    }

    /// <summary>The object type kind of an IED object.</summary>
    public static class ObjectType
    {
        public const DataStructureObjectType IED = DataStructureObjectType.IED;
    }

    /// <summary>The object type kinds as the older parts name them (CT_IED: an IED object).</summary>
    public static class PCMObjectTypeEnum
    {
        public const DataStructureObjectType CT_IED = DataStructureObjectType.IED;
    }
}
