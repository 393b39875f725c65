using System;
using Crownwood.DotNetMagic.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Controls
{
	/// <summary>
	/// TigerWizardPage
	/// </summary>
	public class TigerWizardPage : WizardPage, ITigerWizardPage
	{
		readonly HelpProvider helpProvider = new HelpProvider();

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="TigerWizardPage" /> class.
		/// </summary>
		public TigerWizardPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TigerWizardPage" /> class.
		/// </summary>
		/// <param name="pageId">The page's unique identifier.</param>
		public TigerWizardPage(string pageId) : this()
		{
			// Name doubles as the page identifier that PageId returns. With the parameterless
			// constructor it stays "TigerWizardPage", as set in InitializeComponent.
			Name = pageId;
		}

		/// <summary>
		/// Gets the page's unique identifier.
		/// </summary>
		public string PageId
		{
			get { return Name; }
		}

		/// <summary>
		/// Gets or sets user control displayed on this page.
		/// </summary>
		/// <value>
		/// The associated user control.
		/// </value>
		public UserControl AssociatedUserControl { get; set; }


		/// <summary>
		/// Gets the page's help provider.
		/// </summary>
		public HelpProvider WizardHelpProvider
		{
			get { return helpProvider; }
		}

		/// <summary>
		/// Calculates the desired size of the page.
		/// </summary>
		/// <returns>Page size</returns>
		/// <exception cref="System.NotSupportedException">ResizePage not supported</exception>
		public Size GetDesiredSize()
		{
			// Only a CommonPageControl can report a desired size. Any other control, or none at
			// all, ends in NotSupportedException, because the cast then yields null.
			var commonPageControl = AssociatedUserControl as CommonPageControl;
			if (commonPageControl != null)
			{
				return commonPageControl.GetDesiredSize();
			}

			throw new NotSupportedException("ResizePage not supported");
		}

		/// <summary>
		/// Resizes the page and user control contained in it if available.
		/// </summary>
		/// <param name="desiredSize">The desired size in DIP.</param>
		/// <returns>The actual size in DIP</returns>
		public Size ResizePage(Size desiredSize)
		{
			var commonPageControl = AssociatedUserControl as CommonPageControl;
			if (commonPageControl == null)
			{
				// With no CommonPageControl the request is echoed back unchanged, so the caller
				// treats it as granted.
				return desiredSize;
			}
			// Suspend layout so that page controls do not fire off any actions while they are being shifted.
			SuspendLayout();

			commonPageControl.Size = desiredSize;

			ResumeLayout();
			// The size is read back after layout resumes because the control's own sizing rules
			// may adjust the value set above.
			return commonPageControl.Size;
		}

		/// <summary>
		/// Occurs when resize.
		/// </summary>
		public event EventHandler WizResize
		{
			add
			{
				// Handlers attach to whichever CommonPageControl is current at subscription time.
				// If there is none yet, the handler is dropped. Add the user control before
				// subscribing.
				var commonPageControl = AssociatedUserControl as CommonPageControl;
				if (commonPageControl != null)
				{
					commonPageControl.Resize += value;
				}
			}
			remove
			{
				var commonPageControl = AssociatedUserControl as CommonPageControl;
				if (commonPageControl != null)
				{
					commonPageControl.Resize -= value;
				}
			}
		}

		/// <summary>
		/// Adds the user control to the page
		/// </summary>
		/// <param name="control">User control to add</param>
		public void AddUserControl(UserControl control)
		{
			// A second call adds another control without removing the first. AssociatedUserControl
			// then refers only to the latest one.
			Controls.Add(control);           
			AssociatedUserControl = control;
            Size = control.Size; //Fill not supported
		}

		/// <summary>
		/// Sets the help information on this page.
		/// </summary>
		/// <param name="keyword">Help keyword.</param>
		/// <param name="uri">URI to the help file.</param>
		public void SetHelpInfo(string keyword, string uri)
		{
			// Each page owns its provider, so the namespace and keyword set here apply to this
			// page only. The keyword is looked up as a topic.
			helpProvider.HelpNamespace = uri;
			helpProvider.SetShowHelp(this, true);
			helpProvider.SetHelpKeyword(this, keyword);
			helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
		}

		#region IDisposable implementation

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> to release both managed and unmanaged resources;
		/// <c>false</c> to release only unmanaged resources.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Cheduled for TFS#125214")]
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
			MessageId = "System.Diagnostics.Trace.TraceError(System.String,System.Object[])",
			Justification = "Cheduled for TFS#125214")]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion


		#region Designer generated code
		// ReSharper disable RedundantNameQualifier

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			// 
			// WizardPage
			// 
			this.Name = "TigerWizardPage";
			this.ResumeLayout(false);
			this.Dock = DockStyle.Fill;
		}
		#endregion
	}
}
