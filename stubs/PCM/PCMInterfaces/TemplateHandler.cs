// Stand-in for the PCM host's template handler service interface ("TemplateHandler": creates objects from a
// .pcmi template under a parent). Declaration only: the host program stand-in offers no template handler.
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMTemplateHandler
    {
        IPCMNavigatorStructureObject CreateFromTemplate(string templateFile, IPCMNavigatorStructureObject parent);
    }
}
