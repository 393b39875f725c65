// Stand-in for the PCM host's configuration wizard plug-in interface (DRAVEVIO.PCM.PCMConfigurationWizard): a
// package's wizard that the host frame asks for its pages after giving it the frame and the target object.
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public interface IPCMConfigurationWizard
    {
        void SetTargetObject(IPCMNavigatorStructureObject nso);
        WizardPage[] GetWizardPages();
        void SetWizardControl(IPCMConfigurationWizardControl wizardControl);
    }

    /// <summary>The object type hands out its configuration wizard and imports the configuration the wizard made.</summary>
    public interface IPCMConfigurationWizardBroker
    {
        IPCMConfigurationWizard GetConfigurationWizard();
        void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string fileName);
    }
}
