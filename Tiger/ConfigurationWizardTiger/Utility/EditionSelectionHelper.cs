/*
 * Decides whether the SCL edition can be chosen for an IED, and converts between the enum values
 * and the two Dyn_WizardUITexts edition strings. Reading prefers the IED-level edition when it is
 * set and selection is possible, then falls back to the station level and finally to the Edition_1
 * text. Writing always stores the mapped value at the station level. Mapping is lopsided: any
 * string other than empty or the Edition_1 text becomes Edition_2, and any enum other than
 * Edition_1, None included, becomes the Edition_2 text.
 */
using System;
using System.Collections.Generic;
using PCMInterfaces = DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.Utility
{
    internal class EditionSelectionHelper
    {
        /// <summary>
        /// SAB600 depends only on the version; PCM600 also allows older versions when no edition is
        /// set.
        /// </summary>
        public static bool IsEditionSelectionPossible(bool isSAB600, System.Version pcmVersion, SclEdition.Scl61850Editions pcmSclEdition)
        {
            if (isSAB600)
            {
                return IsSAB600MixedSystemSupported(pcmVersion);
            }
            return IsPCM600MixedSystemSupported(pcmVersion, pcmSclEdition);
        }

        public static List<string> GetEditionOptions()
        {
            return new List<string>{Dyn_WizardUITexts.Edition_1, Dyn_WizardUITexts.Edition_2};        
        }

        /// <summary>
        /// Example: an IED-level Edition_2 on PCM600 4.6 is not selectable, so a station-level
        /// Edition_1 yields the Edition_1 text.
        /// </summary>
        public static string GetSelectedEdition(PCMInterfaces.IPCMNavigatorStructureObject iedNso)
        {
            SclEdition.Scl61850Editions iedEdition = iedNso.GetSclEdition(SclEdition.Of.IedLevelSclEdition);
            if (iedEdition != SclEdition.Scl61850Editions.None)
            {
                bool isSab600 = iedNso.IsSAB600();
                if (IsEditionSelectionPossible(isSab600, iedNso.Kernel.PCMFrameVersion, iedEdition))
                {
                    return GetUnMappedEdition(iedEdition);
                }
            }
            SclEdition.Scl61850Editions stationEdition = iedNso.GetSclEdition(SclEdition.Of.StationLevelSclEdition);
            if (stationEdition != SclEdition.Scl61850Editions.None)
            {
                return GetUnMappedEdition(stationEdition);
            }
            return Dyn_WizardUITexts.Edition_1;
        }

        public static void SetSelectedEdition(PCMInterfaces.IPCMNavigatorStructureObject iedNso, string sclEdition)
        {
            // A null or empty string stores None.
            SclEdition.Scl61850Editions edition = GetMappedEdition(sclEdition);
            iedNso.SetSclEdition(edition, SclEdition.Of.StationLevelSclEdition);
        }

        private static SclEdition.Scl61850Editions GetMappedEdition(string sclEdition)
        {
            if (System.String.IsNullOrEmpty(sclEdition))
            {
                return SclEdition.Scl61850Editions.None;
            }
            if (sclEdition.Equals(Dyn_WizardUITexts.Edition_1))
            {
                return SclEdition.Scl61850Editions.Edition_1;
            }
            return SclEdition.Scl61850Editions.Edition_2;
        }

        private static string GetUnMappedEdition(SclEdition.Scl61850Editions sclEdition)
        {
            if (sclEdition == SclEdition.Scl61850Editions.Edition_1)
            {
                return Dyn_WizardUITexts.Edition_1;
            }
            return Dyn_WizardUITexts.Edition_2;
        }

        private static bool IsPCM600MixedSystemSupported(System.Version pcmVersion, SclEdition.Scl61850Editions pcmSclEdition)
        {
            // Version(4, 7) leaves build and revision unset, so 4.7.0 also compares as at least
            // 4.7. Below that, selection is allowed only when the edition is None.
            Version pcmMixedSystemVersion = new Version(4, 7);
            if (pcmVersion >= pcmMixedSystemVersion)
            {
                return true;
            }
            if (pcmSclEdition == SclEdition.Scl61850Editions.None)
            {
                return true;
            }
            return false;
        }

        private static bool IsSAB600MixedSystemSupported(System.Version pcmVersion)
        {
            // Any version from 4.1 on qualifies; for example, 4.0 returns false and 4.1.2 returns
            // true.
            Version sab600MixedSystemVersion = new Version(4, 1);
            if (pcmVersion < sab600MixedSystemVersion)
            {
                return false;
            }
            return true;            
        }




    }

}
