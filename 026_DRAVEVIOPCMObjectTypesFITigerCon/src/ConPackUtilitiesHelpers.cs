using System;
using System.Reflection;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members the Tiger dispatcher helpers (008 events, 013 signal monitoring, 016 XHMI event
    /// filtering) call; ported from ConPackUtilitiesRIO where it has them.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// To Get Standard (ANSI/IEC)
        /// </summary>
        public static string GetStandard(IPCMNavigatorStructureObject nso)
        {
            // Returns "ANSI", "IEC" or "IEC61850": the localizer terminology first, else the
            // user-management service through reflection, else "IEC".
            string strStandard = "IEC";
            bool bStandard = true;
            bool bUserManagementMethodNoExists = false;
            IPCMUserManagement pcmUms;
            Type type;

            try
            {
                IIEDConfigurationLocalization ieddLocalizer = (IIEDConfigurationLocalization)nso.Kernel.GetToolDescriptorInstance("Localizer");
                PCMCultureInfo culture = ieddLocalizer.GetCurrentIEDConfigurationCulture(GetParentIEDNso(nso));
                Terminology? terminologyCulture = culture.Terminology;
                if (terminologyCulture != null)
                {
                    switch (terminologyCulture)
                    {
                        case Terminology.ANSI:
                            {
                                return "ANSI";
                            }
                        case Terminology.IEC:
                            {
                                return "IEC";
                            }
                        case Terminology.IEC61850:
                            {
                                return "IEC61850";
                            }
                        default:
                            {
                                return "IEC";
                            }
                    }
                }
                return "IEC";
            }
            catch (Exception exceptLoc)
            {
                PCMToolMessage msgLoc = new PCMToolMessage(string.Format("GetStandard : {0}", exceptLoc.Message), Category.Error);
            }

            pcmUms = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");
            type = pcmUms.GetType();
            try
            {
                if (null != type.GetMethod("GetSymbolStandard"))
                {
                    BindingFlags invokeFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                           BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                    strStandard = type.InvokeMember("GetSymbolStandard", invokeFlags, null, pcmUms, null).ToString();
                }
                else
                {
                    bUserManagementMethodNoExists = true;
                    PCMToolMessage msg = new PCMToolMessage("GetSymbolStandard() missing in DRAVEVIO.PCM.PCMInterfaces", Category.Error);
                }
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("GetStandard : {0}", exceptionLocal.Message), Category.Error);
                bUserManagementMethodNoExists = true;
            }

            try
            {
                if (bUserManagementMethodNoExists)
                {
                    if (null != type.GetMethod("UseIEC"))
                    {
                        BindingFlags invokeFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                        bStandard = (bool)type.InvokeMember("UseIEC", invokeFlags, null, pcmUms, null);

                        if (!bStandard)
                            strStandard = "ANSI";
                        else
                            strStandard = "IEC";
                    }
                    else
                    {
                        if (nso.Kernel.DebugModeEnabled)
                        {
                            string msgText = string.Format("{0}\n", Dyn_ConPackUtilities.MissingInterface);
                            PCMToolException ex = new PCMToolException(msgText, Category.Information);
                        }
                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("GetStandard : {0}", exceptionLocal.Message), Category.Error);
            }
            return strStandard;
        }

        /// <summary>
        /// Applies the weekday of a device daylight-saving change rule (1 = Monday ... 7 = Sunday) to
        /// the change date: the date moves forward to the first such weekday on or after it (day 25
        /// with Sunday gives the last Sunday of a 31-day month). 0 (no weekday) leaves the date as is.
        /// </summary>
        public static void AdjustWeekDayDst(ref DateTime date, int weekDay)
        {
            if (weekDay < 1 || weekDay > 7)
                return;
            int wanted = weekDay % 7;   // DayOfWeek: Sunday = 0
            date = date.AddDays((wanted - (int)date.DayOfWeek + 7) % 7);
        }
    }
}
