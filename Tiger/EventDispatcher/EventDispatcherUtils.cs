/*
 * Helpers for the event dispatcher that read signal metadata from a loaded XML type-data document,
 * find the matching text resources, turn phase flag strings into labels, store or remove IED login
 * properties, and convert IED local timestamps to UTC. LoadTypeDataAndResources fills the
 * XmlDocument and ResourceManager that GetEventSignalGuid and IsAnAlarm later query.
 * GetTypeDataResource probes a fixed chain of folders for the resource file. ConvertToUTC takes a
 * DST parameter array whose index layout depends on the IED version, and passes that array and
 * version to four private helpers that each read their own slots.
 */
using System;
using System.IO;
using System.Resources;
using System.Text;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using PCMInterfaces = DRAVEVIO.PCM.PCMInterfaces;

namespace EventDispatcher
{
    /// <summary>
    /// Stateless static helpers; no call order is needed except that a type-data document must be
    /// loaded before the XPath lookups run.
    /// </summary>
    internal class EventDispatcherUtils
    {
        /// <summary>
        /// Timestamp format with millisecond precision: four-digit year, 24-hour clock, dots
        /// between date parts.
        /// </summary>
        internal const string FORMAT = "yyyy.MM.dd HH:mm:ss.fff";

        /// <summary>
        /// Folder name, under the AD or AD-modules directory, that holds one subfolder per
        /// language, each with one subfolder per standard.
        /// </summary>
        internal const string LANGUAGE_FILES_PATH = "Language support";
        internal const string EVENT_FILE_NAME = "events.txt";
        internal const string AUDIT_FILE_NAME = "audit.txt";

        /// <summary>
        /// Resource file probed in each language/standard folder; its name without extension
        /// becomes the base name of the file-based ResourceManager.
        /// </summary>
        internal const string RESOURCE_FILE_NAME = "ad.resources";

