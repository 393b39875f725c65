using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
	/// <summary>
	/// When a call to the IED fails because of authority violations this class
	/// can be used to ask for user name and password.
	/// We strongly suggest that you do not try to store the password at this stage.
	/// </summary>
	public class PasswordDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.TextBox usernameBox;
		private System.Windows.Forms.Label usernameLabel;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox passwordBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PasswordDialog()
		{
			InitializeComponent();
			// Cancel is the default result, and only the OK handler sets OK. Callers should use
			// the entered credentials only when DialogResult is OK.
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OKButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.infoLabel = new System.Windows.Forms.Label();
			this.usernameBox = new System.Windows.Forms.TextBox();
			this.usernameLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.passwordBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(64, 168);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 0;
			this.OKButton.Text = "OK";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(168, 168);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(24, 16);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(264, 40);
			this.infoLabel.TabIndex = 2;
			this.infoLabel.Text = "Please insert username and password to the IED.";
			this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// usernameBox
			// 
			this.usernameBox.Location = new System.Drawing.Point(128, 72);
			this.usernameBox.Name = "usernameBox";
			this.usernameBox.Size = new System.Drawing.Size(160, 20);
			this.usernameBox.TabIndex = 3;
			this.usernameBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.usernameBox_KeyPress);
			// 
			// usernameLabel
			// 
			this.usernameLabel.Location = new System.Drawing.Point(24, 72);
			this.usernameLabel.Name = "usernameLabel";
			this.usernameLabel.Size = new System.Drawing.Size(64, 23);
			this.usernameLabel.TabIndex = 4;
			this.usernameLabel.Text = "Username:";
			this.usernameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(24, 120);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(64, 23);
			this.passwordLabel.TabIndex = 6;
			this.passwordLabel.Text = "Password:";
			this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// passwordBox
			// 
			this.passwordBox.Location = new System.Drawing.Point(128, 120);
			this.passwordBox.Name = "passwordBox";
			this.passwordBox.PasswordChar = '*';
			this.passwordBox.Size = new System.Drawing.Size(160, 20);
			this.passwordBox.TabIndex = 5;
			this.passwordBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.passwordBox_KeyPress);
			// 
			// PasswordDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 213);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.passwordBox);
			this.Controls.Add(this.usernameLabel);
			this.Controls.Add(this.usernameBox);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.OKButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordDialog";
			this.Text = "Authentication failed";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// The user input read method.
		/// </summary>
		/// <returns>The user name that user had typed into the dialog.</returns>
		public string GetUserName()
		{
			// The text is returned as typed, untrimmed, and is an empty string if nothing was
			// entered.
			return usernameBox.Text;
		}

		/// <summary>
		/// The password read method,
		/// </summary>
		/// <returns>The user password that user had typed into the dialog.</returns>
		public string GetPassword()
		{
			// The text comes back in plain form, since PasswordChar masks only the display.
			return passwordBox.Text;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
			DialogResult = DialogResult.Cancel;
		}

		private void OKButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Pressing Enter in either text box acts as a click on OK.
		/// </summary>
		private void passwordBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' || e.KeyChar == '\r' )
			{
				OKButton.PerformClick();
			}
		}

		private void usernameBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' || e.KeyChar == '\r' )
			{
				OKButton.PerformClick();
			}
		}
	}
}
