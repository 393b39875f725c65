/*
 * Lets the user choose whether a configuration starts as factory, example or empty, and stores the
 * choice as the string property "ConfType" in the "TIGER_CONFEX" property table of the navigator
 * object's Dso. Entering the wizard page loads the option texts, grows the host form and the
 * parent wizard to fit the option group, writes the checked option and limits the options by
 * product code. The radio button handlers write the new option when it becomes checked, and the
 * example option keeps Next disabled until the browse button has supplied a file path.
 * ParentWizard must be assigned before the page is entered, because the Enter, browse and example
 * handlers all use it.
 */
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using System;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using Utils = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMConfigurationWizard;

namespace DRAVEVIO.FI.CustomizedOrderCodePages
{
    public partial class ConfigurationSelectionPage : WizardDialog
    {
        /// <summary>
        /// Path picked through the browse dialog; it stays empty until a file is chosen and is kept
        /// when another option is selected later.
        /// </summary>
        private string _exConfigPath = string.Empty;
		
        /// <summary>
        /// Navigator object whose Dso receives the chosen configuration type.
        /// </summary>
        private IPCMNavigatorStructureObject nso;
        
        public IPCMNavigatorStructureObject NSO
        {
            get { return nso; }
            set { nso = value; }
        }

        private IPCMConfigurationWizardControl parentWizard;

        /// <summary>
        /// Set to true when the wizard page is entered and reset only by this dialog's own Leave
        /// event.
        /// </summary>
        public  bool IsConfigSelecPageEnter = false;

        public IPCMConfigurationWizardControl ParentWizard
        {
            get { return parentWizard; }
            set { parentWizard = value; }
        }

