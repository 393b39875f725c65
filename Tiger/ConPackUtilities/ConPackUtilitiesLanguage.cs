using System;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The language of the package files for an IED (ported from ConPackUtilitiesRIO).
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// The IED configuration culture (Localizer tool), else the user's culture (UMS tool), as the
        /// package names its language folders ("EN" for English); "EN" when the package has no
        /// "&lt;revision&gt;\Language Support\&lt;language&gt;" folder for it.
        /// </summary>
        public static string GetLanguage(IPCMNavigatorStructureObject nso)
        {
            string language = "";
            string conPackRevision = "3.0";

            IPCMNavigatorStructureObject pOject = GetParentIEDNso(nso);
            try
            {
                if (pOject.Dso.HasProperty("ConPackRevision"))
                    conPackRevision = pOject.Dso.GetPropertyValue("ConPackRevision").ToString();
                else
                    new PCMToolMessage("Could not find ConnPack version for " + pOject.Caption, Category.Error);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Getting ConnPack version for " + pOject.Caption + " failed. " + ex.Message, Category.Error);
            }

            try
            {
                // When order-code information is available, it overrides the revision property.
                conPackRevision = GetOrderCodeVersionInfo(pOject).ConPack_Version;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetLanguage : {0}", ex.Message), Category.Error);
            }

            string languageSupport = Path.Combine(Path.Combine(GetDescriptionFileDirectory(pOject), conPackRevision), "Language Support");
            try
            {
                try
                {
                    IIEDConfigurationLocalization iedLocaliztion = (IIEDConfigurationLocalization)pOject.Kernel.GetToolDescriptorInstance("Localizer");
                    language = Map_to_InternalLanguageName(iedLocaliztion.GetCurrentIEDConfigurationCulture(pOject).Culture);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(string.Format("GetLanguage : {0}", ex.Message), Category.Error);
                    language = "";
                }
                IPCMUserManagement userManagment = (IPCMUserManagement)pOject.Kernel.GetToolDescriptorInstance("UMS");
                if (language == "") language = userManagment.GetCurrentCulture().Name;

                if (!Directory.Exists(Path.Combine(languageSupport, language)) &&
                    !Directory.Exists(Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(pOject), "1.0"), "Language Support"), language)))
                {
                    // e.g. "de-DE" becomes "de".
                    language = userManagment.GetCurrentCulture().Name.Substring(0, 2);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("GetLanguage : {0}", ex.Message), Category.Error);
            }

            if (language == "" || !Directory.Exists(Path.Combine(languageSupport, language)))
                return "EN";
            return language;
        }

        /// <summary>
        /// "EN" for English, else the culture's full name (e.g. "de-DE"); "EN" when there is none.
        /// </summary>
        public static string Map_to_InternalLanguageName(System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                string ISOLanguage = cultureInfo.Name.Split('-')[0].ToUpperInvariant();
                return ISOLanguage == "EN" ? ISOLanguage : cultureInfo.Name;
            }
            catch (Exception ex)
            {
                new PCMToolMessage(string.Format("Map_To_InternalLanguageName : {0}", ex.Message), Category.Error);
            }
            return "EN";
        }
    }
}
