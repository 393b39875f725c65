using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using static DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.SclEdition;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.Utility
{
    /// <summary>
    /// Helper class for Edition selection related functionalities.
    /// </summary>
    internal class EditionSelectionHelper
    {
        /// <summary>
        /// Check if edition selection possible for the BCU. 
        /// Return true,
        /// 1. If IED type is Sab600 and engineering version equal or above 4.1
        /// 2. If IED type is not Sab600
        /// </summary>
        /// <param name="iedNso">IPCMNavigatorStructureObject</param>
        public static bool IsEditionSelectionPossible(IPCMNavigatorStructureObject iedNso)
        {
            // SAB600 IEDs depend on the kernel product version, while all other IEDs are always
            // allowed.
            if (iedNso.IsSAB600())
            {
                return IsSAB600MixedSystemSupported(iedNso);
            }
            else
            {
                return IsPCM600MixedSystemSupported(iedNso);
            }
        }

        /// <summary>
        /// Check if SCL Edition selection page should be enabled or not,
        /// Return true, if the platform version of the order code is >= 6.1
        /// </summary>
        public static bool IsEditionSelectionPagePossible(IPCMNavigatorStructureObject iedNso, string orderCode)
        {
            // The version comes from the chosen order code, not the IED's current one, so changing
            // the order code can change the outcome.
            var version = VersionInfo.GetForOrderDetails(iedNso, orderCode).PlatformVersion;

            if (version >= new System.Version(6, 1))
                return true;

            return false;
        }

        /// <summary>
        /// Get default SCL Edition for mixed system.
        /// </summary>
        public static Scl61850Editions GetDefaultSCLEdition(IPCMNavigatorStructureObject iedNso)
        {
            // SAB600 IEDs always default to Edition 1 without reading the stored edition.
            if (iedNso.IsSAB600())
            {
                return Scl61850Editions.Edition_1;
            }

            var result = iedNso.GetSclEdition(Of.Default);
            // An IED with no stored edition falls back to Edition 1, so callers never get None
            // from this method.
            if (result == Scl61850Editions.None)
            {
                return Scl61850Editions.Edition_1;
            }

            return result;
        }

        /// <summary>
        /// Returns the available SCL edition options.
        /// </summary>
        public static List<string> GetEditionOptions()
        {
            // The order and texts must match GetSelectedEdition, which maps these exact strings
            // back to editions.
            return new List<string> { Dyn_WizardUITexts.Edition_1, Dyn_WizardUITexts.Edition_2 };
        }

        /// <summary>
        /// Gets the SCL Edition from "Edition 1" and "Edition 2".
        /// </summary>
        /// <param name="sclEdition"></param>
        /// <returns>Scl61850Editions</returns>
        public static Scl61850Editions GetSelectedEdition(string sclEdition)
        {
            // Comparison is exact and culture-free against the UI texts; any other string,
            // including an empty one, gives None. A null argument throws.
            if (sclEdition.Equals(Dyn_WizardUITexts.Edition_1))
            {
                return Scl61850Editions.Edition_1;
            }
            else if (sclEdition.Equals(Dyn_WizardUITexts.Edition_2))
            {
                return Scl61850Editions.Edition_2;
            }
            return Scl61850Editions.None;
        }

        /// <summary>
        /// Gets the SCL Edition from Scl61850Editions.
        /// </summary>
        /// <param name="sclEdition"></param>
        /// <returns>string</returns>
        public static string GetSelectedEdition(Scl61850Editions sclEdition)
        {
            if (sclEdition == Scl61850Editions.Edition_1)
            {
                return Dyn_WizardUITexts.Edition_1;
            }
            else if (sclEdition == Scl61850Editions.Edition_2)
            {
                return Dyn_WizardUITexts.Edition_2;
            }
            // Editions other than 1 and 2 map to an empty string, which matches no entry of
            // GetEditionOptions.
            return string.Empty;
        }

        /// <summary>
        /// Sets the SCL Edition based on selection.
        /// </summary>
        public static void SetSelectedEdition(IPCMNavigatorStructureObject iedNso, string sclEdition)
        {
            Scl61850Editions selectedEdition = GetSelectedEdition(sclEdition);
            // An unrecognised text stores None as the explorer selection.
            iedNso.SetSclEdition(selectedEdition, Of.ExplorerSelection);
        }

        private static bool IsPCM600MixedSystemSupported(IPCMNavigatorStructureObject iedNso)
        {
            return true;
        }

        private static bool IsSAB600MixedSystemSupported(IPCMNavigatorStructureObject iedNso)
        {
            // Kernel versions below 4.1 do not support mixed systems, so edition selection is
            // hidden for SAB600 on them.
            if (iedNso.Kernel.ProductVersion < new System.Version(4, 1))
            {
                return false;
            }
            return true;
        }
    }
}
