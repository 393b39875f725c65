// Stand-in for the PCM host's navigator and kernel interfaces (DRAVEVIO.PCM.PCMInterfaces).
using System;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    /// <summary>A tool or service the host hands out by name.</summary>
    public interface IPCMTool
    {
        string Caption { get; }
        string Name { get; }
        PCMToolType Type { get; }
    }

    public enum PCMToolType { Service, LocalTool, BaseEngineering, Object }

    public enum PCMToolView { CommandOnly }

    /// <summary>The plug-in object type of a navigator object (the package class the host created for it).</summary>
    public interface IPCMObjectType
    {
        string Name { get; }
        DataStructureObjectType Type { get; }
        string Description { get; }
        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
        /// <summary>Called once by the host after it creates the object type.</summary>
        void Initialize(IPCMKernel kernel);
        /// <summary>The object type's own properties as the host's property grid shows them.</summary>
        System.ComponentModel.PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
    }

    /// <summary>The data model of a project, read from its objects' "DataModelVersion" attribute.</summary>
    public enum DataModelVersion { BayObjBased }

    public interface IPCMObjectType_v2 : IPCMObjectType
    {
        string Caption { get; }
        string Group { get; }
        System.Drawing.Image Icon { get; }
        string[] ObjectTools { get; }
        DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst);
        string[] GetAcceptedParentsByName(DataStructureType dst);
    }

    public interface IPCMObjectType_v3 : IPCMObjectType_v2
    {
        /// <summary>The names of the tools the object type offers for the object.</summary>
        string[] GetObjectTools(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMNavigatorStructureObject
    {
        string Caption { get; }
        Guid GuidValue { get; }
        DataStructureObject Dso { get; }
        IPCMKernel Kernel { get; }
        IPCMObjectType PCMObjectType { get; }
        DataStructureType StructureType { get; }
        IPCMNavigatorStructureObject GetParent();
        IPCMNavigatorStructureObject GetParent(DataStructureObjectType type);
        IPCMNavigatorStructureObject[] GetAllNodesOnObject();
        string GetAttribute(string name);
    }

    public interface IPCMNavigatorStructure
    {
        DataStructureType StructureType { get; }
        IPCMNavigatorStructureObject GetObject(Guid guid);
        IPCMNavigatorStructureObject GetObject(DataStructureObject dso);
        IPCMNavigatorStructureObject GetRoot();
        void DeleteObject(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMNavigator
    {
        IPCMNavigatorStructure ActiveStructure { get; }
        IPCMNavigatorStructure[] GetStructures();
        IPCMNavigatorStructure GetStructure(DataStructureType type);
    }

    public interface IPCMKernel
    {
        string PCMDataLocation { get; }
        Version PCMFrameVersion { get; }
        bool DebugModeEnabled { get; }
        string ProductID { get; }
        string ProductIdentityCode { get; }
        Version ProductVersion { get; }
        int ProductBuildNumber { get; }
        IPCMNavigator Navigator { get; }
        /// <summary>The host's project data server (project open/close events).</summary>
        object ProjectDataServer { get; }
        IPCMTool GetServiceTool(string name);
        /// <summary>The tools open on the object.</summary>
        IPCMTool[] GetRunningTools(IPCMNavigatorStructureObject nso);
        IPCMTool GetToolDescriptorInstance(string name);
        object GetObjectTypeDescriptorInstance(string name);
        string ProductFamilyCode { get; }
        ConnPackInfo GetConnPackInfo(IPCMObjectType objectType);
    }

    /// <summary>Where the connectivity package of an object type is installed, and its version.</summary>
    public class ConnPackInfo
    {
        public ConnPackInfo(string path, Version version) { Path = path; Version = version; }
        public string Path { get; }
        public Version Version { get; }
    }
}
