// Stand-in for the PCM host's communication settings wizard (DRAVEVIO.PCM.Communication.CommunicationConfigWizard),
// whose pages a package wizard imports; the stand-in has no pages of its own.
using Crownwood.DotNetMagic.Controls;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Communication
{
    public class CommunicationConfigWizard : IPCMConfigurationWizard, System.IDisposable
    {
        /// <summary>The wizard control holding its pages (none).</summary>
        public WizardControl WizardControl { get; } = new WizardControl();
        public void Dispose() { }
        public void SetTargetObject(IPCMNavigatorStructureObject nso) { }
        public WizardPage[] GetWizardPages() { return new WizardPage[0]; }
        public void SetWizardControl(IPCMConfigurationWizardControl wizardControl) { }
    }
}
