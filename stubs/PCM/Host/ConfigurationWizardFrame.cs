// Stand-in for the PCM host's configuration wizard frame: a wizard form that takes a package's wizard pages and
// drives them with its own buttons (Next/Back raise NextClick/BackClick before the page changes).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.PCMConfigurationWizard;

namespace DRAVEVIO.PCM.Host
{
    public class ConfigurationWizardFrame : WizardDialog, IPCMConfigurationWizardControl
    {
        public ConfigurationWizardFrame(params WizardPage[] pages)
        {
            Text = "Configuration Wizard";
            Picture = new Bitmap(48, 48);
            wizardControl.WizardPages.AddRange(pages);
        }

        public event CancelEventHandler NextClick { add { wizardControl.NextClick += value; } remove { wizardControl.NextClick -= value; } }
        public event CancelEventHandler BackClick { add { wizardControl.BackClick += value; } remove { wizardControl.BackClick -= value; } }
        public event EventHandler FinishClick { add { wizardControl.FinishClick += value; } remove { wizardControl.FinishClick -= value; } }
        public event EventHandler CancelClick { add { wizardControl.CancelClick += value; } remove { wizardControl.CancelClick -= value; } }
        public event WizardControl.WizardHandler WizardPageEnter { add { wizardControl.WizardPageEnter += value; } remove { wizardControl.WizardPageEnter -= value; } }
        public Status EnableNextButton { get { return wizardControl.EnableNextButton; } set { wizardControl.EnableNextButton = value; } }
        public Status EnableBackButton { get { return wizardControl.EnableBackButton; } set { wizardControl.EnableBackButton = value; } }
        public Status EnableCancelButton { get { return wizardControl.EnableCancelButton; } set { wizardControl.EnableCancelButton = value; } }
        public Status EnableFinishButton { get { return wizardControl.EnableFinishButton; } set { wizardControl.EnableFinishButton = value; } }
        public int SelectedIndex { get { return wizardControl.SelectedIndex; } set { wizardControl.SelectedIndex = value; } }
        public Status ShowNextButton { get { return wizardControl.ShowNextButton; } set { wizardControl.ShowNextButton = value; } }
        public Status ShowFinishButton { get { return wizardControl.ShowFinishButton; } set { wizardControl.ShowFinishButton = value; } }
        public Status ShowBackButton { get { return wizardControl.ShowBackButton; } set { wizardControl.ShowBackButton = value; } }
        public Status ShowCancelButton { get { return wizardControl.ShowCancelButton; } set { wizardControl.ShowCancelButton = value; } }
        public string Title { get { return wizardControl.Title; } set { wizardControl.Title = value; } }
        public Status EnableYesButton { get; set; }
        public Status EnableNoButton { get; set; }
        AdvancedWizard advWizard;
        public AdvancedWizard AdvWizard { get { return advWizard ?? (advWizard = new AdvancedWizard(wizardControl)); } }
        public Image Picture { get { return wizardControl.Picture; } set { wizardControl.Picture = value; } }
        public Panel TrailerPanel { get { return wizardControl.TrailerPanel; } }
    }
}
