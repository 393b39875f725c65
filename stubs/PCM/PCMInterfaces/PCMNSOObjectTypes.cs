// Stand-in for the PCM host's object type kinds of navigator objects (DRAVEVIO.PCM.PCMInterfaces.PCMNSOObjectTypes),
// given as values of the object type's Type.
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public static class PCMNSOObjectTypes
    {
        public const DataStructureObjectType Channel = DataStructureObjectType.Channel;
        public const DataStructureObjectType SubDeviceSoftware = DataStructureObjectType.SubDeviceSoftware;
    }
}
