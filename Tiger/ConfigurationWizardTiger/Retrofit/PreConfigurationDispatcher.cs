using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.Retrofit
{
    /// <summary>
    /// Pre-configuration dispatcher of an IED; PreConfigurationDispatcher_v2 adds the replacement
    /// of hardware type ids.
    /// </summary>
    public class PreConfigurationDispatcher
    {
        protected IPCMNavigatorStructureObject nso;

        public PreConfigurationDispatcher(IPCMNavigatorStructureObject nso)
        {
            this.nso = nso;
        }
    }
}
