/*
 * Static and instance helpers for one IED node pick the symbol standard name, map dotted parameter
 * paths to two-letter functional constraint codes, read instance numbers from block names, and
 * keep lists and mappings as delimited strings on the node's Dso. SaveMandatoryFunctionsToPDS and
 * SaveLNFDMappingsToPDS write the "MandatoryFDs" and "LDFDMappings" properties of the
 * "RIOOrderOptions" table. The matching Get methods read those properties back, and
 * AddRelatedLNsToFBList uses the mapping to extend a block list. RecordModificationTime stores the
 * root IED's LastModification text under the invariant culture, and CheckUpdatePlantStructure
 * returns true only while that stored text still equals the current one, so recording must happen
 * first. IsIRFAndGOOSEConnMatch reads two XML files to test whether any external input addresses
 * the configured IRF module and channel. Failures inside the try blocks are caught, become
 * PCMToolMessage objects and yield default results instead of exceptions.
 */
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Tools.Localizer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Main Class of the RIOConPackUtilities tool
    /// </summary>
    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region Static Functions

        /// <summary>
        /// To Get Standard (ANSI/IEC)
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public static string GetStandard(IPCMNavigatorStructureObject nso)
        {
            // "IEC" is the result whenever neither the localizer nor the user-management tool
            // supplies another standard.
            string strStandard = "IEC";
            bool bStandard = true;
            // Set when GetSymbolStandard is absent or its call fails; only then is the older
            // UseIEC method consulted in the third try block.
            bool bUserManagementMethodNoExists = false;
            IPCMUserManagement pcmUms;
            Type type;

            // Every path through this try returns, so the user-management lookup below is reached
            // only when something here throws, for example when the "Localizer" descriptor cannot
            // be cast to IIEDConfigurationLocalization.
            try
            {
                IIEDConfigurationLocalization ieddLocalizer = (IIEDConfigurationLocalization)nso.Kernel.GetToolDescriptorInstance("Localizer");
                PCMCultureInfo culture = ieddLocalizer.GetCurrentIEDConfigurationCulture(GetParentIEDNso(nso));
                Terminology? terminologyCulture = culture.Terminology;
                // A culture with no terminology set skips the switch and yields "IEC" from the
                // return after it.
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
                        // Any Terminology value not listed above is reported as IEC.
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
                // The exception is swallowed so that control moves on to the user-management tool
                // instead of returning.
                PCMToolMessage msgLoc = new PCMToolMessage(string.Format("GetStandard : {0}", exceptLoc.Message), Category.Error);
            }

            // This lookup and GetType sit outside any try, so a failure to obtain the tool
            // propagates to the caller instead of defaulting to "IEC".
            pcmUms = (IPCMUserManagement)nso.Kernel.GetToolDescriptorInstance("UMS");
            type = pcmUms.GetType();
            try
            {
                // GetMethod without flags finds public methods, inherited ones included, but the
                // invoke flags contain DeclaredOnly, so InvokeMember succeeds only when the
                // runtime type itself declares the method; otherwise it throws and the catch turns
                // on the UseIEC fallback.
                if (null != type.GetMethod("GetSymbolStandard"))
                {
                    // InvokeMember with null arguments calls the parameterless method; if it
                    // returns null, the ToString call throws, which also lands in the catch and
                    // triggers the fallback.
                    BindingFlags invokeFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                           BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                    // The Symbol library standard defined has highest precedence then IEC.
                    strStandard = type.InvokeMember("GetSymbolStandard", invokeFlags, null, pcmUms, null).ToString();

                }
                else
                {
                    // Without GetSymbolStandard, strStandard stays "IEC" unless UseIEC below
                    // changes it.
                    bUserManagementMethodNoExists = true;
                    PCMToolMessage msg = new PCMToolMessage("GetSymbolStandard() missing in DRAVEVIO.PCM.PCMInterfaces", Category.Error);
                }

            }
            catch (Exception exceptionLocal)
            {
                // Any failure of the reflective call, including a null return value, routes to the
                // UseIEC check below.
                PCMToolMessage msg = new PCMToolMessage(string.Format("GetStandard : {0}", exceptionLocal.Message), Category.Error);
                bUserManagementMethodNoExists = true;
            }

            try
            {
                // Skipped when GetSymbolStandard succeeded, so its answer is never overridden by
                // UseIEC.
                if (bUserManagementMethodNoExists)
                {
                    // the Symbol library standard not defined , else part for backward compatibility of symbol server.
                    // Let us check IEC Standard bool .
                    if (null != type.GetMethod("UseIEC"))
                    {
                        BindingFlags invokeFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly | BindingFlags.InvokeMethod;
                        // The cast assumes UseIEC returns a bool; any other return type throws, is
                        // caught below, and leaves strStandard as "IEC".
                        bStandard = (bool)type.InvokeMember("UseIEC", invokeFlags, null, pcmUms, null);

                        // Example: UseIEC returning false gives "ANSI" and returning true gives
                        // "IEC".
                        if (!bStandard)
                            strStandard = "ANSI";
                        else
                            strStandard = "IEC";
                    }
                    else
                    {
                        // When neither method exists, strStandard keeps its initial "IEC"; the
                        // extra step happens only with debug mode on.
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
            // Holds the value from GetSymbolStandard, from UseIEC, or the initial "IEC", in that
            // order of preference.
            return strStandard;
        }

        /// <summary>
        /// Obtains the Functional Constraint for the particular Parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="isWrite"></param>
        /// <returns></returns>
        public static string GetFunctionalConstraint(string parameterName, bool isWrite)
        {
            // The test reads the four characters ending one before the last, so "Par_SG_1" (length
            // 8, Substring(3, 4) = "_SG_") matches, while a name ending exactly in "_SG_" does
            // not. Names of five characters or fewer never match.
            if (parameterName.Length > 5 && string.Compare(parameterName.Substring(parameterName.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Both branches return "SE", so isWrite does not change the result for these
                // names.
                if (isWrite)
                    return "SE";
                return "SE"; //g_ parameters are only visible for service read/write. Not mapped to any FCs -> defaulted to SE
            }
            else
            {
                string fcData = "";
                // After splitting on '.', index 3 holds the data segment that decides the code and
                // index 4, when present, an attribute that refines it.
                var arrayStr = parameterName.Split('.');
                // A name with fewer than four segments makes arrayStr[3] throw; the catch below
                // absorbs it and the method ends with "EX".
                try
                {
                    fcData = arrayStr[3]; // 0th Index is IED.Name; 1st Index is AccessPointName; 2nd index is LDName

                    // The segment is lowered with the invariant culture before matching, so a case
                    // label is reachable only when written fully in lower case.
                    switch (fcData.ToLowerInvariant())
                    {
                        case "stval":
                            return "ST";
                        case "setmag":
                            return "SP";
                        case "d":
                            return "DC";
                        case "minval":
                            return "CF";
                        case "stepsize":
                            return "CF";
                        case "setval":
                            return "SP";
                        case "general":
                            return "ST";
                        // For phase segments, a fifth segment of units, db, zeroDb or rangeC gives
                        // CF, any other fifth segment gives MX, and a bare four-segment name gives
                        // ST. Example: "IED1.AP1.LD1.PhsA.db" gives CF, "IED1.AP1.LD1.PhsA.cVal"
                        // gives MX and "IED1.AP1.LD1.PhsA" gives ST.
                        case "phsa":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same three-way rule as phsa.
                        case "phsb":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same three-way rule as phsa.
                        case "phsc":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Unlike the phase segments, neut ignores any fifth segment and always
                        // gives ST.
                        case "neut":
                            return "ST";
                        // Phase-to-phase segments follow the same rule as the single phases.
                        case "phsab":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same rule as phsab.
                        case "phsbc":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same rule as phsab.
                        case "phsca":
                            if (arrayStr.Length < 5)
                                return "ST";
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "instmag":
                            return "MX";
                        case "db":
                            return "CF";
                        case "rangec":
                            return "CF";
                        case "dirphsa":
                            return "ST";
                        case "dirphsb":
                            return "ST";
                        case "dirphsc":
                            return "ST";
                        case "actval":
                            return "ST";
                        case "maxval":
                            return "CF";
                        case "q":
                            return "ST";
                        // For t the LD segment at index 2 decides: MaxAmps1 to MaxAmps3 give MX
                        // and every other LD gives ST, so "IED1.AP1.MaxAmps2.t" yields MX and
                        // "IED1.AP1.LD0.t" yields ST.
                        case "t":
                            if (string.Compare(arrayStr[2], "MaxAmps1", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else if (string.Compare(arrayStr[2], "MaxAmps2", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else if (string.Compare(arrayStr[2], "MaxAmps3", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "MX";
                            else
                                return "ST";
                        case "dirgeneral":
                            return "ST";
                        case "oper":
                            return "CO";
                        case "ctlmodel":
                            return "CF";
                        case "vendor":
                            return "DC";
                        case "swrev":
                            return "DC";
                        case "hwrev":
                            return "DC";
                        case "configrev":
                            return "DC";
                        case "ldns":
                            return "DC";
                        case "mag":
                            return "MX";
                        case "units":
                            return "CF";
                        case "cval":
                            return "MX";
                        case "range":
                            return "MX";
                        case "sbow":
                            return "CO";
                        case "cancel":
                            return "CO";
                        case "stseld":
                            return "ST";
                        case "actsg":
                            return "SP";
                        case "editsg":
                            return "SP";
                        case "cnfedit":
                            return "SP";
                        case "sbotimeout":
                            return "CF";
                        case "opertimeout":
                            return "CF";
                        // There is no length check here, so a four-segment name ending in res
                        // throws on arrayStr[4], is caught, and the method returns "EX" instead of
                        // ST as with the phase segments.
                        case "res":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same attribute rule and missing-length behaviour as res.
                        case "c1":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same attribute rule and missing-length behaviour as res.
                        case "c2":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        // Same attribute rule and missing-length behaviour as res.
                        case "c3":
                            if (string.Compare(arrayStr[4], "units", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "db", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "zeroDb", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            if (string.Compare(arrayStr[4], "rangeC", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "CF";
                            return "MX";
                        case "pulseconfig":
                            return "CF";
                        case "sernum":
                            return "DC";
                        // Here only an LD named phynam gives DC; the overload taking nso resolves
                        // model itself and calls this method only for other segments.
                        case "model":
                            if (string.Compare(arrayStr[2], "phynam", StringComparison.InvariantCultureIgnoreCase) == 0)
                                return "DC";
                            return "EX";
                        case "tmoffset":
                            return "DC";
                        case "eip":
                            return "EX";
                        case "eipsubnet":
                            return "EX";
                        case "eipgateway":
                            return "EX";
                        case "eipfront":
                            return "EX";
                        case "elang":
                            return "EX";
                        case "eswdate":
                            return "EX";
                        case "eswnum":
                            return "EX";
                        case "eproddate":
                            return "EX";
                        case "ecatnum":
                            return "EX";
                        case "eordnum":
                            return "EX";
                        case "econfname":
                            return "EX";
                        case "ebayname":
                            return "EX";
                        case "emacaddr":
                            return "EX";
                        case "emacaddr1":
                            return "EX";
                        case "ecustomer":
                            return "EX";
                        case "estreet":
                            return "EX";
                        case "ehousenum":
                            return "EX";
                        case "ezip":
                            return "EX";
                        case "ecity":
                            return "EX";
                        case "estate":
                            return "EX";
                        case "ecountry":
                            return "EX";
                        case "eiedname":
                            return "EX";
                        case "pwdadmin":
                            return "EX";
                        case "pwdeng":
                            return "EX";
                        case "pwdoper":
                            return "EX";
                        case "pwdview":
                            return "EX";
                        case "eartnum":
                            return "EX";
                        case "eteststatid":
                            return "EX";
                        case "etesterid":
                            return "EX";
                        case "emandate":
                            return "EX";
                        case "etestdate":
                            return "EX";
                        case "time":
                            return "EX";
                        case "date":
                            return "EX";
                        case "timespring":
                            return "EX";
                        case "datespring":
                            return "EX";
                        case "offsetspring":
                            return "EX";
                        case "dayspring":
                            return "EX";
                        case "timeautumn":
                            return "EX";
                        case "dateautumn":
                            return "EX";
                        case "dayautumn":
                            return "EX";
                        case "setpara":
                            return "SP";
                        case "setparb":
                            return "SP";
                        case "setparc":
                            return "SP";
                        case "setpard":
                            return "SP";
                        case "setpare":
                            return "SP";
                        case "blockin":
                            return "EX";
                        case "eipsntppri":
                            return "EX";
                        case "eipsntpsec":
                            return "EX";
                        case "clientip1":
                            return "EX";
                        case "clientip2":
                            return "EX";
                        case "clientip3":
                            return "EX";
                        case "clientip4":
                            return "EX";
                        case "clientip5":
                            return "EX";
                        case "clientip6":
                            return "EX";
                        case "clientip7":
                            return "EX";
                        case "clientip8":
                            return "EX";
                        case "clientip9":
                            return "EX";
                        case "clientip10":
                            return "EX";
                        case "maxmbtcpclients":
                            return "EX";
                        case "tcpclientwrauth":
                            return "EX";
                        case "ctrlstructpasswd1":
                            return "EX";
                        case "ctrlstructpasswd2":
                            return "EX";
                        case "ctrlstructpasswd3":
                            return "EX";
                        case "ctrlstructpasswd4":
                            return "EX";
                        case "ctrlstructpasswd5":
                            return "EX";
                        case "ctrlstructpasswd6":
                            return "EX";
                        case "ctrlstructpasswd7":
                            return "EX";
                        case "ctrlstructpasswd8":
                            return "EX";
                        case "evidselection":
                            return "EX";
                        case "uselocaltime":
                            return "EX";
                        case "valwtr":
                            return "ST";
                        // Unlisted segments leave the switch and reach the "EX" fallback below.
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions here come from indexing a missing segment; execution then
                    // continues to the same "EX" result as an unknown segment.
                    PCMToolMessage msgWarning = new PCMToolMessage(string.Format("GetFunctionalConstraint : {0}", e.Message), Category.Error);
                }
                PCMToolMessage msg = new PCMToolMessage("Couldn't resolve FC for " + parameterName, Category.Error);
                // "EX" is the result for every name that no case resolves, malformed names
                // included.
                return "EX";
            }
        }

        /// <summary>
        /// Obtains the Functional Constraint for the particular Parameter
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="isWrite"></param>
        /// <returns></returns>
        public static string GetFunctionalConstraint(string parameterName, bool isWrite, IPCMNavigatorStructureObject nso)
        {
            // Same "_SG_" test and "SE" result as the two-argument overload; it runs before nso is
            // used at all.
            if (parameterName.Length > 5 && string.Compare(parameterName.Substring(parameterName.Length - 5, 4), "_SG_", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (isWrite)
                    return "SE";
                return "SE"; //g_ parameters are only visible for service read/write. Not mapped to any FCs -> defaulted to SE
            }
            else
            {
                string fcData = "";
                var arrayStr = parameterName.Split('.');
                try
                {
                    fcData = arrayStr[3]; // 0th Index is IED.Name; 1st Index is AccessPointName; 2nd index is LDName

                    // Only model is resolved in this overload, because its code depends on the IED
                    // type and ConPack version reached through nso. Every other segment goes to
                    // the two-argument overload through the else branch.
                    if (string.Compare(fcData.ToLowerInvariant(), "model", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // An LD named phynam always yields DC, with no version lookup.
                        if (string.Compare(arrayStr[2], "phynam", StringComparison.InvariantCultureIgnoreCase) == 0) // Extract IED Name
                        {
                            return "DC"; // DC so it can be read online, phynam of LD under DRAVEVIO/Communication/P0 gets returned 
                        }
                        else if (string.Compare(arrayStr[2], "EEName", StringComparison.InvariantCultureIgnoreCase) == 0) // Extract ID String Ex: ID_DRAVEVIO-v611-01-3-000
                        {
                            // When the version info is null, this branch ends without a return,
                            // control leaves the if chain and the try, and the method returns the
                            // final "EX".
                            OrderCodeVersionInfo orderCodeVersionData = GetOrderCodeVersionInfo(nso);
                            if (orderCodeVersionData != null)
                            {
                                string iedType = "";
                                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                                // Without a parent IED or an IEDType property, iedType stays
                                // empty, never matches the type compared below, and the else
                                // result applies.
                                if (iedNso != null && iedNso.Dso.HasProperty("IEDType"))
                                    iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();
                                // DC is chosen only when the IED type and a ConPack_Version of
                                // "1.0" or "1.1" both match; every other type or version gets EX.
                                if (string.Compare(iedType, "REF615", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                    (string.Compare(orderCodeVersionData.ConPack_Version, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                    string.Compare(orderCodeVersionData.ConPack_Version, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0))
                                    return "DC"; // Not supported by firmware
                                else
                                    return "EX"; // Reading it in firmware (+611 (and >611 <615) & >=615) of LD DRAVEVIO/Communication/P0 returns an error which proves it is not supported. visible only offline.
                            }
                        }
                        else
                        {
                            // Any LD other than phynam and EEName takes this branch, which also
                            // needs the version info.
                            OrderCodeVersionInfo orderCodeVersionData = GetOrderCodeVersionInfo(nso);
                            if (orderCodeVersionData != null)
                            {
                                string iedType = "";
                                IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
                                if (iedNso != null && iedNso.Dso.HasProperty("IEDType"))
                                    iedType = iedNso.Dso.GetPropertyValue("IEDType").ToString();

                                // The rule runs the opposite way to EEName: the matching IED type
                                // at version "1.0" gets EX and everything else gets DC, so version
                                // "1.1" of that type gives DC here and DC for EEName as well.
                                if (string.Compare(iedType, "REF615", StringComparison.InvariantCultureIgnoreCase) == 0 &&
                                    string.Compare(orderCodeVersionData.ConPack_Version, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    return "EX"; // Not supported by firmware
                                else
                                    return "DC"; // Model, seems to be required to read (if read succeds = 200 ->fail, if not succeed !+-200 -> success)
                            }
                            // Without version info, a model segment under any other LD gives EX.
                            return "EX";
                        }
                    }
                    else
                        return GetFunctionalConstraint(parameterName, isWrite);

                }
                catch (Exception e)
                {
                    // Only failures from the model branch land here, because the delegated call
                    // handles its own exceptions.
                    PCMToolMessage msgWarning = new PCMToolMessage(string.Format("GetFunctionalConstraint : {0}", e.Message), Category.Error);
                }
                PCMToolMessage msg = new PCMToolMessage("Couldn't resolve FC for " + parameterName, Category.Error);
                return "EX";
            }
        }

        /// <summary>
        /// Extracts the FB Instance No from FB Name; FB Names are  like PTOC, PTOC_2, PTOC_3
        /// </summary>
        /// <param name="fbName"></param>
        /// <returns></returns>
        public static int GetFbInstNo(string fbName)
        {
            // 0 means no positive numeric suffix was found; an empty name skips the loop, and a
            // null name throws at Length, is caught, and also gives 0.
            int instNo = 0;
            try
            {
                int tmp = 0;
                // Suffixes are tried from shortest to longest. For "PTOC_3", "3" parses to 3, then
                // "_3" fails and stops the loop, giving 3. For "PTOC_12" the loop sees "2", then
                // "12", then stops at "_12", giving 12.
                for (int i = fbName.Length; i > 0; i--)
                {
                    // TryParse accepts a leading sign, so in "PTOC-3" the suffix "-3" parses to
                    // -3; the positive check below keeps the earlier 3, and "C-3" then ends the
                    // loop.
                    if (!Int32.TryParse(fbName.Substring(i - 1), out tmp))
                    {
                        break;
                    }
                    else
                    {
                        // Non-positive values are ignored without stopping the scan, so "X10"
                        // returns 10 from the longer suffix while "X0" returns 0.
                        if (tmp > 0)
                            instNo = tmp;
                    }
                }

            }
            catch (Exception e)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("GetFbInstNo : {0}", e.Message), Category.Error);
            }
            return instNo;
        }


        /// <summary>
        /// Adds the related LNs to FB list.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <param name="blockNames">The block names.</param>
        public void AddRelatedLNsToFBList(IPCMNavigatorStructureObject nso, ref List<string> blockNames)
        {
            // The empty dictionary is replaced at once by the stored mapping; it only keeps the
            // variable non-null before the check.
            Dictionary<string, string> dictionaryLNFDMapping = new Dictionary<string, string>();
            try
            {
                // Pairs come from the "LDFDMappings" property written by SaveLNFDMappingsToPDS;
                // the getter never returns null, so an empty map is the usual early exit.
                dictionaryLNFDMapping = GetLNFDMappingsFromPDS(nso);
                if (dictionaryLNFDMapping == null || dictionaryLNFDMapping.Count == 0)
                {
                    return;
                }

                foreach (KeyValuePair<string, string> keyValuepair in dictionaryLNFDMapping)
                {
                    // A key is appended only when its mapped value is already listed and the key
                    // is not, so this loop adds no duplicates. Example: {"LN1":"FD1"} with
                    // blockNames ["FD1"] yields ["FD1","LN1"]. A key added here counts as present
                    // for pairs visited later in the same pass.
                    if (!blockNames.Contains(keyValuepair.Key) && blockNames.Contains(keyValuepair.Value))
                    {
                        blockNames.Add(keyValuepair.Key);
                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                // A null blockNames or a property failure ends up here, leaving the list as far as
                // it was extended.
                PCMToolMessage msg = new PCMToolMessage(string.Format("Error occured when adding the related LNs to FB List. Message : {0}", exceptionLocal.Message), Category.Error);
            }
        }

        /// <summary>
        /// Saves the mandatory functions to pds.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <param name="l_mandatory_fds">The l_mandatory_fds.</param>
        public static void SaveMandatoryFunctionsToPDS(IPCMNavigatorStructureObject nso, List<string> l_mandatory_fds)
        {
            // GetMandatoryFunctionsFromPDS reads the same table, property and separator; changing
            // one side breaks the round trip.
            string strPropertyICD = "RIOOrderOptions";
            string strMandatoryFDProperty = "MandatoryFDs";
            string strMandatoryFDSeperator = "~";
            StringBuilder sbMandatoryFD = new StringBuilder();

            PropertySpec propertySpec = null; // PropertySpec : Specifies the properties that are contained by the PropertyBag.

            try
            {
                // The table and the property spec are created on first save so that
                // SetPropertyValue below has a target.
                if (!nso.Dso.HasPropertyTable(strPropertyICD))
                {
                    nso.Dso.CreatePropertyTable(strPropertyICD);
                }

                if (!nso.Dso.HasProperty(strMandatoryFDProperty, strPropertyICD))
                {
                    propertySpec = new PropertySpec(strMandatoryFDProperty, typeof(string));
                    ((PropertyBag)nso.Dso.GetPropertyTable(strPropertyICD)).Properties.Add(propertySpec);
                }

                // A null or empty list stores an empty string, which clears any earlier list.
                if (l_mandatory_fds != null)
                {
                    // Each entry gets a trailing "~", so ["FD1","FD2"] is stored as "FD1~FD2~"; an
                    // entry containing "~" would come back as two entries.
                    foreach (string strNodeName in l_mandatory_fds)
                    {
                        sbMandatoryFD.Append(strNodeName);
                        sbMandatoryFD.Append(strMandatoryFDSeperator);
                    }
                }
                nso.Dso.SetPropertyValue(strMandatoryFDProperty, strPropertyICD, sbMandatoryFD.ToString());
            }
            catch (Exception exceptionLocal)
            {
                // Failure is reported only as a warning message; the caller receives no signal
                // that nothing was saved.
                PCMToolMessage msg = new PCMToolMessage(string.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInCreatingMandatoryFDs, exceptionLocal.Message), Category.Warning);
            }
        }

        /// <summary>
        /// Fetches the mandatory functions from pds.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <returns></returns>
        public static List<string> GetMandatoryFunctionsFromPDS(IPCMNavigatorStructureObject nso)
        {
            // The returned list is never null; a missing table, a missing property or an error
            // each give an empty list.
            List<string> l_mandatory_fds = new List<string>();
            string strPropertyICD = "RIOOrderOptions";
            string strMandatoryFDProperty = "MandatoryFDs";
            string strPropertyValue = "~";

            string[] strArrMandatoryFD = null;

            try
            {
                if (nso.Dso.HasPropertyTable(strPropertyICD))
                {
                    if (nso.Dso.HasProperty(strMandatoryFDProperty, strPropertyICD))
                    {
                        // Splitting "FD1~FD2~" on "~" gives "FD1", "FD2" and a trailing empty
                        // string, which the blank check below drops.
                        strArrMandatoryFD = nso.Dso.GetPropertyValue(strMandatoryFDProperty, strPropertyICD).ToString().Split(strPropertyValue.ToCharArray());
                    }
                }

                if (strArrMandatoryFD != null)
                {
                    foreach (string strMandatoryFD in strArrMandatoryFD)
                    {
                        // Whitespace-only entries are skipped, but kept entries are added
                        // untrimmed, exactly as stored.
                        if (!strMandatoryFD.Trim().Equals(string.Empty))
                        {
                            l_mandatory_fds.Add(strMandatoryFD);
                        }
                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInFetchingMandotoryFDs, exceptionLocal.Message), Category.Warning);
            }

            return l_mandatory_fds;
        }

        /// <summary>
        /// Saves the LN FD mappings to pds.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <param name="l_ln_fd_mappings">The l_ln_fd_mappings.</param>
        public static void SaveLNFDMappingsToPDS(IPCMNavigatorStructureObject nso, Dictionary<string, string> l_ln_fd_mappings)
        {
            string strPropertyICD = "RIOOrderOptions";
            // GetLNFDMappingsFromPDS reads this same property name and both separators.
            string strLNFDMappingProperty = "LDFDMappings";
            string sbLNFDMappingSeperator = "~";
            string sbLNFDMappingExtentedSeperator = "@";

            StringBuilder sbLNFDMapping = new StringBuilder();

            PropertySpec propertySpec = null;

            try
            {
                if (!nso.Dso.HasPropertyTable(strPropertyICD))
                {
                    nso.Dso.CreatePropertyTable(strPropertyICD);
                }

                if (!nso.Dso.HasProperty(strLNFDMappingProperty, strPropertyICD))
                {
                    propertySpec = new PropertySpec(strLNFDMappingProperty, typeof(string));
                    ((PropertyBag)nso.Dso.GetPropertyTable(strPropertyICD)).Properties.Add(propertySpec);
                }

                if (l_ln_fd_mappings != null)
                {
                    // Each pair is written as key, "@", value, "~", so {"LN1":"FD1","LN2":"FD1"}
                    // becomes "LN1@FD1~LN2@FD1~"; a key or value containing either separator would
                    // not read back unchanged.
                    foreach (KeyValuePair<string, string> strNodeName in l_ln_fd_mappings)
                    {
                        sbLNFDMapping.Append(strNodeName.Key);
                        sbLNFDMapping.Append(sbLNFDMappingExtentedSeperator);
                        sbLNFDMapping.Append(strNodeName.Value);
                        sbLNFDMapping.Append(sbLNFDMappingSeperator);
                    }
                }
                // The whole property is overwritten, so the given dictionary replaces any earlier
                // mapping, and null stores an empty string.
                nso.Dso.SetPropertyValue(strLNFDMappingProperty, strPropertyICD, sbLNFDMapping.ToString());
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInCreatingLnFdMapping, exceptionLocal.Message), Category.Warning);
            }
        }

        /// <summary>
        /// Fetches the LN FD mappings from pds.
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetLNFDMappingsFromPDS(IPCMNavigatorStructureObject nso)
        {
            Dictionary<string, string> LNFDMapping = new Dictionary<string, string>();
            string strPropertyICD = "RIOOrderOptions";
            string strLNFDMappingProperty = "LDFDMappings";
            string strLNFDMappingSeperator = "~";
            string strLNFDMappingExtentedSeperator = "@";

            string[] strArrLNFDMapping = null;
            string[] strArrLNFDMappingExtended = null;

            try
            {
                if (nso.Dso.HasPropertyTable(strPropertyICD))
                {
                    if (nso.Dso.HasProperty(strLNFDMappingProperty, strPropertyICD))
                    {
                        // "LN1@FD1~LN2@FD1~" splits into two entries plus a trailing empty string,
                        // which the blank check skips.
                        strArrLNFDMapping = nso.Dso.GetPropertyValue(strLNFDMappingProperty, strPropertyICD).ToString().Split(strLNFDMappingSeperator.ToCharArray());
                    }
                }
                if (strArrLNFDMapping != null)
                {
                    foreach (string LNFDMappingNode in strArrLNFDMapping)
                    {
                        if (!LNFDMappingNode.Trim().Equals(string.Empty))
                        {
                            // "LN1@FD1" splits into "LN1" and "FD1"; an entry without "@" has one
                            // part and is skipped, and any parts after a second "@" are ignored.
                            strArrLNFDMappingExtended = LNFDMappingNode.Split(strLNFDMappingExtentedSeperator.ToCharArray());

                            if (strArrLNFDMappingExtended != null && strArrLNFDMappingExtended.Length > 1)
                            {
                                // With duplicate keys the first occurrence wins and later values
                                // are dropped without a message.
                                if (!LNFDMapping.ContainsKey(strArrLNFDMappingExtended[0]))
                                {
                                    LNFDMapping.Add(strArrLNFDMappingExtended[0], strArrLNFDMappingExtended[1]);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("{0}. Message : {1}", Dyn_ConPackUtilities.ErrorInFetchingLnFdMapping, exceptionLocal.Message), Category.Warning);
            }

            // Never null, so callers can test Count directly.
            return LNFDMapping;
        }

        /// <summary>
        /// Tells if any of the Plant Structure Config data has been modified
        /// </summary>
        /// <param name="nso"></param>
        /// <returns></returns>
        public bool CheckUpdatePlantStructure(IPCMNavigatorStructureObject nso)
        {
            // The as-cast gives null for a tool of another type, and the next call then throws to
            // the caller because this method catches nothing.
            IPCMConfigurationDataServer cdserver = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            IIED ied = cdserver.GetRootIEDObject(nso);
            System.Globalization.CultureInfo cultureCurrent;
            bool isLastModsEqual = false;

            // As Invariant Culture is used in Plant Structure change, we need to use Invariant Time string also.
            cultureCurrent = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            // A missing or null stored timestamp counts as not equal, so the method returns false
            // until RecordModificationTime has stored a value.
            if (nso.Dso.HasProperty("LastModification") && nso.Dso.GetPropertyValue("LastModification") != null)
            {
                // Both timestamps become text under the invariant culture and are compared
                // case-insensitively; RecordModificationTime writes the stored text under the same
                // culture, so equal times give equal strings.
                if (string.Compare(nso.Dso.GetPropertyValue("LastModification").ToString(), ied.LastModification.ToString(), true) != 0)
                    isLastModsEqual = false;
                else
                    isLastModsEqual = true;
            }
            else
                isLastModsEqual = false;

            // The caller's culture is restored before returning, so the invariant setting covers
            // only the formatting above.
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureCurrent;

            // true means the root IED's modification time still matches the recorded one; false
            // means it changed or was never recorded.
            if (isLastModsEqual)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks if the Input Signal Routing and GOOSE connections are matching
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="ConfFilePath"></param>
        /// <param name="ParamFilePath"></param>
        /// <returns></returns>
        public bool IsIRFAndGOOSEConnMatch(IPCMNavigatorStructureObject nso, ref string ConfFilePath, ref string ParamFilePath, string iedName)
        {
            // Both stay 0 if the parameter file has no matching entries, and then only an input
            // that addresses module 0, channel 0 would match.
            int IRFMODNR = 0, IRFCHANR = 0;
            string xPath = string.Empty;
            string strModNrCHNr = string.Empty;

            XmlDocument xmlDocSCD = null;
            XmlNode xmlSourceNode = null;
            string[] strIntAddrExtProps = null;
            string[] strInSignalData = null;

            System.Version IEDVersion = null;

            try
            {
                // The version text must parse with Version.Parse, for example "1.2"; otherwise the
                // outer catch runs and the method returns false.
                IEDVersion = System.Version.Parse(GetIEDVersion(nso));

                #region Approach - I
                xmlDocSCD = new XmlDocument();
                xmlDocSCD.PreserveWhitespace = false;
                // ParamFilePath and ConfFilePath are only read here, and the ref modifiers pass no
                // values back.
                xmlDocSCD.Load(ParamFilePath);

                xPath = "/IED/Position[@id='0' and @type='General']";
                // Without a General position with id 0, SelectSingleNode returns null, ChildNodes
                // throws, and the method returns false.
                xmlSourceNode = xmlDocSCD.SelectSingleNode(xPath);
                foreach (XmlNode nodePar in xmlSourceNode.ChildNodes)
                {
                    // Contains matches any name holding the substring, so when several children
                    // match, the last one parsed wins. A child without a name attribute, or with
                    // non-numeric text, throws and ends the method with false.
                    if (nodePar.Attributes["name"].Value.Contains("IRFMODNR")) // IRF are autodrived as [IRFMODNR,IRFCHANR]. -All autoDs dependent on settings should be declared after setting
                        IRFMODNR = int.Parse(nodePar.InnerText);
                    if (nodePar.Attributes["name"].Value.Contains("IRFCHANR")) // IRF are autodrived as [IRFMODNR,IRFCHANR]. -All autoDs dependent on settings should be declared after setting
                        IRFCHANR = int.Parse(nodePar.InnerText);
                }
                xmlSourceNode = null;
                #endregion

                #region Approach II
                xmlDocSCD = new XmlDocument();
                xmlDocSCD.PreserveWhitespace = false;
                xmlDocSCD.Load(ConfFilePath);

                // Selects ExtRef inputs of any node under the named IED's LDevices whose iedName
                // differs from that IED; an ExtRef with no iedName attribute also matches, because
                // not() of a comparison with an absent attribute is true. The name is spliced into
                // quoted XPath literals, so it must not contain an apostrophe.
                xPath = "/SCL/IED[@name = '" + iedName + "']/AccessPoint/Server/LDevice/*/Inputs/ExtRef[not(@iedName = '" + iedName + "')]";

                foreach (XmlNode nodeExtRef in XMLHandler.GetXPathNodes(xmlDocSCD,xPath))
                {

                    // The per-entry try lets one malformed ExtRef be reported while the scan
                    // continues with the next.
                    try
                    {
                        if (nodeExtRef.Attributes["intAddr"] != null)
                        {
                            // intAddr is a comma seperated string. We need to analyse the last string        
                            strModNrCHNr = nodeExtRef.Attributes["intAddr"].Value; //GOOSEIN1, VIDI.VIIDCH1, X1CHAN_1

                            strIntAddrExtProps = strModNrCHNr.Split(new char[] { ',' });
                            // From IED version 1.2 the signal field is the sixth comma-separated
                            // item, before that the fifth; an intAddr with fewer items throws and
                            // is caught per entry.
                            if (IEDVersion >= new Version(1, 2))
                            {
                                strInSignalData = strIntAddrExtProps[5].Split(new char[] { '.' });
                            }
                            else
                            {
                                strInSignalData = strIntAddrExtProps[4].Split(new char[] { '.' });
                            }
                            // The signal field is split on '.', and its second and third parts are
                            // compared as integers. With IRFMODNR 3 and IRFCHANR 7, a field
                            // "A.3.7" returns true at once, and later ExtRefs are not examined.
                            if (int.Parse(strInSignalData[1]) == IRFMODNR && int.Parse(strInSignalData[2]) == IRFCHANR)
                                return true;
                        }

                    }
                    catch (Exception exceptionLocal2)
                    {
                        PCMToolMessage msg = new PCMToolMessage(string.Format("IsIRFAndGOOSEConnMatch : {0}", exceptionLocal2.Message), Category.Error);
                    }
                }
                #endregion
            }
            catch (Exception exceptionLocal)
            {
                PCMToolMessage msg = new PCMToolMessage(string.Format("IsIRFAndGOOSEConnMatch : {0}", exceptionLocal.Message), Category.Error);
            }
            // false means no ExtRef matched or a file-level step failed.
            return false;
        }


        #endregion

        /// <summary>
        /// Records the modification time & will avoid false positives caused by any irrelevant modification from previous ConPackUtilities child interface when CE calls different child interfaces of ConPackUtilities automatically
        /// </summary>
        /// <param name="NavigatorStructureObject"></param>
        /// <returns></returns>
        public static bool RecordModificationTime(object NavigatorStructureObject)
        {
            // The cast happens before the try and before the culture switch, so a non-navigator
            // argument throws InvalidCastException to the caller with the culture unchanged.
            IPCMNavigatorStructureObject nso = (IPCMNavigatorStructureObject)NavigatorStructureObject;
            bool status = false;

            IIED iedConfigObject = null;
            IPCMConfigurationDataServer configurationDataServerTool = null;
            string lastModificationTime;

            // As Invariant Culture is used in Plant Structure change, we need to use Invariant Time string also.
            System.Globalization.CultureInfo cultureCurrent = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                // Retrieve the Root IED Object Instance
                configurationDataServerTool = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
                // The timestamp is read from the root IED object, the same source
                // CheckUpdatePlantStructure compares against.
                iedConfigObject = configurationDataServerTool.GetRootIEDObject(nso);
                // The text is formatted while the invariant culture is active, matching the
                // formatting in CheckUpdatePlantStructure, so an unchanged time yields identical
                // text there.
                lastModificationTime = iedConfigObject.LastModification.ToString();

                // The property spec is created only on the first call; later calls overwrite the
                // stored value.
                if (!nso.Dso.HasProperty("LastModification"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("LastModification", typeof(string)));
                }
                nso.Dso.SetPropertyValue("LastModification", lastModificationTime);
                status = true;
            }
            catch (Exception e)
            {
                PCMToolMessage msg = new PCMToolMessage(localizationResourceManager.GetString("canNotRetrieveLastModificationInfo") + ". Message : " + e.Message, Category.Error);
                // Nothing is rethrown, so the caller learns of the failure only through the false
                // result.
                status = false;
            }

            // This line runs after both success and a caught failure, because the catch does not
            // rethrow.
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureCurrent; // Avoid any other functional side-effects, reqd to reset culture.

            return status; // return true so future tool instances are created as part of buildTree & vice versa
        }
    }
}
