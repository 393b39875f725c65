namespace ParameterDispatcher
{
    public partial class PasswordDialog
    {
        private System.Windows.Forms.TextBox PasswordText;
        private System.Windows.Forms.Label PasswordErrorInfoLabel;
        private System.Windows.Forms.PictureBox PasswordErrorPicture;
        private System.Windows.Forms.Label PasswordGuideLabel;
        private System.Windows.Forms.Button OK_Button;
        private System.Windows.Forms.Button Cancel_Button;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PasswordDialog ) );
            this.PasswordText = new System.Windows.Forms.TextBox();
            this.PasswordErrorInfoLabel = new System.Windows.Forms.Label();
            this.OK_Button = new System.Windows.Forms.Button();
            this.Cancel_Button = new System.Windows.Forms.Button();
            this.PasswordErrorPicture = new System.Windows.Forms.PictureBox();
            this.PasswordGuideLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.PasswordErrorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // PasswordText
            // 
            resources.ApplyResources( this.PasswordText, "PasswordText" );
            this.PasswordText.Name = "PasswordText";
            // 
            // PasswordErrorInfoLabel
            // 
            resources.ApplyResources( this.PasswordErrorInfoLabel, "PasswordErrorInfoLabel" );
            this.PasswordErrorInfoLabel.Name = "PasswordErrorInfoLabel";
            // 
            // OK_Button
            // 
            resources.ApplyResources( this.OK_Button, "OK_Button" );
            this.OK_Button.Name = "OK_Button";
            this.OK_Button.Click += new System.EventHandler( this.button1_Click );
            // 
            // Cancel_Button
            // 
            resources.ApplyResources( this.Cancel_Button, "Cancel_Button" );
            this.Cancel_Button.Name = "Cancel_Button";
            this.Cancel_Button.Click += new System.EventHandler( this.button2_Click );
            // 
            // PasswordErrorPicture
            // 
            resources.ApplyResources( this.PasswordErrorPicture, "PasswordErrorPicture" );
            this.PasswordErrorPicture.Name = "PasswordErrorPicture";
            this.PasswordErrorPicture.TabStop = false;
            // 
            // PasswordGuideLabel
            // 
            resources.ApplyResources( this.PasswordGuideLabel, "PasswordGuideLabel" );
            this.PasswordGuideLabel.Name = "PasswordGuideLabel";
            // 
            // PasswordDialog
            // 
            this.AcceptButton = this.OK_Button;
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.PasswordGuideLabel );
            this.Controls.Add( this.PasswordErrorPicture );
            this.Controls.Add( this.Cancel_Button );
            this.Controls.Add( this.OK_Button );
            this.Controls.Add( this.PasswordErrorInfoLabel );
            this.Controls.Add( this.PasswordText );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordDialog";
            ((System.ComponentModel.ISupportInitialize)(this.PasswordErrorPicture)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion
    }
}
