using System;
using System.Reflection;
using System.Windows.Forms;
namespace DRAVEVIO.FI.CustomizedOrderCodePages
{
    partial class ConfigurationSelectionPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationSelectionPage));
            this.wizardPageConfigurationSelection = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.lblConfigSelecInfo = new System.Windows.Forms.Label();
            this.gpConfigurationSelection = new System.Windows.Forms.GroupBox();
            this.rdbFactoryConfig = new System.Windows.Forms.RadioButton();
            this.btnBrowseExConfig = new System.Windows.Forms.Button();
            this.rdbExampleConfig = new System.Windows.Forms.RadioButton();
            this.rdbEmptyConfig = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.wizardPageConfigurationSelection.SuspendLayout();
            this.gpConfigurationSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.HeaderPanel.Dock")));
            this.wizardControl.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.HeaderPanel.Location")));
            this.wizardControl.HeaderPanel.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("wizardControl.HeaderPanel.Margin")));
            this.wizardControl.HeaderPanel.Name = "_panelTop";
            this.wizardControl.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.HeaderPanel.Size")));
            this.wizardControl.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl.HeaderPanel.TabIndex")));
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.SelectedIndex = 0;
            this.wizardControl.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl.TrailerPanel.Dock")));
            this.wizardControl.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl.TrailerPanel.Location")));
            this.wizardControl.TrailerPanel.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("wizardControl.TrailerPanel.Margin")));
            this.wizardControl.TrailerPanel.Name = "_panelBottom";
            this.wizardControl.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl.TrailerPanel.Size")));
            this.wizardControl.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl.TrailerPanel.TabIndex")));
            this.wizardControl.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.wizardPageConfigurationSelection});
            // 
            // wizardPageConfigurationSelection
            // 
            resources.ApplyResources(this.wizardPageConfigurationSelection, "wizardPageConfigurationSelection");
            this.wizardPageConfigurationSelection.Controls.Add(this.lblConfigSelecInfo);
            this.wizardPageConfigurationSelection.Controls.Add(this.gpConfigurationSelection);
            this.wizardPageConfigurationSelection.FullPage = false;
            this.wizardPageConfigurationSelection.InactiveBackColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.InactiveTextColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.Name = "wizardPageConfigurationSelection";
            this.wizardPageConfigurationSelection.SelectBackColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.SelectTextBackColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.SelectTextColor = System.Drawing.Color.Empty;
            this.wizardPageConfigurationSelection.Enter += new System.EventHandler(this.wizardPageConfigurationSelection_Enter);
            // 
            // lblConfigSelecInfo
            // 
            resources.ApplyResources(this.lblConfigSelecInfo, "lblConfigSelecInfo");
            this.lblConfigSelecInfo.Name = "lblConfigSelecInfo";
            // 
            // gpConfigurationSelection
            // 
            resources.ApplyResources(this.gpConfigurationSelection, "gpConfigurationSelection");
            this.gpConfigurationSelection.Controls.Add(this.rdbFactoryConfig);
            this.gpConfigurationSelection.Controls.Add(this.btnBrowseExConfig);
            this.gpConfigurationSelection.Controls.Add(this.rdbExampleConfig);
            this.gpConfigurationSelection.Controls.Add(this.rdbEmptyConfig);
            this.gpConfigurationSelection.Name = "gpConfigurationSelection";
            this.gpConfigurationSelection.TabStop = false;
            // 
            // rdbFactoryConfig
            // 
            resources.ApplyResources(this.rdbFactoryConfig, "rdbFactoryConfig");
            this.rdbFactoryConfig.Checked = true;
            this.rdbFactoryConfig.Name = "rdbFactoryConfig";
            this.rdbFactoryConfig.TabStop = true;
            this.rdbFactoryConfig.UseVisualStyleBackColor = true;
            this.rdbFactoryConfig.CheckedChanged += new System.EventHandler(this.rdbFactoryConfig_CheckedChanged);
            // 
            // btnBrowseExConfig
            // 
            resources.ApplyResources(this.btnBrowseExConfig, "btnBrowseExConfig");
            this.btnBrowseExConfig.Name = "btnBrowseExConfig";
            this.toolTip1.SetToolTip(this.btnBrowseExConfig, resources.GetString("btnBrowseExConfig.ToolTip"));
            this.btnBrowseExConfig.UseVisualStyleBackColor = true;
            this.btnBrowseExConfig.Click += new System.EventHandler(this.btnBrowseExConfig_Click);
            // 
            // rdbExampleConfig
            // 
            resources.ApplyResources(this.rdbExampleConfig, "rdbExampleConfig");
            this.rdbExampleConfig.Name = "rdbExampleConfig";
            this.rdbExampleConfig.UseVisualStyleBackColor = true;
            this.rdbExampleConfig.CheckedChanged += new System.EventHandler(this.rdbExampleConfig_CheckedChanged);
            // 
            // rdbEmptyConfig
            // 
            resources.ApplyResources(this.rdbEmptyConfig, "rdbEmptyConfig");
            this.rdbEmptyConfig.Name = "rdbEmptyConfig";
            this.rdbEmptyConfig.UseVisualStyleBackColor = true;
            this.rdbEmptyConfig.CheckedChanged += new System.EventHandler(this.rdbEmptyConfig_CheckedChanged);
            // 
            // ConfigurationSelectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ConfigurationSelectionPage";
            this.Leave += new System.EventHandler(this.ConfigurationSelectionPage_Leave);
            this.wizardPageConfigurationSelection.ResumeLayout(false);
            this.wizardPageConfigurationSelection.PerformLayout();
            this.gpConfigurationSelection.ResumeLayout(false);
            this.gpConfigurationSelection.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        public Crownwood.DotNetMagic.Controls.WizardPage wizardPageConfigurationSelection;
        private System.Windows.Forms.Button btnBrowseExConfig;
        private System.Windows.Forms.GroupBox gpConfigurationSelection;
        private System.Windows.Forms.Label lblConfigSelecInfo;
        public RadioButton rdbEmptyConfig;
        public RadioButton rdbFactoryConfig;
        public RadioButton rdbExampleConfig;
        private ToolTip toolTip1;
        private static readonly System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DRAVEVIO.FI.CustomizedOrderCodePages.Dyn_WizardUITextsCustOrderCodePages", System.Reflection.Assembly.GetExecutingAssembly());
    }
}
