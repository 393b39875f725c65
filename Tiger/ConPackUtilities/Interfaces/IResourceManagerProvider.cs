using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces
{
    /// <summary>
    /// Implemented by the IED object type: the resources that localize parameter and menu texts.
    /// </summary>
    public interface IResourceManagerProvider
    {
        ResourceManager GetApplicationDesignResources(IPCMNavigatorStructureObject iedNso);
        ResourceManager TigerObjectResources { get; }
    }
}
