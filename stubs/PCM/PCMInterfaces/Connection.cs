// Stand-in for the PCM host's connection kinds of an IED (DRAVEVIO.PCM.PCMInterfaces.Connection).
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum Connection { Direct, DialUp, Dialup = DialUp }
}
