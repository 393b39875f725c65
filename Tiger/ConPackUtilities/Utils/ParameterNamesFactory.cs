using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Hands out the parameter addresses that fit the SCL edition of the IED (edition 2 or else
    /// edition 1), built for the IED's order code version.
    /// </summary>
    public static class ParameterNamesFactory
    {
        public static IParameterNames GetParameterNamesInstance(IPCMNavigatorStructureObject nso, SclEdition.Of sclEditionOf)
        {
            OrderCodeVersionInfo ocvi = ConPackUtilities.GetOrderCodeVersionInfo(nso);
            if (nso.GetSclEdition(sclEditionOf) == SclEdition.Scl61850Editions.Edition2)
                return new ParameterNamesEd2(ocvi);
            return new ParameterNamesEd1(ocvi);
        }
    }
}
