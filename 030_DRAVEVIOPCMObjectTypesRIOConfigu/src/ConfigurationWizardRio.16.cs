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
}
