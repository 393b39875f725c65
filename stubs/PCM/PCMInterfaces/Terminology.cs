// Stand-in for the PCM host's terminology enum (DRAVEVIO.PCM.PCMInterfaces): the symbol and text standard in use.
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum Terminology { IEC, ANSI, IEC61850, GENERAL }
}