        /// <summary>
        /// Finds Parameter elements named signalName under Function objects of the FB-description
        /// Private block and returns the guid attribute of the first match, or Guid.Empty when
        /// nothing matches. The first match is expected to carry a guid attribute that the Guid
        /// constructor can parse.
        /// </summary>
        internal static Guid    GetEventSignalGuid (ref XmlDocument typeData, String  signalName)
        {
            String xPath  = "/local:SCL/local:IED[@type]" +
                                               "/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']" +
                                              "/commonSA:SAObjects/commonSA:Object[@type='Function']/commonSA:Parameters/commonSA:Parameter[@name='" +  signalName + "']";

            XmlNodeList nodes = XMLHandler.GetXPathNodes (typeData, xPath);

            if (nodes.Count > 0)
            {
                XmlAttributeCollection attributes = nodes[0].Attributes;

                if (attributes != null)
                {
                    return new Guid (attributes["guid"].Value);
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Walks from nso up through GetParent until it reaches a node whose Dso has the requested
        /// type, and returns that node's SCLTechnicalKey. The search stops at the first matching
        /// ancestor, so if that node has no key the result is String.Empty even when a higher
        /// ancestor has one; String.Empty is also returned when no ancestor matches.
        /// </summary>
        internal static String GetTechnicalKey (IPCMNavigatorStructureObject nso,
                                                               DataStructureObjectType  objectType)
        {
            String technicalKey = String.Empty;

            while (nso != null)
            {
                if (nso.Dso != null && nso.Dso.DataStructureObjectType == objectType)
                {
                    if (nso.Dso.HasProperty("SCLTechnicalKey"))
                    {
                        technicalKey = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString ();
                    }

                    break;
                }

                nso = nso.GetParent ();
            }

            return technicalKey;
        }

        /// <summary>
        /// Loads the AD XML file for nso into typeData, then looks up its text resources.
        /// GetTypeDataResource catches its own errors and returns null, so a failure seen here
        /// mostly comes from resolving or loading the XML file.
        /// </summary>
        internal static void LoadTypeDataAndResources (IPCMNavigatorStructureObject nso,
                                                                      ResourceManager      eventDispatcherMessages,
                                                                      out XmlDocument         typeData,
                                                                      out ResourceManager   typeDataTexts)
        {
            // Outs are cleared before the try so they are always assigned, even when the catch
            // swallows the error.
            typeData       = null;
            typeDataTexts = null;

            try
            {
                // typeData is created before Load, so a failed load can leave an empty document in
                // the out parameter rather than null.
                typeData = new XmlDocument ();
                typeData.Load (ConPackUtilities.GetADFilePath (nso));

                typeDataTexts = GetTypeDataResource (nso);
            }
            catch
            {
                // With a null nso the exception is not rethrown, and the caller gets whatever was
                // assigned before the failure.
                if (nso != null)
                {
                    // Builds an error PCMToolMessage from the noLanguageMapping text, with the
                    // node caption as context, before rethrowing.
                    new PCMToolMessage (eventDispatcherMessages.GetString ("noLanguageMapping"), Category.Error,
                                                            String.Empty, nso.Caption);

                    throw; // so that nobody continues to use null references to these objects
                }
            }
        }

        /// <summary>
        /// Finds the first existing ad.resources file among six candidates, checked in this order:
        /// modules dir/language/standard, modules dir/EN/IEC, AD dir/language/standard, AD
        /// dir/language/IEC, AD dir/EN/standard, AD dir/EN/IEC. Each candidate is Language
        /// support/&lt;language&gt;/&lt;standard&gt;/ad.resources under the directory of the given
        /// file. If none exists, the last candidate is used anyway. Any exception, either while
        /// building paths or while creating the manager, returns null.
        /// </summary>
        internal static ResourceManager GetTypeDataResource (IPCMNavigatorStructureObject nso)
        {
            string resourcePath;

            try
            {
                resourcePath = Path.Combine (
                    Path.Combine (
                        Path.Combine (
                            Path.Combine (
                                Path.GetDirectoryName (ConPackUtilities.GetADModulesFilePath (nso)),
                                LANGUAGE_FILES_PATH
                            ),
                            ConPackUtilities.GetLanguage (nso)
                        ),
                        ConPackUtilities.GetStandard (nso)
                    ),
                    RESOURCE_FILE_NAME
                );

                // First fallback keeps the modules directory but switches to the EN language and
                // the IEC standard.
                if (!File.Exists (resourcePath))
                {
                    resourcePath = Path.Combine (
                                        Path.Combine (
                                            Path.Combine (
                                                Path.Combine (
                                                    Path.GetDirectoryName (ConPackUtilities.GetADModulesFilePath (nso)),
                                                    LANGUAGE_FILES_PATH
                                                ),
                                                "EN"
                                            ),
                                            "IEC"
                                        ),
                                        RESOURCE_FILE_NAME
                                    );

                    // Next candidates use the directory of the AD file instead of the AD-modules
                    // file.
                    if (!File.Exists (resourcePath))
                    {
                        resourcePath = Path.Combine (
                                            Path.Combine (
                                                Path.Combine (
                                                    Path.Combine (
                                                        Path.GetDirectoryName (ConPackUtilities.GetADFilePath (nso)),
                                                        LANGUAGE_FILES_PATH
                                                    ),
                                                    ConPackUtilities.GetLanguage (nso)
                                                ),
                                                ConPackUtilities.GetStandard (nso)
                                            ),
                                            RESOURCE_FILE_NAME
                                      );

                        if (!File.Exists (resourcePath))
                        {
                            resourcePath = Path.Combine (
                                                Path.Combine (
                                                    Path.Combine (
                                                       Path.Combine (
                                                         Path.GetDirectoryName (ConPackUtilities.GetADFilePath (nso)),
                                                         LANGUAGE_FILES_PATH
                                                       ),
                                                   ConPackUtilities.GetLanguage (nso)
                                                   ),
                                               "IEC"
                                                   ),
                                                RESOURCE_FILE_NAME
                                             );

                            // Keeps the standard and drops the language to EN.
                            if (!File.Exists (resourcePath))
                            {
                                resourcePath = Path.Combine (
                                                    Path.Combine (
                                                        Path.Combine (
                                                            Path.Combine (
                                                                Path.GetDirectoryName (ConPackUtilities.GetADFilePath (nso)),
                                                                LANGUAGE_FILES_PATH
                                                            ),
                                                            "EN"
                                                        ),
                                                        ConPackUtilities.GetStandard (nso)
                                                    ),
                                                    RESOURCE_FILE_NAME
                                                );
                            }

                            // Runs after the previous check, so when an earlier candidate here
                            // exists it is kept and this last EN/IEC path is only taken when it is
                            // still missing.
                            if (!File.Exists (resourcePath))
                            {
                                resourcePath = Path.Combine (
                                                    Path.Combine (
                                                        Path.Combine (
                                                            Path.Combine (
                                                                Path.GetDirectoryName (ConPackUtilities.GetADFilePath (nso)),
                                                                LANGUAGE_FILES_PATH
                                                            ),
                                                            "EN"
                                                        ),
                                                        "IEC"
                                                    ),
                                                    RESOURCE_FILE_NAME
                                                );
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is wrapped in a PCMToolException that is not thrown, and the
                // method returns null.
                new PCMToolException (e);
                return null;
            }

            try
            {
                // A base name of ad and the file's folder make the manager look for ad.resources
                // in that folder; the null argument selects the default resource-set type.
                return ResourceManager.CreateFileBasedResourceManager (Path.GetFileNameWithoutExtension (resourcePath),
                                                                                                     Path.GetDirectoryName    (resourcePath), null);
            }
            catch (Exception e)
            {
                new PCMToolException (e);
                return null;
            }
        }

        /// <summary>
        /// Decodes a ten-character flag string in which positions 1 to 7 mark L1, L2, L3, N, L12,
        /// L23 and L31. Positions 0, 8 and 9 are never read. Any other length gives an empty
        /// string. For "0100100000", index 1 gives L1 and index 4 gives N, so the result is "L1,N".
        /// </summary>
        internal static String ParsePhasesIEC (String phases)
        {
            string [] phaseDescriptionIEC = new string [] {
                                    "",
                                    "L1",
                                    "L2",
                                    "L3",
                                    "N",
                                    "L12",
                                    "L23",
                                    "L31",
                                    "",
                                    ""
            };

            // Capacity 22 is exactly the length of the full list "L1,L2,L3,N,L12,L23,L31" when all
            // seven flags are set.
            StringBuilder result = new StringBuilder (22);

            if (phases.Length != 10)
            {
                return result.ToString ();
            }

            // Only the character '1' counts as set; any other character, including '0', is
            // skipped.
            for (int i = 1; i < 8; ++i)
            {
                if (phases [i] == '1')
                {
                    if (result.Length > 0)
                    {
                        result.Append (',');
                    }

                    result.Append (phaseDescriptionIEC [i]);
                }
            }

            return result.ToString ();
        }

        /// <summary>
        /// Same decoding as ParsePhasesIEC but with ANSI labels; "0100100000" gives "PhA,N".
        /// </summary>
        internal static String ParsePhasesANSI (String phases)
        {
            string [] phaseDescriptionANSI = new string []
                                       {
                                            "",
                                            "PhA",
                                            "PhB",
                                            "PhC",
                                            "N",
                                            "PhAB",
                                            "PhBC",
                                            "PhCA",
                                            "",
                                            ""
                                        };

            // Capacity 28 is the length of "PhA,PhB,PhC,N,PhAB,PhBC,PhCA", the longest possible
            // output.
            StringBuilder result = new StringBuilder (28);

            if (phases.Length != 10)
            {
                return result.ToString ();
            }

            for (int i = 1; i < 8; ++i)
            {
                if (phases[i] == '1')
                {
                    if (result.Length > 0)
                    {
                        result.Append (',');
                    }

                    result.Append (phaseDescriptionANSI [i]);
                }
            }

            return result.ToString ();
        }

        /// <summary>
        /// Looks for a Menu element whose link equals signalName and reports true when the name
        /// attribute of the first match contains "alarm" in any letter case, for example a name of
        /// "Alarm LED". A missing match or a missing name attribute gives false.
        /// </summary>
        internal static Boolean IsAnAlarm (ref XmlDocument typeData, String   signalName)
        {
            Boolean result = false;
            String  xPath  = "/local:SCL/local:IED[@type]" +
                                             "/local:Private[@type='DRAVEVIO_CommonSA_FBDescription']" +
                                              "/commonSA:SAObjects/commonSA:Object[@type='Function']/commonSA:Parameters/commonSA:Menu[@link='" + signalName + "']";

            XmlNodeList nodes = XMLHandler.GetXPathNodes (typeData, xPath);

            if (nodes.Count > 0)
            {
                XmlAttributeCollection attributes = nodes [0].Attributes;

                if (attributes != null && attributes ["name"] != null && attributes ["name"].Value.ToLower ().Contains ("alarm"))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the IED user name and password as String properties in the PD_IEDValue table of
        /// the node; a null node is ignored.
        /// </summary>
        internal static void SaveEvtIedUserPassword (IPCMNavigatorStructureObject nso, string iedUsername, string iedPasswd)
        {
            if (nso == null) return;
            nso.SetPropertyValue("EVTUsername", "PD_IEDValue", typeof(String), iedUsername);
            nso.SetPropertyValue("EVTPassword", "PD_IEDValue", typeof(String), iedPasswd);
        }

        /// <summary>
        /// Deletes the two properties written by SaveEvtIedUserPassword. The table and each
        /// property are checked first, so calling it when nothing was saved does nothing.
        /// </summary>
        internal static void RemoveEvtIedUserPassword(IPCMNavigatorStructureObject nso)
        {
            if (nso == null) return;
            if (nso.Dso.HasPropertyTable("PD_IEDValue"))
            {
                if (nso.Dso.HasProperty("EVTUsername", "PD_IEDValue"))
                {
                    nso.Dso.DeletePropertySpec("EVTUsername", "PD_IEDValue");
                }
                if (nso.Dso.HasProperty("EVTPassword", "PD_IEDValue"))
                {
                    nso.Dso.DeletePropertySpec("EVTPassword", "PD_IEDValue");
                }
            }
        }

        /// <summary>
        /// Converts an IED local time to UTC. It subtracts the zone offset in minutes from
        /// dstParameters[0], then subtracts the DST offset when DST is in use and the zone-shifted
        /// time lies in the summer window. Example: offset 120 and 12:00 local gives 10:00; if that
        /// falls in DST with a 60-minute offset, the result is 09:00.
        /// </summary>
        internal static DateTime ConvertToUTC(IPCMNavigatorStructureObject nso, PCMParameterDescription[] dstParameters, Version internalIedVersion, DateTime timeAndDate)
        {
            try
            {
                //Offset of timezone
                TimeSpan timeZoneOffset = new TimeSpan(0, Convert.ToInt32(dstParameters[0].Value), 0);

                //Daylight time offset
                TimeSpan dayLightTimeOffzet = GetDaylightTimeOffset(dstParameters, internalIedVersion);

                //Date when changing time to summertime
                DateTime summerTimeActive = DateWhenChangingToSummerTime(dstParameters, internalIedVersion);

                //Date when changing time to wintertime
                DateTime winterTimeActive = DateWhenChangingToWinterTime(dstParameters, internalIedVersion);

                // The zone shift is applied before the window test, so the comparison uses the
                // zone-shifted time against switch dates built from the local parameters.
                timeAndDate = timeAndDate.Subtract(timeZoneOffset);

                // check if daylight saving is used
                if (IsDayLightSavingsInUse(dstParameters, internalIedVersion) &&
                     // check if the timeanddate is within the dst period
                     (summerTimeActive <= winterTimeActive
                          ? (timeAndDate >= summerTimeActive && timeAndDate < winterTimeActive)
                          : (timeAndDate >= summerTimeActive || timeAndDate < winterTimeActive)))
                {
                    // and substract the daylight time offset as well
                    timeAndDate = timeAndDate.Subtract(dayLightTimeOffzet);
                }

            }
            catch (Exception ex)
            {  // if convertion in GMT fail, time will still be in local mode but wrong, its better to skip...
                // All parsing happens before the subtraction, so a parse failure returns the input
                // time unchanged. A failure after it returns the time with only the zone offset
                // removed.
                new PCMToolMessage("Converting to UTC time failed: " + ex.Message, Category.Monitor);
            }

            return timeAndDate;
        }

        /// <summary>
        /// The DST offset in minutes is read from index 3 for IED version 6.1 or later, and from
        /// index 1 for older or unknown (null) versions.
        /// </summary>
        private static TimeSpan GetDaylightTimeOffset(PCMParameterDescription[] dstParameters, Version internalIedVersion)
        {
            TimeSpan dayLightTimeOffzet;
            if (internalIedVersion != null && internalIedVersion >= new Version(6, 1))
            {
                dayLightTimeOffzet = new TimeSpan(0, Convert.ToInt32(dstParameters[3].Value), 0);
            }
            else
            {
                dayLightTimeOffzet = new TimeSpan(0, Convert.ToInt32(dstParameters[1].Value), 0);
            }
            return dayLightTimeOffzet;
        }

        /// <summary>
        /// Builds the moment DST starts. For 6.1 and later, index 2 holds a "d.M." date and index 1
        /// an "H:m" time. For older versions, indexes 2 to 5 hold hour, minute, day and month,
        /// index 10 is the enable flag and index 11 is passed to AdjustWeekDayDst. When the older
        /// flag is false, DateTime.MinValue is returned.
        /// </summary>
        private static DateTime DateWhenChangingToSummerTime(PCMParameterDescription[] dstParameters, Version internalIedVersion)
        {
            DateTime summerTimeActive = new DateTime();
            if (internalIedVersion >= new Version(6, 1))
            {
                //Get local summer time from parameters
                DateTime summerTimeInH = DateTime.ParseExact(
                    Convert.ToString(dstParameters[1].Value),
                    "H:m",
                    System.Globalization.CultureInfo.InvariantCulture);

                // ParseExact without a year in the pattern takes the current year, so "25.3."
                // becomes 25 March of this year at midnight.
                summerTimeActive = DateTime.ParseExact(Convert.ToString(dstParameters[2].Value), "d.M.",
                                                System.Globalization.CultureInfo.InvariantCulture);
                // Only the hour of the parsed time is added, so "2:30" moves the switch to 02:00
                // and the minutes are not used.
                summerTimeActive = summerTimeActive.AddHours(
                                                Convert.ToDouble(summerTimeInH.Hour));
            }
            else
            {
                if (Convert.ToBoolean(dstParameters[10].Value))
                {
                    summerTimeActive = summerTimeActive.AddHours(Convert.ToDouble(dstParameters[2].Value));
                    summerTimeActive = summerTimeActive.AddMinutes(Convert.ToDouble(dstParameters[3].Value));
                    // Starting from 0001-01-01, day and month are added minus one and the year is
                    // raised by Now.Year minus one. Day 25, month 3 and hour 3 therefore give 25
                    // March of the current year at 03:00, before the weekday adjustment.
                    summerTimeActive = summerTimeActive.AddDays(Convert.ToDouble(dstParameters[4].Value) - 1);
                    summerTimeActive = summerTimeActive.AddMonths(Convert.ToInt32(dstParameters[5].Value) - 1);
                    summerTimeActive = summerTimeActive.AddYears(DateTime.Now.Year - 1);
                    ConPackUtilities.AdjustWeekDayDst(ref summerTimeActive, Convert.ToInt32(dstParameters[11].Value));
                }
            }
            return summerTimeActive;
        }

        /// <summary>
        /// Mirror of DateWhenChangingToSummerTime for the end of DST. For 6.1 and later it uses
        /// indexes 4 (time) and 5 (date); for older versions it uses indexes 6 to 9, the flag at 10
        /// and index 12 for AdjustWeekDayDst.
        /// </summary>
        private static DateTime DateWhenChangingToWinterTime(PCMParameterDescription[] dstParameters, Version internalIedVersion)
        {
            DateTime winterTimeActive = new DateTime();
            if (internalIedVersion >= new Version(6, 1))
            {
                DateTime winterTimeInH = DateTime.ParseExact(
                    Convert.ToString(dstParameters[4].Value),
                    "H:m",
                    System.Globalization.CultureInfo.InvariantCulture);
                winterTimeActive = DateTime.ParseExact(Convert.ToString(dstParameters[5].Value), "d.M.",
                                                System.Globalization.CultureInfo.InvariantCulture);
                winterTimeActive = winterTimeActive.AddHours(
                                                Convert.ToDouble(winterTimeInH.Hour));
            }
            else
            {
                // When this flag is false both switch dates stay DateTime.MinValue, and the window
                // test in ConvertToUTC (t >= Min and t < Min) is never true, so no DST is applied.
                if (Convert.ToBoolean(dstParameters[10].Value))
                {
                    winterTimeActive = winterTimeActive.AddHours(Convert.ToDouble(dstParameters[6].Value));
                    winterTimeActive = winterTimeActive.AddMinutes(Convert.ToDouble(dstParameters[7].Value));
                    winterTimeActive = winterTimeActive.AddDays(Convert.ToDouble(dstParameters[8].Value) - 1);
                    winterTimeActive = winterTimeActive.AddMonths(Convert.ToInt32(dstParameters[9].Value) - 1);
                    winterTimeActive = winterTimeActive.AddYears(DateTime.Now.Year - 1);
                    ConPackUtilities.AdjustWeekDayDst(ref winterTimeActive, Convert.ToInt32(dstParameters[12].Value));
                }
            }
            return winterTimeActive;
        }

        /// <summary>
        /// For 6.1 and later the in-use flag comes from index 10; a value that Convert.ToBoolean
        /// cannot parse is reported as an error and leaves the default of true. Older versions
        /// always return true, because there the enable flag at index 10 already controls whether
        /// the switch dates fall back to DateTime.MinValue.
        /// </summary>
        private static bool IsDayLightSavingsInUse(PCMParameterDescription[] dstParameters, Version internalIedVersion)
        {
            bool inUse = true;
            if (internalIedVersion >= new Version(6, 1))
            {
                try
                {
                    inUse = Convert.ToBoolean(dstParameters[10].Value);
                }
                catch (FormatException)
                {
                    new PCMToolMessage(String.Format("Error using DST In use, parameter value [{0}], parameter name [{1}]",
                                                     dstParameters[10].Value.ToString(), dstParameters[10].Name), Category.Error);
                }
            }
            return inUse;
        }
    }
}
