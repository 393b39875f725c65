/*
 * Shows a small wait dialog whose progress bar a 400 ms timer steps by one per tick and wraps to
 * zero at its maximum. Other threads drive it through members that marshal onto the UI thread with
 * Invoke. The pause flag is shared between the Paused setter and the tick handler under a lock on
 * the dialog. User closing is refused until ShowDone reveals the Close button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GotXtraCC;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ParameterDispatcher
{
	/// <summary>
	/// Summary description for ProgressDialog.
	/// </summary>
	///<stereotype>dialog</stereotype>
	internal class ProgressDialog : Form
	{
		private GotXtraCC.XtraProgressBar m_MainProgressBar;
		private System.Windows.Forms.Label lbl_Header;
		private System.Windows.Forms.Button btn_Close;
		private System.Windows.Forms.Timer m_timer;
		private System.Windows.Forms.Label m_ProgressLabel;
		/// <summary>
		/// Guarded by lock(this) in the Paused setter and the tick handler.
		/// </summary>
		private bool m_bPaused = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public ProgressDialog()
		{
			InitializeComponent();
		}

		public ProgressDialog(string title, string message):this()
		{
			this.Text = title;
			m_ProgressLabel.Text = message;
		}
		#region public functions

		public string Message
		{
			get
			{
				return m_ProgressLabel.Text;
			}
			set
			{
				if(this.InvokeRequired)
					this.Invoke(new Action<string>(s => m_ProgressLabel.Text = value), value);
				else
					m_ProgressLabel.Text = value;
			}
		}

		public int Progess
		{
			get
			{
				return m_MainProgressBar.BarValue;
			}
		}

		public void ResetProgress()
		{
			if(this.InvokeRequired)
				this.Invoke(new Action<int>(v => m_MainProgressBar.BarValue = 0), 0);
			else
				m_MainProgressBar.BarValue = 0;
		}

		public void SetTopMost(bool value)
		{
			if(this.InvokeRequired)
				this.Invoke(new Action<bool>(v => TopMost = v), value);
			else
				TopMost = value;
		}
		public void SetTopMost()
		{
			SetTopMost(true);
		}

		public bool Paused
		{
			get
			{
				return m_bPaused;
			}
			set
			{
				lock(this)
				{
					m_bPaused = value;
				}
				// Pausing hides the form and resuming shows it, so Paused=true sets Visible=false.
				if (this.InvokeRequired)
					this.Invoke(new Action<bool>(v => this.Visible = v), !value);
				else
					this.Visible = !value;
			}
		}

		public void ShowDone()
		{
			// Always invokes, so the form's handle must exist. It swaps the bar for a focused
			// default Close button.
			this.Invoke(new Action<int>(v =>
				{
					m_MainProgressBar.Visible = false;
					btn_Close.Visible = true;
					TopMost = true;
					btn_Close.NotifyDefault(true);
					btn_Close.Focus();
				}), 0);
		}
		#endregion public functions

		#region Implementation

		private void btn_Close_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void TickEventHandler(Object sender, EventArgs e)
		{
			lock(this)
			{
				if (!m_bPaused)
				{
					// With BarMax 100, a bar at 100 wraps to 0 on the next tick.
					if (m_MainProgressBar.BarValue < m_MainProgressBar.BarMax) 
						++m_MainProgressBar.BarValue; 
					else 
						m_MainProgressBar.BarValue = 0;

					// Each unpaused tick clears the designer's initial TopMost, so SetTopMost
					// holds only until the next tick.
					TopMost = false;
				}
			}
		}

		private void FormClosingEventHandler(object sender, FormClosingEventArgs e)
		{
			// Once ShowDone has shown the button, any close is allowed.
			if(!btn_Close.Visible)
				switch(e.CloseReason)
				{
					case CloseReason.WindowsShutDown:
					case CloseReason.TaskManagerClosing:
					case CloseReason.ApplicationExitCall:
						e.Cancel = false;
						m_timer.Stop();
						break;
					default:
						e.Cancel = true;
						break;
				}
		}

		#endregion Implementation

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Any exception from disposal is caught and discarded.
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_MainProgressBar = new GotXtraCC.XtraProgressBar();
			this.lbl_Header = new System.Windows.Forms.Label();
			this.btn_Close = new System.Windows.Forms.Button();
			this.m_timer = new System.Windows.Forms.Timer(this.components);
			this.m_ProgressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_MainProgressBar
			// 
			this.m_MainProgressBar.BarColor1 = System.Drawing.Color.LightSteelBlue;
			this.m_MainProgressBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_MainProgressBar.Location = new System.Drawing.Point(15, 47);
			this.m_MainProgressBar.Margin = new System.Windows.Forms.Padding(0);
			this.m_MainProgressBar.Name = "m_MainProgressBar";
			this.m_MainProgressBar.Size = new System.Drawing.Size(297, 12);
			this.m_MainProgressBar.TabIndex = 1;
			this.m_MainProgressBar.TextBegin = "";
			this.m_MainProgressBar.TextContentShown = GotXtraCC.XtraProgressBar.TextShown.Percentage;
			this.m_MainProgressBar.TextEnd = " Complete";
			this.m_MainProgressBar.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.m_MainProgressBar.UseWaitCursor = true;
			// 
			// lbl_Header
			// 
			this.lbl_Header.AutoSize = true;
			this.lbl_Header.Location = new System.Drawing.Point(12, 6);
			this.lbl_Header.Name = "lbl_Header";
			this.lbl_Header.Size = new System.Drawing.Size(70, 13);
			this.lbl_Header.TabIndex = 2;
			this.lbl_Header.Text = "Please wait...";
			this.lbl_Header.UseWaitCursor = true;
			// 
			// btn_Close
			// 
			this.btn_Close.Location = new System.Drawing.Point(121, 41);
			this.btn_Close.Name = "btn_Close";
			this.btn_Close.Size = new System.Drawing.Size(75, 19);
			this.btn_Close.TabIndex = 3;
			this.btn_Close.Text = "Close";
			this.btn_Close.UseVisualStyleBackColor = true;
			this.btn_Close.UseWaitCursor = true;
			this.btn_Close.Visible = false;
			this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
			// 
			// m_timer
			// 
			this.m_timer.Enabled = true;
			this.m_timer.Interval = 400;
			this.m_timer.Tick += new System.EventHandler(this.TickEventHandler);
			// 
			// m_ProgressLabel
			// 
			this.m_ProgressLabel.Location = new System.Drawing.Point(12, 22);
			this.m_ProgressLabel.Name = "m_ProgressLabel";
			this.m_ProgressLabel.Size = new System.Drawing.Size(294, 25);
			this.m_ProgressLabel.TabIndex = 4;
			this.m_ProgressLabel.UseWaitCursor = true;
			// 
			// ProgressDialog
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(321, 65);
			this.ControlBox = false;
			this.Controls.Add(this.m_ProgressLabel);
			this.Controls.Add(this.btn_Close);
			this.Controls.Add(this.lbl_Header);
			this.Controls.Add(this.m_MainProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.TopMost = true;
			this.UseWaitCursor = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosingEventHandler);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
