// Stand-in for the PCM host's configuration wizard frame interface (DRAVEVIO.PCM.PCMConfigurationWizard): the host
// wizard that shows a package's pages and owns the Back/Next/Finish/Cancel buttons.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public interface IPCMConfigurationWizardControl
    {
        event CancelEventHandler NextClick;
        event CancelEventHandler BackClick;
        event EventHandler FinishClick;
        event EventHandler CancelClick;
        event WizardControl.WizardHandler WizardPageEnter;
        Status EnableNextButton { get; set; }
        Status EnableBackButton { get; set; }
        Status EnableCancelButton { get; set; }
        Status EnableFinishButton { get; set; }
        int SelectedIndex { get; set; }
        Status ShowNextButton { get; set; }
        Status ShowFinishButton { get; set; }
        Status ShowBackButton { get; set; }
        Status ShowCancelButton { get; set; }
        string Title { get; set; }
        Status EnableYesButton { get; set; }
        Status EnableNoButton { get; set; }
        AdvancedWizard AdvWizard { get; }
        string Text { get; set; }
        Size Size { get; set; }
        Size ClientSize { get; set; }
        Image Picture { get; set; }
        Panel TrailerPanel { get; }
    }
}
