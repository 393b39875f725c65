using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members the Tiger dispatcher helpers (events, signal monitoring, XHMI event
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

        /// <summary>
        /// The GOOSE control blocks that feed the IED's GOOSE inputs, from its SCL file (see
        /// ConfigurationFileManager): per sending block ("&lt;IED&gt;.&lt;block&gt;"), one "configRef,type" entry
        /// per data attribute the IED receives from the block's data set. configRef is the input's
        /// intAddr (else the sender's LD.LN.DO.DA), type the attribute's basic SCL type (BOOLEAN,
        /// Dbpos, INT32, Enum, ...). Empty when the IED has no GOOSE inputs; null when the file can
        /// not be read.
        /// </summary>
        public Dictionary<string, List<string>> GetGOOSEModulesWithSignals(IPCMNavigatorStructureObject nso)
        {
            try
            {
                XDocument scl = XDocument.Load(new ConfigurationFileManager(nso).GetConfigurationFilePath(ConfigurationFile.OutputSCL));
                XNamespace ns = scl.Root.Name.Namespace;
                var result = new Dictionary<string, List<string>>();
                foreach (XElement extRef in scl.Descendants(ns + "ExtRef").Where(e => e.Attribute("iedName") != null))
                {
                    XElement sender = scl.Root.Elements(ns + "IED").FirstOrDefault(i => (string)i.Attribute("name") == (string)extRef.Attribute("iedName"));
                    if (sender == null)
                        continue;
                    foreach (XElement control in sender.Descendants(ns + "GSEControl"))
                    {
                        XElement dataSet = control.Parent.Elements(ns + "DataSet").FirstOrDefault(d => (string)d.Attribute("name") == (string)control.Attribute("datSet"));
                        bool sent = dataSet != null && dataSet.Elements(ns + "FCDA").Any(f =>
                            new[] { "ldInst", "prefix", "lnClass", "lnInst", "doName", "daName" }.All(a => ((string)f.Attribute(a) ?? "") == ((string)extRef.Attribute(a) ?? "")));
                        if (!sent)
                            continue;
                        string reference = (string)extRef.Attribute("ldInst") + "." + (string)extRef.Attribute("prefix") + (string)extRef.Attribute("lnClass") + (string)extRef.Attribute("lnInst")
                            + "." + (string)extRef.Attribute("doName") + "." + (string)extRef.Attribute("daName");
                        string key = sender.Attribute("name").Value + "." + control.Attribute("name").Value;
                        if (!result.ContainsKey(key))
                            result.Add(key, new List<string>());
                        result[key].Add(((string)extRef.Attribute("intAddr") ?? reference) + "," + GetBasicType(scl, sender, extRef));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                new PCMToolMessage("GetGOOSEModulesWithSignals: " + e.Message, Category.Error);
                return null;
            }
        }

        /// <summary>The basic type of the data attribute an input names, through the sender's data type templates.</summary>
        private static string GetBasicType(XDocument scl, XElement sender, XElement extRef)
        {
            XNamespace ns = scl.Root.Name.Namespace;
            XElement lDevice = sender.Descendants(ns + "LDevice").First(l => (string)l.Attribute("inst") == (string)extRef.Attribute("ldInst"));
            XElement ln = lDevice.Elements().First(l => ((string)l.Attribute("prefix") ?? "") == ((string)extRef.Attribute("prefix") ?? "")
                && (string)l.Attribute("lnClass") == (string)extRef.Attribute("lnClass") && ((string)l.Attribute("inst") ?? "") == ((string)extRef.Attribute("lnInst") ?? ""));
            XElement templates = scl.Root.Element(ns + "DataTypeTemplates");
            XElement lnType = templates.Elements(ns + "LNodeType").First(t => (string)t.Attribute("id") == (string)ln.Attribute("lnType"));
            string doType = (string)lnType.Elements(ns + "DO").First(d => (string)d.Attribute("name") == (string)extRef.Attribute("doName")).Attribute("type");
            XElement da = templates.Elements(ns + "DOType").First(t => (string)t.Attribute("id") == doType)
                .Elements(ns + "DA").First(d => (string)d.Attribute("name") == (string)extRef.Attribute("daName"));
            return (string)da.Attribute("bType");
        }
    }
}
