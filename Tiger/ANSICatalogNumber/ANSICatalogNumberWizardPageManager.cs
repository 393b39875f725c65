using System;

using System.Windows.Forms;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;

using Crownwood.DotNetMagic.Controls;

using System.Diagnostics;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
  /// <summary>
  /// Provides a class that manages a number of wizard pages related to
  /// creating or updating a ANSI Catalog Number.
  /// </summary>
  public sealed class ANSICatalogNumberWizardPageManager
  {
    private ANSICatalogNumberWizard2 m_wizard = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="p_navigatorStructureObject">The SOD of the node that 
    /// does either not have a catalog number or already has one that 
    /// needs to be updated.</param>
    /// <param name="p_helpProvider">The help providre to use for 
    /// this and following wizard pages.</param>
    /// <param name="p_setupCompleteLabel">The (shared) final wizard page 
    /// for finishing the wizard.</param>
    public ANSICatalogNumberWizardPageManager(IPCMNavigatorStructureObject p_navigatorStructureObject,
                                              HelpProvider p_helpProvider,
                                              Label p_setupCompleteLabel)
    {
#pragma warning disable 0162
      // ConnPackPath is static, so it must be set before any manager is constructed; the assertion
      // only runs in debug builds and checks the shared value, not anything passed in.
      Debug.Assert(m_sConPackPath != null);
#pragma warning restore 0162
      // The manager owns this wizard and forwards its events; the two subscriptions below must be
      // removed in UnRegisterEventsFromANSIWizardpage or the wizard keeps this manager alive.
      m_wizard = new ANSICatalogNumberWizard2(p_navigatorStructureObject, p_helpProvider, p_setupCompleteLabel);
      m_wizard.CatalogNumberUpdatedEvent += new ANSICatalogNumberWizard2.CatalogNumberUpdated(CatalogNumberUpdatedEventHandler);
      m_wizard.IedNameSet += new ANSICatalogNumberWizard2.SetIedNameDelegate(m_wizard_IedNameSet);

    }

    #region Set Ied Name

    /// <summary>
    /// IED name set notification delegate.
    /// </summary>
    /// <param name="nso">The SOD for the IED whose name is set.</param>
    /// <returns>The result reported by the handler; false if there is none.</returns>
    public delegate bool SetIedNameDelegate(IPCMNavigatorStructureObject nso);

    /// <summary>
    /// This event is fired when the wizard sets the name of an IED.
    /// </summary>
    public event SetIedNameDelegate IedNameSet;

    /// <summary>
    /// Notifies a client that the name of an Ied is set.
    /// </summary>
    /// <param name="nso"></param>
    private bool InvokeIedNameSet(IPCMNavigatorStructureObject nso)
    {
      bool retValue = false;

      // With no subscriber the request reports false, so the wizard sees an unhandled name request
      // as a failure.
      if (this.IedNameSet != null)
      {
        // With several subscribers, only the last handler's return value is kept.
        retValue = this.IedNameSet(nso);
      }
      return retValue;
    }

    /// <summary>
    /// Handler for the Ied Name Set event.(raised by ANSICatalogNumberWizard2 class)
    /// </summary>
    /// <param name="nso"></param>
    /// <returns>true for success.</returns>
    private bool m_wizard_IedNameSet(IPCMNavigatorStructureObject nso)
    {
      return InvokeIedNameSet(nso);
    }

    #endregion Set Ied Name

    #region Options changed notification

    /// <summary>
    /// Catalog Number updated notification delgate.
    /// </summary>
    public delegate void CatalogNumberUpdated();

    /// <summary>
    /// This event is fired every time the wizard updates the Catalog Number.
    /// </summary>
    public event CatalogNumberUpdated CatalogNumberUpdatedEvent;

    /// <summary>
    /// Notifies a client that a Catalog Number has been updated.
    /// </summary>
    private void CatalogNumberUpdatedEventHandler()
    {
      // Raising the event with no subscribers would throw, so the null check is required.
      if (CatalogNumberUpdatedEvent != null)
      {
        CatalogNumberUpdatedEvent();
      }
    }
    #endregion Options changed notification

    /// <summary>
    /// Sets the offline / online mode for the wizard.
    /// </summary>
    /// <param name="p_bOnline">When true wizard goes online.</param>
    public void SetOnlineMode(bool p_bOnline)
    {
      m_wizard.SetOnlineMode(p_bOnline);
    }

    /// <summary>
    /// Gets the wizard page for selecting the order code, 
    /// which is the first page of the wizard(sequence).
    /// </summary>
    /// <returns>The first wizard page.</returns>
    public WizardPage GetOrderCodeWizardPage()
    {
      // Page order is fixed by the wizard: index 0 is the order-code page and index 1 the
      // completion page.
      return m_wizard.wizardControl.WizardPages[0];
    }

    /// <summary>
    /// Gets the wizard page shown when the wizard completes.
    /// </summary>
    /// <returns>The wizard completion page.</returns>
    public WizardPage GetSetupCompletePage()
    {
      return m_wizard.wizardControl.WizardPages[1];
    }

    /// <summary>
    /// Gets the wizard control for the Wizard 97.
    /// </summary>
    public IPCMConfigurationWizardControl ParentWizardControl
    {
      get
      {
        return this.m_wizard.ParentWizardControl;
      }
      set
      {
        this.m_wizard.ParentWizardControl = value;
      }
    }

    /// <summary>
    /// Gets the version of the catalog number from the Wizard.
    /// </summary>
    public string OrderCodeVersion
    {
      get
      {
        string ocversion = string.Empty;
        if ((m_wizard != null) && (!string.IsNullOrEmpty(m_wizard.SelectedOrderCode)))
        {
          // The version is the last character of the selected order code, so a code ending in "B"
          // gives "B". An empty or null code yields an empty string rather than an exception.
          ocversion = m_wizard.SelectedOrderCode[m_wizard.SelectedOrderCode.Length - 1].ToString();
        }
        return ocversion;
      }
    }
    #region ConPackPath
    private static String m_sConPackPath = null;

    /// <summary>
    /// Gets the path to the Conpack to use.
    /// </summary>
    public static String ConnPackPath
    {
      get
      {
        return m_sConPackPath;
      }
      set
      {
        m_sConPackPath = value;
      }
    }

    #endregion ConPackPath

    #region TerminologyStandard
    /// <summary>
    /// Defaults to "ANSI", and the setter ignores null or empty values, so the standard is never
    /// blank.
    /// </summary>
    private static string m_sStandard = "ANSI";

    /// <summary>
    /// Gets the selected terminology standard.
    /// </summary>
    public static string TerminologyStandard
    {
      get
      {
        return m_sStandard;
      }
      set
      {
        if (!String.IsNullOrEmpty(value))
        {
          m_sStandard = value;
        }
      }
    }
    #endregion TerminologyStandard
    /// <summary>
    /// unregister Catalog order code events which registered earlier
    /// and also dispose all objects.
    /// </summary>
    public void UnRegisterEventsFromANSIWizardpage()
    {
      // A new delegate built from the same method removes the earlier subscription, because
      // delegates compare by target and method.
      m_wizard.CatalogNumberUpdatedEvent -= new ANSICatalogNumberWizard2.CatalogNumberUpdated(CatalogNumberUpdatedEventHandler);
      m_wizard.IedNameSet -= new ANSICatalogNumberWizard2.SetIedNameDelegate(m_wizard_IedNameSet);
      m_wizard.DisposeAllObjects();
      m_wizard.Dispose();
      // After this call the manager cannot be reused; every member except OrderCodeVersion
      // dereferences the wizard and would throw.
      m_wizard = null;
    }

    /// <summary>
    /// Hide and disable progress  bar which shown by Ansi wizard.
    /// </summary>
    public void StopNotifcationProgressBar()
    {
       m_wizard.SetNoticeFormPause(true);
    }

    /// <summary>
    /// Show and enable progress  bar which shown by Ansi wizard.
    /// </summary>
    public void StartNotifcationProgressBar()
    {
      // Unpause before bringing the notice to the front so it is active when shown again.
      m_wizard.SetNoticeFormPause(false);
      m_wizard.BringNoticeFormFront();
    }

    /// <summary>
    /// Forwards the question to the wizard and returns the user's answer.
    /// </summary>
    public DialogResult ShowTechinalMessage(string message)
    {
      return m_wizard.ShowQuestionMessage(message);
    }

    /// <summary>
    /// Closes the wizard's progress notice; the flag tells it whether the operation was aborted.
    /// </summary>
    public void EndNoticeForm(bool abort)
    {
      m_wizard.EndNoticeForm(abort);
    }

  }
}
