#define RIO9

using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilitites;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.CustomizedOrderCodePages;
using DRAVEVIO.PCM.ObjectTypes.RIO.RIOConstants;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data;
using DRAVEVIO.PCM.PCMInterfaces.Data.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.DeviceInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.PCMPopulationInterfaces.GenericObject;
using DRAVEVIO.PCM.PCMInterfaces.Data.SCLDSInterfaces;
using DRAVEVIO.PCM.ProjectDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Data.PCMPopulationInterfaces;
using DRAVEVIO.PCM.RIO.Device.Communication;
using DRAVEVIO.PCM.RIO.TechInfo;
using DRAVEVIO.RIO.DeviceType.RC.Coupler.DeviceCLR;
using CommunicationConfigWizard;
using CommunicationDataDM;
using CommunicationServer;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using Crownwood.DotNetMagic.Menus;
using DRAVEVIO.PCM.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using DRAVEVIO.PCM.RIO.StatusCodes;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard.Properties;
using DRAVEVIO.PCM.ObjectTypes.RIO.DeviceCommunicationClasses;
using DRAVEVIO.PCM.RIO.ConPackUtilities.PopulationAdapter;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.DCS400;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Runtime.Versioning;
using DRAVEVIO.PCM.PCMInterfaces.Data.SCLDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.CDSInterfaces;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard {
  public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
  {
    #region Private Method
    /// <summary>
    /// Matches the EventHandler signature, so it can be passed where a sender/EventArgs callback is
    /// expected.
    /// </summary>
    private delegate void ReadOrderCodeOnline(Object sender, EventArgs e);
    #endregion
  }

  public class WTextBox : TextBox
  {
    public delegate void PasteEvent();

    /// <summary>
    /// Subscribing replaces normal pasting entirely; a handler that does nothing leaves the box
    /// unchanged on paste.
    /// </summary>
    public event PasteEvent OnPasteEvent = null;

    public WTextBox()
    {

    }

    /// <summary>
    /// Intercepts WM_PASTE before the base TextBox sees it. Paste via Ctrl+V, Shift+Insert or the
    /// context menu all arrive as this message, so one check covers every route.
    /// </summary>
    protected override void WndProc ( ref Message m )
    {
      if (m.Msg == 0x0302) // WM_PASTE
      {
        if (null != OnPasteEvent)
        {
          OnPasteEvent();
          // Returning without calling base swallows the paste, so the clipboard text never reaches
          // the box; the subscriber owns inserting any text.
          return;
        }
      }
      // With no subscriber the paste falls through to default handling, so the control behaves
      // like a plain TextBox until something attaches.
      base.WndProc(ref m);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // WTextBox
      // 
      this.ResumeLayout(false);

    }
  }
}
