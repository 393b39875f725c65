// Stand-in for the PCM host's SCL dispatcher interfaces (DRAVEVIO.PCM.PCMInterfaces.Connectivity): SCL read/write with
// the device, SCL type data queries and the access point / LDevice / LN / data set definitions they return, and the
// object type brokers that hand them out; declarations only.
using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public enum IEDSCLFileType { ConfigSCD, XML }

    public enum SCLTransmissionType { Read, Write }

    public class SCLTransmissionStatusEventArgs : EventArgs
    {
        public SCLTransmissionStatusEventArgs(int percent, SCLTransmissionType transmissionType)
        {
            Percent = percent; TransmissionType = transmissionType;
        }
        public int Percent { get; }
        public SCLTransmissionType TransmissionType { get; }
    }

    public delegate void SCLTransmissionStatusEventHandler(object sender, SCLTransmissionStatusEventArgs e);

    public interface ISCLDispatcher
    {
        void WriteIEDSCL(IPCMNavigatorStructureObject nso, FileInfo sclFile);
        FileInfo ReadIEDSCL(IPCMNavigatorStructureObject nso);
        IEDSCLFileType GetFileType();
        event SCLTransmissionStatusEventHandler OnSCLTransmissionProgress;
    }

    public interface ISCLDispatcherBroker
    {
        ISCLDispatcher GetDispatcher();
    }

    public interface ISCLTypeData
    {
        List<IAccessPointDefinition> GetDataSetLNDefinitions(IPCMNavigatorStructureObject nso, IFunctionBlock function);
        FileInfo GetIEDServicesSCL(IPCMNavigatorStructureObject nso);
        string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, string gooseInfo);
        List<IAccessPointDefinition> GetLNDefinitions(IPCMNavigatorStructureObject nso, IFunctionBlock function);
        FileInfo GetLNInstanceValSCL(IPCMNavigatorStructureObject nso, IFunctionBlock function, FileInfo functionSCL);
        FileInfo GetLNTypeSCL(IPCMNavigatorStructureObject nso, string lnType);
        ISignal GetSignal(IPCMNavigatorStructureObject nso, string intAddr, IApplication application);
    }

    public interface ISCLTypeDataBroker
    {
        ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso);
    }

    public interface IAccessPointDefinition
    {
        string Description { get; }
        bool IsClock { get; }
        bool IsRouter { get; }
        string Name { get; }
    }

    public interface IAccessPointServerDefinition : IAccessPointDefinition
    {
        List<ILDeviceDefinition> LogicalDevices { get; }
    }

    public interface IAccessPointClientDefinition : IAccessPointDefinition
    {
        List<ILNDefinition> LogicalNodes { get; }
    }

    public interface ILDeviceDefinition
    {
        IAccessPointDefinition AccessPoint { get; }
        string Description { get; }
        string Inst { get; }
        string LN0Type { get; }
        List<ILNDefinition> LogicalNodes { get; }
    }

    public interface ILNDefinition
    {
        List<IDataSetDefinition> DataSets { get; }
        string Description { get; }
        int Instance { get; }
        ILDeviceDefinition LDInst { get; }
        string Prefix { get; }
        IAccessPointDefinition AccessPoint { get; }
        string TypeID { get; }
    }

    public interface IDataSetDefinition
    {
        string Description { get; }
        List<IFCDAEntryDefinition> FCDAEntries { get; }
        ILNDefinition LN { get; }
        string Name { get; }
    }

    public interface IFCDAEntryDefinition
    {
        string DAName { get; }
        string DOName { get; }
        IDataSetDefinition DataSet { get; }
        string FC { get; }
        int Ix { get; }
        ILNDefinition LNDefinition { get; }
    }
}
