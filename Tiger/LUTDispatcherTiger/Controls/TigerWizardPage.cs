/*
 * Wraps a user control as a wizard page and gives it help settings. The page's Name doubles as its
 * id. Sizing calls and the WizResize event are passed on to the associated control only when that
 * control is a CommonPageControl, so AddUserControl must be called before they are used.
 */
using Crownwood.DotNetMagic.Controls; 
using System;
using System.ComponentModel; 
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Controls
{
    public class TigerWizardPage : WizardPage, ITigerWizardPage
    {
        private readonly HelpProvider helpProvider = new HelpProvider();
        private System.ComponentModel.IContainer components = null; 

        #region Constructor/Destructor

        public TigerWizardPage()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Chains to the parameterless constructor so the designer setup runs before the id is
        /// applied.
        /// </summary>
        public TigerWizardPage(string pageId) :this()
        {
            Name = pageId;
            IsEnabled = true;
        }

        #endregion Constructor/Destructor



        #region Properties

        public string PageId
        {
            get
            {
                return Name;
            }
        }

        public System.Windows.Forms.UserControl AssociatedUserControl{ get; set; }
        public HelpProvider WizardHelpProvider
        {
            get
            {
                return helpProvider;
            }
        }
        
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Throws NotSupportedException for any associated control that is not a CommonPageControl,
        /// including when no control has been added.
        /// </summary>
        public System.Drawing.Size GetDesiredSize()
        {
            if (AssociatedUserControl is CommonPageControl asComplexCtrl)
            {
                 return asComplexCtrl.GetDesiredSize();
            }
            else
                throw new NotSupportedException("ResizePage not supported");
        }

        /// <summary>
        /// Returns the requested size unchanged when the control cannot be resized. Otherwise it
        /// returns the size the control actually takes after the assignment, which callers should
        /// use in place of the request.
        /// </summary>
        public System.Drawing.Size ResizePage(System.Drawing.Size desiredSize)
        {
            if (!(AssociatedUserControl is CommonPageControl asComplexCtrl))
            {
                return desiredSize;
            }
            else
            {
                SuspendLayout();
                asComplexCtrl.Size = desiredSize;
                ResumeLayout();
                return asComplexCtrl.Size;
            }
        }

        /// <summary>
        /// Handlers are attached to the associated control's Resize event. If that control is not a
        /// CommonPageControl when adding, the handler is dropped without any error.
        /// </summary>
        public event EventHandler WizResize
        {
            add
            {
                if (AssociatedUserControl is CommonPageControl asComplexCtrl)
                {
                    asComplexCtrl.Resize += value;
                }
            }
            remove
            {
                if (AssociatedUserControl is CommonPageControl asComplexCtrl)
                {
                    asComplexCtrl.Resize -= value;
                }
            }
        }

        public bool IsEnabled { get; set; }

        public void AddUserControl(System.Windows.Forms.UserControl control)
        {
            Controls.Add(control);
            AssociatedUserControl = control;
            // The page takes the control's current size, so the control should already be sized
            // when it is added.
            Size = control.Size;
        }

        public void SetHelpInfo(string keyword, string uri)
        {
            helpProvider.HelpNamespace = uri;
            // Help is shown for this page as a topic named by the keyword within the help file or
            // URL given in uri.
            helpProvider.SetShowHelp(this, true);
            helpProvider.SetHelpKeyword(this, keyword);
            helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
        }

        #endregion Public Methods


        #region Component Designer generated code
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Custom designer code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "TigerWizardPage";
            this.ResumeLayout(false);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
        }
        #endregion

        #endregion
    }
}
