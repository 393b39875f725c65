/*
 * Supplies the page list for the configuration wizard from a navigator derived from
 * BaseTigerWizardpageNavigator. GetPages returns exactly one page: a bare
 * WizardPageImportExport_SAB600 when the stored target object is an SAB600, otherwise a
 * WizardPageConfiguration_IEC_615 that hosts a WizardPageImportExport control built for the same
 * target object.
 */
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardPages;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WizardHandlers
{
    using System.Windows.Forms;
    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Interfaces;
    using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
    using DRAVEVIO.PCM.Visualization;
    using Crownwood.DotNetMagic.Controls;

#pragma warning disable 1591
    /// <summary>
    /// Its base class is generally used if we need custom logic then derive from this with overriding function required to prepare and create page list
    /// prepare page list
    /// </summary>
    internal class WizardHandler_IEC_615 : BaseTigerWizardpageNavigator, ITigerWizardHandler
    {
        #region Local Variables

        private IPCMNavigatorStructureObject targetObject;

        #endregion

        #region Constructor

        public WizardHandler_IEC_615(IPCMNavigatorStructureObject targetObject)
            : base()
        {
            this.targetObject = targetObject;
        }

        #endregion

        #region Overridden Methods

        public override ITigerWizardPage[] GetPages()
        {
            ITigerWizardPage[] tigerWizardPages = null;

            // The SAB600 case returns early, so its page is not given the target object and no
            // hosted control is attached here.
            if (this.targetObject.IsSAB600())
            {
                var wpConfigureSab600 = new WizardPageImportExport_SAB600();
                tigerWizardPages = new ITigerWizardPage[]
                {
                    wpConfigureSab600
                };
                return tigerWizardPages;
            }

            var wpConfigure = new WizardPageConfiguration_IEC_615();
            // Attaching the control before the page is shown gives the page a non-null
            // AssociatedUserControl, so the dialog's page-enter logic, which asks the handler for
            // a control only when that property is null, leaves it as is; Dock Fill makes it take
            // the page's whole client area.
            wpConfigure.AssociatedUserControl = new WizardPageImportExport(this.targetObject);
            wpConfigure.AssociatedUserControl.Dock = DockStyle.Fill;
            tigerWizardPages = new ITigerWizardPage[]
                {
                    wpConfigure
                };

            return tigerWizardPages;
        }


        #endregion
    }
}
