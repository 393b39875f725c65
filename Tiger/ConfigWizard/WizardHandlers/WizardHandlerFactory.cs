using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers
{
    /// <summary>
    /// This class is getting created to implement Strategy Pattern to deal with Different Type of IEDs
    /// </summary>
    internal class WizardHandlerFactory
    {
        /// <summary>
        /// Return required type of handler.
        /// </summary>
        /// <param name="iedNso">nso of each IED</param>
        /// <returns>ITigerWizardHandler instanc</returns>
        public static ITigerWizardHandler GetWizardHandler(IPCMNavigatorStructureObject iedNso)
        {
            ITigerWizardHandler wizardHandler = null;
            // Every IED type currently gets the IEC 615 handler, which itself tells SAB600 targets
            // apart.
            wizardHandler = new WizardHandler_IEC_615(iedNso);

            return wizardHandler;
        }
    }
}
