// Stand-in for the PCM host's signal matrix tool capability interfaces (DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability):
// the grid settings a package hands to the signal matrix, the capability dispatcher and its broker; declarations only.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability
{
    public enum SMTGridType { Custom, OtherGrid }

    public enum SMTItemTextToDisplay { Name, FunctionalPath }

    [Flags]
    public enum Quantity { One = 4, Many = 1, Unlimited = 2 }

    public interface IPCMSMTGridSettings
    {
        bool AllowConnectionToSelf { get; }
        bool BinaryGrid { get; }
        SMTItemTextToDisplay DisplayMode { get; }
        bool GlueLogicEnabled { get; }
        Guid GridID { get; }
        string GridName { get; }
        int GridOrder { get; }
        SMTGridType GridType { get; }
        int GridVisibility { get; }
        string HelpKeyword { get; }
        bool InverterFunctionalitySupported { get; }
        bool NotifyOnExistingConnection { get; }
        bool ResizeColumns { get; }
        bool ResizeRows { get; }
        List<IEC61850DataType> SourceGooseDataTypes { get; }
        List<Type> SourceModuleTypes { get; }
        bool SourceObjectsAsRows { get; }
        Quantity SourceQuantity { get; }
        List<Type> TargetModuleTypes { get; }
        Quantity TargetQuantity { get; }
    }

    public interface IPCMSMTGridSettings_V1 : IPCMSMTGridSettings
    {
        bool IsConnpackSupportACT { get; }
    }

    public interface IPCMSMTGridSettings_V2 : IPCMSMTGridSettings
    {
        bool IsGooseGridSupportMoreConnections { get; }
    }

    public interface IPCMSMTCapability
    {
        List<IPCMSMTGridSettings> GetSMTGridSettings(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMSMTCapabilityBroker
    {
        IPCMSMTCapability PCMCapability();
    }
}