        /// <summary>
        /// Optional callback, invoked with the navigator object each time the browse button is
        /// clicked.
        /// </summary>
        private Action<IPCMNavigatorStructureObject> showSclEditionMissmatchDialog;
        public Action<IPCMNavigatorStructureObject> ShowSclEditionMissmatchDialog
        {
            set { showSclEditionMissmatchDialog = value; }
        }
        /// <summary>
        /// Runs the designer setup, stores the navigator object, shows the first wizard page and
        /// links that page to its help topic.
        /// </summary>
        public ConfigurationSelectionPage(IPCMNavigatorStructureObject nso, HelpProvider m_helpProvider)
        {
            try
            {
                InitializeComponent();
                NSO = nso;

                ((Control)this.WizardControl.WizardPages[0]).Show();
                m_helpProvider.SetHelpKeyword(wizardPageConfigurationSelection, @"DRAVEVIO.FI.ConfigurationWizard.SpecifyingConfigurationType.html");
                m_helpProvider.SetHelpNavigator(wizardPageConfigurationSelection, HelpNavigator.Topic);
                m_helpProvider.SetShowHelp(wizardPageConfigurationSelection, true);

            }
            catch (Exception ex)
            {
                 new PCMToolException(ex.Message, Category.ErrorHandling);
            }    
        }
        public string ExConfigFilePath
        {
            get { return _exConfigPath; }
            set { _exConfigPath = value;}
        }
        /// <summary>
        /// Replaces the texts applied by the designer resources with strings from the static
        /// resource manager, once on every page entry.
        /// </summary>
        private void InitializeComponent_resources()
        {
            try
            {
                this.lblConfigSelecInfo.Text         = resourceManager.GetString("lblConfigSelecInfo");
                this.gpConfigurationSelection.Text   = resourceManager.GetString("gpConfigurationSelection");
                this.rdbEmptyConfig.Text             = resourceManager.GetString("rdbEmptyConfig");
                this.rdbExampleConfig.Text           = resourceManager.GetString("rdbExampleConfig");
                this.rdbFactoryConfig.Text           = resourceManager.GetString("rdbFactoryConfig");
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorHandling);
            }
        }
        private void wizardPageConfigurationSelection_Enter(object sender, EventArgs e)
        {
            try
            {
                IsConfigSelecPageEnter = true;
                InitializeComponent_resources();

                // Worked example: a group box at X = 20 with width 380 and a frame border of 4
                // gives 20 + 380 + 8 = 408, so the width becomes Math.Max(440, 408) = 440. The
                // height adds caption, frame borders, the taller of picture and header panel, and
                // the header and trailer heights and margins.
                int FormWidthtBorderSize = 2 * SystemInformation.FrameBorderSize.Width;
                int FormHeightBorderSize = SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height +
                    Math.Max(this.parentWizard.Picture.Height, this.WizardControl.HeaderPanel.Height) +
                    this.WizardControl.HeaderPanel.Margin.Vertical +
                    parentWizard.TrailerPanel.Height + this.parentWizard.TrailerPanel.Margin.Vertical;
                int ConfigSelPageWidth = Math.Max(440, gpConfigurationSelection.Location.X + gpConfigurationSelection.Size.Width + FormWidthtBorderSize);
                int ConfigSelPageHeight = Math.Max(450, gpConfigurationSelection.Location.Y + gpConfigurationSelection.Size.Height + FormHeightBorderSize);
                Form currForm = ((WizardPage)sender).FindForm();
                if (currForm != null)
                {
                    currForm.SuspendLayout();
                    // The outer size is set first, then the client size is derived from it by
                    // removing caption and frame borders, so both agree.
                    currForm.Size = new System.Drawing.Size(ConfigSelPageWidth, ConfigSelPageHeight);
                    currForm.ClientSize = new System.Drawing.Size((ConfigSelPageWidth - 2 * SystemInformation.FrameBorderSize.Width),
                        (ConfigSelPageHeight - SystemInformation.CaptionHeight -
                       2 * SystemInformation.FrameBorderSize.Height));

                    // The parent wizard only grows: each dimension takes the larger of the
                    // required and current size, so a larger window is never shrunk.
                    Form mainWizardForm = (Form)this.parentWizard;
                    Size currentSize = mainWizardForm.Size;
                    mainWizardForm.Size = new System.Drawing.Size(Math.Max(ConfigSelPageWidth, currentSize.Width), Math.Max(ConfigSelPageHeight, currentSize.Height));
                    currentSize = mainWizardForm.ClientSize;
                    mainWizardForm.ClientSize = new System.Drawing.Size(Math.Max(ConfigSelPageWidth - 2 * SystemInformation.FrameBorderSize.Width,
                         currentSize.Width),
                      Math.Max((ConfigSelPageHeight - SystemInformation.CaptionHeight - 2 * SystemInformation.FrameBorderSize.Height),
                        currentSize.Height));

                    currForm.ResumeLayout();
                }
                // Every entry writes the stored type to match the option that is currently
                // checked. The factory option is checked by the designer default, and an option
                // chosen on an earlier visit stays in effect.
                UpdateConfigSelectionTypetoNSO(rdbExampleConfig.Checked ? "Example" : (rdbEmptyConfig.Checked ? "Empty" : "Factory"));

                // For product codes starting with "COM600" only the factory option stays usable;
                // disabling does not change which option is checked.
                if (NSO.Kernel.ProductIdentityCode != null && NSO.Kernel.ProductIdentityCode.StartsWith("COM600"))
                {
                    rdbExampleConfig.Enabled = false;
                    rdbEmptyConfig.Enabled = false;
                }
                else
                {
                    rdbExampleConfig.Enabled = true;
                    rdbEmptyConfig.Enabled = true;
                }

            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorHandling);
            }
        }

        private void btnBrowseExConfig_Click(object sender, EventArgs e)
        {

            // The callback runs before the dialog opens, whether or not a file is then picked.
            if (showSclEditionMissmatchDialog != null)
            {
                showSclEditionMissmatchDialog(nso);
            }

            try
            {
                using (OpenFileDialog fileNowindow = new OpenFileDialog())
                {
                    fileNowindow.Title = Dyn_WizardUITextsCustOrderCodePages.fdlgExconfig;
                    fileNowindow.ShowHelp = true;
                    fileNowindow.RestoreDirectory = true;
                    fileNowindow.FilterIndex = 0;
                    fileNowindow.Filter = Dyn_WizardUITextsCustOrderCodePages.filter;

                    // On OK the path is stored and Next is enabled; on cancel the previous path
                    // and the Next state stay unchanged.
                    if (fileNowindow.ShowDialog() == DialogResult.OK)
                    {
                        ExConfigFilePath = fileNowindow.FileName;
                        parentWizard.EnableNextButton = Status.Yes;
                    }
                    else
                    {
                        
                        Utils.Log.Information(nso, resourceManager.GetString("operationCanceledbyuser"));
                    }
                }
            }

            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorHandling);
            }
        }

        private void ConfigurationSelectionPage_Leave(object sender, EventArgs e)
        {
            try
            {
                IsConfigSelecPageEnter = false;
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.Warning);
            }
        }

        /// <summary>
        /// Fires both when this option becomes checked and when checking another option clears it,
        /// so the else branch restores Next and disables browsing.
        /// </summary>
        private void rdbExampleConfig_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rdbExampleConfig.Checked)
                {
                    // With no file picked yet, Next stays disabled until the browse dialog returns
                    // OK; a path from an earlier browse enables Next at once.
                    if (String.IsNullOrEmpty(ExConfigFilePath))
                    {
                        parentWizard.EnableNextButton = Status.No;
                    }
                    else
                    {
                        parentWizard.EnableNextButton = Status.Yes;
                    }

                    btnBrowseExConfig.Enabled = true;
                    UpdateConfigSelectionTypetoNSO("Example");
                }
                else
                {
                    parentWizard.EnableNextButton = Status.Yes;
                    btnBrowseExConfig.Enabled = false;

                }
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.ToString(), Category.Warning);
            }
        }
        /// <summary>
        /// Creates the table and a string property spec on first use, so later calls only overwrite
        /// the value; a Dso failure is caught and the value may stay unwritten.
        /// </summary>
        private void UpdateConfigSelectionTypetoNSO(string selectype)
        {
            try
            {
                if (!NSO.Dso.HasPropertyTable("TIGER_CONFEX"))
                {
                    NSO.Dso.CreatePropertyTable("TIGER_CONFEX");
                }
                if (!NSO.Dso.HasProperty("ConfType", "TIGER_CONFEX"))
                {
                    NSO.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("ConfType", typeof(string)), "TIGER_CONFEX");
                }

                NSO.Dso.SetPropertyValue("ConfType", "TIGER_CONFEX", selectype);
            }
            catch (Exception ex)
            {
                new PCMToolException(ex.Message, Category.ErrorHandling);
            }
        }
        /// <summary>
        /// Only the newly checked option writes; the cleared option's event does nothing here, so
        /// exactly one value results per change.
        /// </summary>
        private void rdbFactoryConfig_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbFactoryConfig.Checked)
            {
                UpdateConfigSelectionTypetoNSO("Factory");
            }
        }

        private void rdbEmptyConfig_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbEmptyConfig.Checked)
            {
                UpdateConfigSelectionTypetoNSO("Empty");
            }
        }

    }
}
