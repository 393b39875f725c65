// Stand-in for the PCM host's data-structure enums (DRAVEVIO.PCM.Data.EnumTypes); every spelling the packages use.
namespace DRAVEVIO.PCM.Data.EnumTypes
{
    public enum DataStructureObjectType
    {
        Unknown, AG, AP_FB, Application, BAY, Bay = BAY, CanvasDataObject, Communication, DEVICE_OBJECT, Device, DisPolicy,
        FIConPackImportedCIDFolder, FUNCTION_GROUP, Function, FunctionGroup, FunctionNso, G5SDN, Group, HardwareModule,
        HwModNso, ICMIED, IEC61850_IED, IED61850, IEDGroup, IEDinterface, Instance, LogicalDevice, ModelRoot,
        Navigator, PCMProject, ParentProject, ProIED, Project, ProjectData, Protocol, RSO, Root, RootObject, SAIED,
        SCLIEC61850SubNetwork, Station, SubStationUnit, Subnetwork, System, TOPLEVEL_IED, UDP, VLDialupCommunication,
        VLine, VoltageLevel, Wing,
        IED = 400,
        LDDevice = IED
    }

    public enum DataStructureType
    {
        ApplicationFunctionLogic, BayIED, CommDomain, Communication, DSTLAN, DataItemList, FUNC_STRUCTURE,
        IEC103113Communication, IEC61850Communication, IEDParameterDataHierarchy, IEDSCL_STRUCTURE, LocalSCLLibrary,
        NetworkObject, Parameter, PlantStructure, Protocol, SCL, SwitchgearIED
    }
}
