// Stand-in for the PCM host's protocol and port definitions and IED health (DRAVEVIO.PCM.PCMInterfaces.Communication):
// what an object type declares about the protocols its IEDs speak.
namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    public enum IEDHealthStatus { UP, DOWN }

    public enum FileTransferType { Protocol }

    public enum ParameterAccessType { Protocol }

    public class PCMCommunicationPortDefinition_v2
    {
        public PCMCommunicationPortDefinition_v2(string name, bool isDefault, string defaultAddress, bool editable, string caption, bool visible)
        {
            Name = name; IsDefault = isDefault; DefaultAddress = defaultAddress; Editable = editable; Caption = caption; Visible = visible;
        }
        public string Name { get; }
        public bool IsDefault { get; }
        public string DefaultAddress { get; }
        public bool Editable { get; }
        public string Caption { get; }
        public bool Visible { get; }
    }

    /// <summary>An IEC 61850 port; its address is bound to a parameter of the IED.</summary>
    public class PCMIEC61850CommunicationPortDefinition_v2 : PCMCommunicationPortDefinition_v2
    {
        public PCMIEC61850CommunicationPortDefinition_v2(string name, bool isDefault, string defaultAddress, bool editable, string caption, bool visible, string addressParameter)
            : base(name, isDefault, defaultAddress, editable, caption, visible)
        {
            AddressParameter = addressParameter;
        }
        public string AddressParameter { get; }
    }

    public class PCMProtocolDefinition_v2
    {
        public PCMProtocolDefinition_v2(string name, int priority, string version, FileTransferType fileTransfer, ParameterAccessType parameterAccess,
            PCMCommunicationPortDefinition_v2[] ports, bool isDefault, int index)
        {
            Name = name; Priority = priority; Version = version; FileTransfer = fileTransfer; ParameterAccess = parameterAccess;
            Ports = ports; IsDefault = isDefault; Index = index;
        }
        public string Name { get; }
        public int Priority { get; }
        public string Version { get; }
        public FileTransferType FileTransfer { get; }
        public ParameterAccessType ParameterAccess { get; }
        public PCMCommunicationPortDefinition_v2[] Ports { get; }
        public bool IsDefault { get; }
        public int Index { get; }
    }
}
