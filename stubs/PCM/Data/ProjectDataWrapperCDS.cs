// Stand-in for the host's project data wrapper object kinds (DRAVEVIO.PCM.ProjectDataWrapper.CDS): the same numbers as the
// navigator's DataStructureObjectType.
namespace DRAVEVIO.PCM.ProjectDataWrapper.CDS
{
    public enum DataStructureObjectType { IED61850 = DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IED }
}
