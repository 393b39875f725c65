// Stand-in for the PCM host's concrete configuration wizard form (DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard):
// the host's wizard frame, which takes the pages of a package's IPCMConfigurationWizard.
using DRAVEVIO.PCM.Host;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public class PCMConfigurationWizard : ConfigurationWizardFrame
    {
        /// <summary>Runs the host's order: the frame, the target object, then the pages.</summary>
        public PCMConfigurationWizard(IPCMConfigurationWizard wizard, IPCMNavigatorStructureObject nso)
        {
            wizard.SetWizardControl(this);
            wizard.SetTargetObject(nso);
            wizardControl.WizardPages.AddRange(wizard.GetWizardPages());
        }

        /// <summary>The frame for an object: its object type hands out the wizard.</summary>
        public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
            : this(((IPCMConfigurationWizardBroker)nso.PCMObjectType).GetConfigurationWizard(), nso) { }
    }
}
