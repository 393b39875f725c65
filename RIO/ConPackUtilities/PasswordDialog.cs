/*
 * A dialog that asks for a user name and password, titled with the authentication-failed text. The
 * result is preset to Cancel. The OK and Cancel buttons close the form and then set DialogResult.
 * Pressing Enter in either text box clicks OK. The caller then reads both entries through
 * GetUserName and GetPassword.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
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
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Preset to Cancel; only OKButton_Click sets OK.
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.OKButton.Text = global::DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities.TxtOk;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(168, 168);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = global::DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities.TxtCancel;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// infoLabel
			// 
			this.infoLabel.Location = new System.Drawing.Point(24, 16);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(264, 40);
			this.infoLabel.TabIndex = 2;
			this.infoLabel.Text = global::DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities.InsertUsernameAndPassword;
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
			this.usernameLabel.Text = String.Format("{0}:", Dyn_ConPackUtilities.TxtUsername);
			this.usernameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(24, 120);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(64, 23);
			this.passwordLabel.TabIndex = 6;
			this.passwordLabel.Text = String.Format("{0}:", Dyn_ConPackUtilities.TxtPassword);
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
			this.Text = global::DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities.TxtAuthFailed;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		public string GetUserName()
		{
			return this.usernameBox.Text;
		}
		public string GetPassword()
		{
			// The '*' password character only masks the display, so this returns the typed text
			// unmasked.
			return this.passwordBox.Text;
		}
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
			this.DialogResult = DialogResult.Cancel;
		}
		private void OKButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
			this.DialogResult = DialogResult.OK;
		}
		private void passwordBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Keys.Enter and Keys.Return both have the value 13, so this matches a carriage-return
			// key press and forwards it to the OK button as a click.
			if(e.KeyChar == Convert.ToChar(System.Windows.Forms.Keys.Enter) || e.KeyChar == Convert.ToChar(Keys.Return))
				this.OKButton.PerformClick();
		}
		private void usernameBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == Convert.ToChar(System.Windows.Forms.Keys.Enter)  || e.KeyChar == Convert.ToChar(Keys.Return))
				this.OKButton.PerformClick();
		}
	}
}
