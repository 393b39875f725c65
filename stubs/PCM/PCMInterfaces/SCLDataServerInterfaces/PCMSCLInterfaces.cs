// Stand-in for the PCM host's SCL data server object model (DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.PCMSCLInterfaces):
// IED → access point → server → LD → LN → data object → data attribute, as the SCL data server hands it out; declarations only.
namespace DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.PCMSCLInterfaces
{
    public interface IPCMSCLObjects { IPCMSCLIED GetIED(string iedName); }
    public interface IPCMSCLIED { IPCMSCLAccessPoint GetAccessPoint(string name); }
    public interface IPCMSCLAccessPoint { object ChildElement { get; } }
    public interface IPCMSCLSERVER { IPCMSCLLD GetLD(string inst); }
    public interface IPCMSCLLD { IPCMSCLLN GetLN(string name); }
    public interface IPCMSCLLN { IPCMSCLDO GetData(string name); }
    public interface IPCMSCLDO { object GetDataAttribute(string name); }
    public interface IPCMSCLPrimitiveDAType { string Name { get; } }
}
