/*
 * Shows a progress form and keeps it updated, either by direct calls or from callbacks that take a
 * state object. ProgressDialog owns one ProgressDialogUI. Its first Show creates and opens the
 * form through a private event handler, and later calls only refresh the caption, header, status
 * text and percentage. Exit detaches both handlers and closes the form, after which Show and Exit
 * do nothing. ProgressIndication drives a ProgressDialog through reflection and BeginInvoke, or
 * feeds a rotating text indicator to any form that exposes a public UpdateIndication method taking
 * one string. Both modes share the _b_stop flag, which stop and exit calls set so that later ticks
 * are ignored.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using DRAVEVIO.PCM;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
	public class ProgressDialog
	{

		/// <summary>
		/// Null until the first Show and again after a successful Exit; ProgUI returns it as is, so
		/// callers must check for null.
		/// </summary>
		ProgressDialogUI m_ProgressDialogUI;
		

		
		#region EVENT handling
		
		/// <summary>
		/// Show and Exit reach the handlers only through these events. Each constructor subscribes
		/// one handler to each event, and Exit removes them, so calls after Exit find null events
		/// and do nothing.
		/// </summary>
		delegate void ProgressDlgEvent (ProgressDlgEventArgs args);
		private event ProgressDlgEvent ev_ProgressDlgEvent;
		
		delegate void ProgressExitEvent ();
		private event ProgressExitEvent ev_ProgressExitEvent;
		#endregion
				
		#region EVENT Recievers
		
		/// <summary>
		/// Creates the form on the thread that first calls Show, using the settings stored by the
		/// constructor. h_parent stays null for the string constructors, so the form then has no
		/// owner and the string only ends up in Tag.
		/// </summary>
		private void m_ProgressDlgEvent(ProgressDlgEventArgs args)
		{
			if (m_ProgressDialogUI == null) {
				
				m_ProgressDialogUI = new  ProgressDialogUI();
				m_ProgressDialogUI.TopMost = b_ShowOnTop;
				m_ProgressDialogUI.Tag = t_parent;
				m_ProgressDialogUI.Show(h_parent);
			}
			
			m_ProgressDialogUI.UpdateDisplay(args.Caption, args.Header, args.StatusMessage, args.MainCompletionPercentage);
		}
		
		/// <summary>
		/// Unsubscribing first turns any later Show or Exit into a no-op. Removing the exit handler
		/// while it runs does no harm, because the running invocation already holds its delegate.
		/// Failures while detaching or closing are swallowed, and if Close throws, the field keeps
		/// the old form.
		/// </summary>
		private void m_ProgressExitEvent()
		{
			try {
				if (ev_ProgressDlgEvent != null) this.ev_ProgressDlgEvent -= new ProgressDlgEvent(this.m_ProgressDlgEvent);
				if (ev_ProgressExitEvent != null) this.ev_ProgressExitEvent -= new ProgressExitEvent(this.m_ProgressExitEvent);
			}
			catch {}
			
			if (m_ProgressDialogUI != null) {
				try {
					m_ProgressDialogUI.Close();
					m_ProgressDialogUI = null;
				}
				catch {}
			}
		}
		#endregion
		
		#region EVENT ARG class
		/// <summary>
		/// Carries one Show call's values to the handler unchanged; the percentage gets no range
		/// check, so values such as 101 from ProgressIndication pass straight through.
		/// </summary>
		private class ProgressDlgEventArgs: System.EventArgs
		{
			private string m_Caption;
			private string m_Header;
			private string m_StatusMessage;
			private int m_MainCompletionPercentage;
			
			public ProgressDlgEventArgs(int mainCompletionPercentage, string caption, string header, string statusMessage)
			{
				m_MainCompletionPercentage = mainCompletionPercentage;
				m_StatusMessage = statusMessage;
				m_Header = header;
				m_Caption = caption;
			}
			
			public int MainCompletionPercentage
			{
				get {return m_MainCompletionPercentage;}
			}
			public string Caption
			{
				get {return m_Caption;}
			}
			public string Header
			{
				get {return m_Header;}
			}
			public string StatusMessage
			{
				get {return m_StatusMessage;}
			}
			
		}
		#endregion

		
		
		
		#region construction and destruction
		/// <summary>
		/// Each constructor records either an owner form or a text tag, plus the top-most choice
		/// (default true), and subscribes the two handlers; none of them creates the form.
		/// </summary>
		public ProgressDialog(System.Windows.Forms.Form parent)
		{
			h_parent = parent;
			ev_ProgressDlgEvent += new ProgressDlgEvent(this.m_ProgressDlgEvent);
			ev_ProgressExitEvent += new ProgressExitEvent(this.m_ProgressExitEvent);
		}
		
		public ProgressDialog(string parent)
		{
			t_parent = parent;
			ev_ProgressDlgEvent += new ProgressDlgEvent(this.m_ProgressDlgEvent);
			ev_ProgressExitEvent += new ProgressExitEvent(this.m_ProgressExitEvent);
		}
		
		public ProgressDialog(string parent, bool top_most)
		{
			t_parent = parent;
			b_ShowOnTop = top_most;
			ev_ProgressDlgEvent += new ProgressDlgEvent(this.m_ProgressDlgEvent);
			ev_ProgressExitEvent += new ProgressExitEvent(this.m_ProgressExitEvent);
		}

		public ProgressDialog(System.Windows.Forms.Form parent, bool top_most)
		{
			h_parent = parent;
			b_ShowOnTop = top_most;
			ev_ProgressDlgEvent += new ProgressDlgEvent(this.m_ProgressDlgEvent);
			ev_ProgressExitEvent += new ProgressExitEvent(this.m_ProgressExitEvent);
		}
		#endregion
		
		/// <summary>
		/// Raises the display event synchronously on the calling thread; the percentage comes first
		/// here, and the handler reorders the values for UpdateDisplay.
		/// </summary>
		public void Show(int mainCompletionPercentage, string caption, string header, string message)
		{
			if (ev_ProgressDlgEvent != null )
				this.ev_ProgressDlgEvent(new ProgressDlgEventArgs(mainCompletionPercentage, caption, header, message));
		}
		
		public void Exit()
		{
			if (ev_ProgressExitEvent != null) this.ev_ProgressExitEvent();
		}
		
		private bool b_ShowOnTop = true;
		private string t_parent = "";
		private System.Windows.Forms.Form h_parent = null;
		
		/// <summary>
		/// ProgressIndication uses this to find the form for BeginInvoke and to tell whether the
		/// dialog is currently shown.
		/// </summary>
		public ProgressDialogUI ProgUI
		{
			get { return m_ProgressDialogUI;}
		}
		
		


	}
	
	public class ProgressIndication
	{

		
		/// <summary>
		/// Set by the stop and exit methods; both UpdateIndication overloads and IndicateRotating
		/// skip sending while it is true.
		/// </summary>
		bool _b_stop = false;
		int _i_step = 1;
		int _i_progress;
		string _caption = "";
		string _header = "";
		string _message = "";
		
		ProgressDialog _progress = null;
		System.Windows.Forms.Form _parentDlg = null;

		/// <summary>
		/// Returns early on null, leaving _progress null, so every dialog-mode method later returns
		/// at once. Otherwise it shows 0% right away through reflection on the calling thread,
		/// which creates the form there.
		/// </summary>
		public ProgressIndication(ref ProgressDialog progress, int step, string caption, string header, string message)
		{
			if (progress == null ) return;
			
			_b_stop = false;
			_i_step = step;
			_i_progress = 0;
			_progress = progress;
			_caption = caption;
			_header = header;
			_message = message;

			Type tdialog = _progress.GetType();
			if ( null != tdialog.GetMethod("Show") ) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _i_progress, _caption, _header, _message};
				tdialog.InvokeMember("Show",
						flags, null, _progress, paras);
			}
		}
		
		/// <summary>
		/// Marks completion with 101, one past the 0 to 100 range that the timer overload cycles
		/// through, and shows it even if updates were already stopped. It calls Show directly
		/// rather than through BeginInvoke.
		/// </summary>
		public void StopIndication(string header, string message)
		{
			if (_progress == null ) return;
			
			_i_progress = 101;
			_header = header;
			_message = message;
			
			Type tdialog = _progress.GetType();
			if ( null != tdialog.GetMethod("Show") ) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _i_progress, _caption, _header, _message};
				// If the form was never shown or has been closed, nothing is displayed and _b_stop
				// stays unchanged.
				if (_progress == null || _progress.ProgUI == null) return;
				tdialog.InvokeMember("Show",
						flags, null, _progress, paras);
				_b_stop = true;
			}
		}
		
		/// <summary>
		/// Closes the dialog through Exit only while its form exists; afterwards _b_stop blocks
		/// further updates.
		/// </summary>
		public void ExitIndication()
		{
			if (_progress == null ) return;
			
			Type tdialog = _progress.GetType();
			if ( null != tdialog.GetMethod("Exit") ) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				if (_progress == null || _progress.ProgUI == null) return;
				tdialog.InvokeMember("Exit",
						flags, null, _progress, null);
				_b_stop = true;
			}
		}
		
		public delegate void ShowDelegate(int mainCompletionPercentage, string caption, string header, string message);
		
		/// <summary>
		/// Takes an unused state object so it can serve as a callback. Each call advances by
		/// _i_step and wraps modulo 101; for example, step 10 from 95 gives 105 % 101 = 4. The
		/// counter advances even when stopped or when the form is missing.
		/// </summary>
		public void UpdateIndication(System.Object o)
		{
			if (_progress == null ) return;
			
			_i_progress = (_i_progress + _i_step) % 101;
			
			Type tdialog = _progress.GetType();
			if ( null != tdialog.GetMethod("Show")  &&  !_b_stop) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _i_progress, _caption, _header, _message};
				ProgressDialogUI ui = _progress.ProgUI;
				// BeginInvoke posts Show to the form's own thread. It throws
				// InvalidOperationException when the form has no window handle, so a form closed
				// between this check and the call only drops the tick.
				if (ui == null || ui.IsDisposed) return;
				try {
					ui.BeginInvoke(new ShowDelegate(_progress.Show), paras);
				}
				catch (InvalidOperationException) {}
			}
		}
		
		/// <summary>
		/// Overwrites all stored values, so later timer ticks continue from i_progress with the new
		/// texts.
		/// </summary>
		public void UpdateIndication(int i_progress, string caption, string header, string message)
		{
			if (_progress == null ) return;
			
			_i_progress = i_progress;
			_caption = caption;
			_header = header;
			_message = message;
			
			Type tdialog = _progress.GetType();
			if ( null != tdialog.GetMethod("Show") &&  !_b_stop) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _i_progress, _caption, _header, _message};
				if (_progress == null || _progress.ProgUI == null) return;
				_progress.ProgUI.BeginInvoke(new ShowDelegate(_progress.Show), paras);
			}
		}
		
		/// <summary>
		/// Spinner text for parent-form mode; the Form constructor resets it to an empty string.
		/// </summary>
		string _progress_indicator = "|";
		
		/// <summary>
		/// In parent-form mode, the form's runtime type needs a public UpdateIndication taking one
		/// string, declared on that type itself because of DeclaredOnly. The call clears the
		/// indicator and runs on the calling thread.
		/// </summary>
		public ProgressIndication(ref Form parentDlg)
		{
			if (parentDlg == null ) return;
			
			_b_stop = false;
			_parentDlg = parentDlg;
			_progress_indicator = "";
			Type tdlg = _parentDlg.GetType();
			if ( null != tdlg.GetMethod("UpdateIndication") ) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _progress_indicator};
				tdlg.InvokeMember("UpdateIndication",
						flags, null, _parentDlg, paras);
			}
		}
		
		/// <summary>
		/// Sends an empty indicator once and sets _b_stop; a second call finds _b_stop set and
		/// sends nothing.
		/// </summary>
		public void StopIndication()
		{
			if (_parentDlg == null ) return;
			
			_progress_indicator = "";
			Type tdlg = _parentDlg.GetType();
			if ( null != tdlg.GetMethod("UpdateIndication") &&  !_b_stop) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _progress_indicator};
				tdlg.InvokeMember("UpdateIndication",
						flags, null, _parentDlg, paras);
				_b_stop = true;
			}
		}
		
		/// <summary>
		/// Advances the spinner | → / → - → \ → | on each call, and any other value, including the
		/// empty start value, goes to |. The character advances even after stopping, but it is only
		/// sent while _b_stop is false, directly on the calling thread.
		/// </summary>
		public void IndicateRotating(System.Object o)
		{
			if (_parentDlg == null ) return;
			
			switch (_progress_indicator) {
				case "\\":
					_progress_indicator = "|";
					break;
				case "|":
					_progress_indicator = "/";
					break;
				case "/":
					_progress_indicator = "-";
					break;
				case "-":
					_progress_indicator = "\\";
					break;
				default:
					_progress_indicator = "|";
					break;
			}
			
			Type tdlg = _parentDlg.GetType();
			if ( null != tdlg.GetMethod("UpdateIndication") &&  !_b_stop) {
				BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance |
						BindingFlags.Public | BindingFlags.NonPublic |
						BindingFlags.InvokeMethod;
				Object []paras = { _progress_indicator};
				tdlg.InvokeMember("UpdateIndication",
						flags, null, _parentDlg, paras);
			}
			
		}
		
		
	}
}
