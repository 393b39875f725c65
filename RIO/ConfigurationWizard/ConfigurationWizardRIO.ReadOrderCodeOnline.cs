/*
 * Declares a private delegate type inside the wizard dialog class, shaped like a standard event
 * handler that takes a sender and EventArgs.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO;
using Crownwood.DotNetMagic.Forms;
using System.Windows.Forms;
using System.Runtime.Versioning;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConfigurationWizard {
  public partial class ConfigurationWizardRIO : WizardDialog, IPCMConfigurationWizard, IProgressReportingDispatcher
  {
    #region Private Method
    /// <summary>
    /// The type is private and nested, so only ConfigurationWizardRIO can use it, and it can wrap
    /// any void method taking (Object, EventArgs).
    /// </summary>
    private delegate void ReadOrderCodeOnline(Object sender, EventArgs e);
    #endregion
  }
}
