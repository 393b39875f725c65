// Stand-in for the Crownwood DotNetMagic wizard form (Crownwood.DotNetMagic.Forms.WizardDialog): a plain form
// holding one WizardControl (the public field wizardControl); Finish and Cancel close it.
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Forms
{
    public class WizardDialog : Form
    {
        public enum TitleModes { None, WizardPageTitle, WizardPageCaptionTitle }

        public WizardControl wizardControl;

        public WizardDialog()
        {
            wizardControl = new WizardControl { Dock = DockStyle.Fill };
            wizardControl.FinishClick += (s, e) => OnFinishClick(s, e);
            wizardControl.CancelClick += (s, e) => OnCancelClick(s, e);
            Controls.Add(wizardControl);
            Size = new System.Drawing.Size(640, 480);
        }

        public WizardControl WizardControl { get { return wizardControl; } }
        public TitleModes TitleMode { get; set; }

        protected virtual void OnFinishClick(object sender, EventArgs e) { DialogResult = DialogResult.OK; Close(); }
        protected virtual void OnCancelClick(object sender, EventArgs e) { DialogResult = DialogResult.Cancel; Close(); }
    }
}
