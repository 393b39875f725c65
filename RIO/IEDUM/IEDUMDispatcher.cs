using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.IEDUM
{
    /// <summary>
    /// The RIO600's dispatcher for the IED user management configuration tool, handed out by
    /// ObjectTypeRIO. Nothing in the package calls into it; the tool's side is the host's.
    /// </summary>
    public class IEDUMDispatcher : IIEDUMDispatcher
    {
    }
}
