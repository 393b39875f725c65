using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CommunicationDispatcher.Utils
{
    /// <summary>
    /// A small window telling the user that a long operation runs (as the RIO ProgressDialog). It
    /// may be driven from another thread than its own: calls are marshalled to it.
    /// </summary>
    public class NoticeForm : Form
    {
        private Label m_messageLabel = new Label();
        private Button m_okButton = new Button();
        private bool m_bPaused = false;

        public NoticeForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);
            m_messageLabel.SetBounds(12, 12, 336, 56);
            m_okButton.SetBounds(274, 76, 75, 24);
            m_okButton.Text = "OK";
            m_okButton.Visible = false;
            m_okButton.Click += delegate { Close(); };
            Controls.Add(m_messageLabel);
            Controls.Add(m_okButton);
        }

        public NoticeForm(string caption, string message)
            : this()
        {
            Text = caption;
            m_messageLabel.Text = message;
        }

        public string Message
        {
            get { return m_messageLabel.Text; }
            set { Run(delegate { m_messageLabel.Text = value; }); }
        }

        /// <summary>
        /// A paused notice stays behind other windows (e.g. a message box the user must answer).
        /// </summary>
        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; Run(delegate { if (value) SendToBack(); }); }
        }

        public void SetTopMost(bool value)
        {
            Run(delegate { TopMost = value; });
        }

        /// <summary>
        /// The operation is over: the user closes the notice with OK.
        /// </summary>
        public void ShowDone()
        {
            Run(delegate { m_okButton.Visible = true; });
        }

        private void Run(MethodInvoker action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }
    }
}
