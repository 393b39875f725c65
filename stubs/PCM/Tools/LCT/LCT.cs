// Stand-in for the host's LCT tool interfaces (DRAVEVIO.PCM.Tools.LCT): the broker a package hands its LCT
// dispatcher out through, the dispatcher and the device information objects. Only what the packages use.
namespace DRAVEVIO.PCM.Tools.LCT
{
    public interface ILCTDispatcherBroker
    {
        ILCTDispatcher GetLCTDispatcher();
    }

    public interface ILCTDispatcher { }

    public interface IIEDInformation { }

    public interface IHardWareInformation { }

    public interface IFirmWareInformation { }

    public interface IApplicationInformation { }
}
