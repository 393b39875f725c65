/*
 * Translates between RIO internal address strings and the signals or hardware channels they name,
 * in both directions. GetConnectableObject parses a six-field comma-separated address. It reads
 * module dictionaries stored as properties on nso.Dso, then searches function block inputs for
 * GOOSE-receive addresses and hardware module input channels. GetInternalAddress goes the other
 * way: it picks a data type name through one of the FetchSignalDataType overloads, then builds a
 * six-field address with a FetchInternalAddress overload from the four comma fields in gooseInfo.
 * Plain Signal objects are handed to the base class. Both directions use one rack position rule:
 * stored position = address module number + count of keys containing "PSM" + 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using System.Windows.Forms;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    public class SCLTypeData_4 : SCLTypeData_2, ISCLTypeData_v4, ISCLTypeData_v3
    {
        public SCLTypeData_4(IPCMNavigatorStructureObject nso,
                      ref List<string> l_SclDispTempFolders, XmlDocument ad_doc, XmlDocument ad_doc_type_data)
            : base(nso, ref l_SclDispTempFolders, ad_doc, ad_doc_type_data)
        {
        }

        #region ISCLTypeData_v4 Members

        /// <summary>
        /// Returns the first input signal or input hardware channel the address names, or null.
        /// Field 4 of the address is a dotted reference whose second part is the module number and
        /// third part the channel number. A reference with fewer than three dotted parts throws at
        /// paramValue[2] before any search runs.
        /// </summary>
        public IConnectableObject GetConnectableObject(IPCMNavigatorStructureObject nso, string IntAddr, IApplication application)
        {
            string[] IntAddrParams = IntAddr.Split(new char[] { ',' });
            string FbType = string.Empty;
            string primary = ".";
            //Incase of GOOSE, there will be 6 params
			//Two important things about Goose is "CONSTANT"(FirstParam) and 23/24th position (DeviceType)
            if (IntAddrParams.GetUpperBound(0) != 5)
            {
                // GetUpperBound(0) is the last index, so 5 means exactly six comma-separated
                // fields; any other count is logged and yields null.
                new PCMToolMessage("Invalid intAddr parameter (" + IntAddr + ") to GetSignal", Category.INTERNAL_ERROR);
                return null;
            }

            //To get Module Information from AD
            Dictionary<string, int> ModulesPresentInRackInfo = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            // The stored properties must hold Dictionary<string,int> values or these casts throw.
            if (nso.Dso.HasProperty("ModulesInformation"))
                ModulesPresentInRackInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");
            if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                modulesPosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPrevPosInformation");

            // The previous-position map is used when present and not empty, otherwise the current
            // position map; with neither property the map stays empty and no module can be found
            // when ICM applies.
            if (modulesPosInformation.Count() == 0)
            {
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                    modulesPosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
            }

            //To Find Matching Channel Value in Internal Address
            string channelToFind = IntAddrParams[4];
            // For a reference such as PP.2.5, part 1 gives module 2 and part 2 gives channel 5.
            string[] paramValue = channelToFind.Split(primary.ToCharArray());
            string channelNo = paramValue[2];
            string moduleName = string.Empty;

            //SCL for RIO can be Transmitted Only for ICM Command
            Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

            //To Keep Backup Support for Ver 1.2 and Ver 1.4 (between these Versions signalType was in 4th Position and BC was on 5th Position)

            //Variable to Indicate ICM is Supported. This is required because there is a COTS Change which fixes a bug in ICM, and
            //this change is Only Applicable for TB Updation
            bool IsICMSupported = ((!nso.Dso.HasProperty("ICMConPackVersion")) && (iedVersion >= new Version(1, 5))) ||
                                  (nso.Dso.HasProperty("ICMConPackVersion") && Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString()) >= new Version(1, 5));

            //To Support Back Compatibility for Different RIO Versions (NOTE - IedVersion will always be Greater than 1.2)
            //For some Cycle, the Property "ICMConPackVersion" was not available. Hence this check.
            bool propertyNotExisting = !nso.Dso.HasProperty("ICMConPackVersion");
            bool IedVersionLessThanRequired = iedVersion < new Version(1, 5);
            // The decision made below is the one that counts. Without the ICMConPackVersion
            // property, ICM follows the IED version being 1.5 or later. With the property, its
            // version decides only when ConPackUtilitiesRIO.RemoveGooseDuringICM is set; otherwise
            // the IED version decides again. For example, IED 1.4 with property 1.5 gives ICM when
            // the flag is set and no ICM when it is clear.
            if (propertyNotExisting)
            {
                IsICMSupported = !IedVersionLessThanRequired;
            }
            else
            {
                if (ConPackUtilitiesRIO.RemoveGooseDuringICM)
                {
                    // Here this IF condition Removes Optimization for Goose Signal connected to Goose Sender FB and Goose FB on Target Application(RIO).
                    Version iecMinVersion = Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString());
                    IsICMSupported = !(iecMinVersion < new Version(1, 5));
                }
                else
                {
                    IsICMSupported = !IedVersionLessThanRequired;
                }
            }


            //Added here since ICM Is Not Supported for Goose
            bool isGooseReceive = iedVersion >= new Version(1, 6) && IntAddr.Contains("GOOSERCV");
            if (isGooseReceive)
                IsICMSupported = false;

            if (IsICMSupported)
            {
                // The rack position is the address's module field plus the count of modules whose
                // key contains "PSM", plus one; e.g. field 2 with one PSM gives position 4. The
                // module name is then looked up by the key at that position; null is returned if no
                // key matches.
                string moduleKey = modulesPosInformation.Where(x => x.Value.Equals(int.Parse(paramValue[1]) + modulesPosInformation.Count(c => c.Key.Contains("PSM")) + 1)).FirstOrDefault().Key;
                // FirstOrDefault on key/value pairs yields a default pair whose Key is null when
                // no position matches, which this check turns into a null result.
                if (moduleKey == null)
                    return null;
                // The rack info value for the matched key becomes the module name compared with
                // module instance numbers below; a key absent from the rack info throws
                // KeyNotFoundException.
                moduleName = Convert.ToString(ModulesPresentInRackInfo[moduleKey]);
            }
            else
                moduleName = paramValue[1];

            if (isGooseReceive)
            {

                #region Search in HWIL
                //Look in ICM mapping
                foreach (ITask task in application.Tasks)
                {
                    foreach (IProgramOrganizationalUnit pou in task.POUs)
                    {
                        // Function blocks in POUs with this name are never searched.
                        if (pou.Name == POU_MAGIC_NUMBER)
                        {
                            continue;
                        }
                        foreach (IFunctionBlock fb in pou.FunctionBlocks)
                        {
                            // Block types without a dot are matched by rebuilding the reference as
                            // type.instance.I plus signal type, ignoring case; type T, instance 3
                            // and signal S give T.3.IS. Dotted block types are matched by exact
                            // equality with the signal's type name. Only input signals are
                            // searched, and the first match is returned.
                            if (!fb.GetTypeDescriptor().InternalTypeName.Contains("."))
                            {
                                FbType = fb.GetTypeDescriptor().InternalTypeName + primary + fb.InstanceNumber;
                                foreach (ISignal icpSignal in fb.GetSignals(Direction.DIR_IN))
                                {
                                    if (channelToFind.Equals(FbType + primary + "I" + icpSignal.GetTypeDescriptor().InternalTypeName, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        return icpSignal;
                                    }
                                }
                            }
                            else
                            {
                                foreach (ISignal icpSignal in fb.GetSignals(Direction.DIR_IN))
                                {
                                    if (channelToFind == icpSignal.GetTypeDescriptor().InternalTypeName)
                                    {
                                        return icpSignal;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }

            #region Look in PSM mapping
            //Look in PSM mapping
            foreach (IHardwareModule pcmHardwareModule in application.IED.Housing.HardwareModules)
            {
                // A module type name needs at least two dotted parts; its instance number is
                // derived from the first two.
                string[] modulestype = pcmHardwareModule.GetTypeDescriptor().InternalTypeName.Split(new char[] { '.' });
                string moduleInstanceNumber = Convert.ToString(ConPackUtilitiesRIO.GetFbInstNo(modulestype[0] + "." + modulestype[1]));
                if (IsICMSupported)
                {
                    // With ICM a module must match both the instance number and the position rule,
                    // and the key found by position must equal this module's own type name, so two
                    // modules with the same instance number are told apart by rack position.
                    if (string.Equals(moduleInstanceNumber, moduleName, StringComparison.InvariantCultureIgnoreCase)
                        && string.Equals(modulesPosInformation.Where(x => x.Value.Equals(int.Parse(paramValue[1]) + modulesPosInformation.Count(c => c.Key.Contains("PSM")) + 1)).FirstOrDefault().Key, pcmHardwareModule.GetTypeDescriptor().InternalTypeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (IChannel pcmChannel in pcmHardwareModule.GetChannels(Direction.DIR_IN))
                        {
                            // if iIndex and pcmChannel.GetTypeDescriptor().HwChannelNr are refer to same channel#
                            if (channelNo == System.Convert.ToString(pcmChannel.GetTypeDescriptor().HwChannelNr))
                            {
                                return pcmChannel;
                            }
                        }
                    }
                }
                else
                {
                    // Without ICM only the instance number identifies the module; the first module
                    // with a matching input channel wins.
                    if (string.Equals(moduleInstanceNumber, moduleName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (IChannel pcmChannel in pcmHardwareModule.GetChannels(Direction.DIR_IN))
                        {
                            // if iIndex and pcmChannel.GetTypeDescriptor().HwChannelNr are refer to same channel#
                            if (channelNo == System.Convert.ToString(pcmChannel.GetTypeDescriptor().HwChannelNr))
                            {
                                return pcmChannel;
                            }
                        }
                    }
                }
            }
            #endregion

            if (!channelToFind.Contains(primary))
            {
                new PCMToolMessage("Signal " + channelToFind + " in intAddr parameter ambiguous", Category.INTERNAL_ERROR);
            }

            // Null is also returned when a GOOSE-receive search finds no signal and no hardware
            // channel matches.
            return null;
        }

        /// <summary>
        /// Builds the internal address for a signal or channel; gooseInfo must hold four comma
        /// fields, which are copied into the result. Failure is signalled by an empty string, not
        /// null, after a logged message.
        /// </summary>
        public string GetInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string gooseInfo)
        {
            string STRING_IN = string.Empty;
            string signalDataType = string.Empty;
            Version iedVersion = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

            if (conn == null)
            {
                new PCMToolMessage("Null IConnectableObject parameter to GetInternalAddress", Category.INTERNAL_ERROR);
                return "";
            }

            if (conn is ISignal)
            {
                //When ICM mapping occurs.
                if ((conn as ISignal).GetTypeDescriptor() is ISignalType_v3)
                {
                    // Signals whose v3 type has GridVisibility 8 are addressed through their
                    // function block as type.instance.I plus signal type; block T, instance 2 and
                    // signal S give T.2.IS. From IED 1.6 the type field holds the signal's data
                    // type name. Below 1.6 the block's type name is passed there instead.
                    if (((conn as ISignal).GetTypeDescriptor() as ISignalType_v3).GridVisibility == 8)
                    {
                        STRING_IN = (conn as ISignal).FBlock.GetTypeDescriptor().InternalTypeName + "." + (conn as ISignal).FBlock.InstanceNumber + ".I" + (conn as ISignal).GetTypeDescriptor().InternalTypeName;
                        if (iedVersion >= new Version(1, 6))
                        {
                            FetchSignalDataType(conn, out signalDataType);
                            return FetchInternalAddress(STRING_IN, 0, signalDataType, gooseInfo);
                        }

                        return FetchInternalAddress(STRING_IN, 0, (conn as ISignal).FBlock.GetTypeDescriptor().InternalTypeName, gooseInfo);
                    }
                }
            }

            // Runtime type names, not interfaces, choose the branch; an object whose class is
            // named Signal, ignoring case, is handled by the base class.
            if (String.Compare(conn.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return base.GetInternalAddress(nso, conn as ISignal, gooseInfo);
            }
            else
            {
                bool propertyExists = nso.Dso.HasProperty("ICMConPackVersion");

                string existingPropValue = propertyExists ? nso.Dso.GetPropertyValue("ICMConPackVersion").ToString() : string.Empty;
                // From IED 1.6 channels are rejected for GOOSE mapping.
                if (iedVersion >= new Version(1, 6) && conn is IChannel)
                {
                    new PCMToolMessage("Channel Mapping in Goose is not valid from RIO600 Ver.1.6", Category.INTERNAL_ERROR);
                    return "";
                }
                else if (String.Compare(conn.GetType().Name, "Channel", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // Below 1.6 the channel's numeric data type code goes through the fixed
                    // switch; otherwise the enum text is read.
                    if (iedVersion < new Version(1, 6))
                        FetchSignalDataType((conn as IChannel).GetTypeDescriptor().DataType, out signalDataType);
                    else
                        FetchSignalDataType(conn, out signalDataType);

                    // This is the same ICM rule as in GetConnectableObject: when the
                    // ICMConPackVersion property is present it is compared with 1.5, otherwise the
                    // IED version is. With ICM the module identifier is turned into a
                    // rack-relative instance number; without ICM the channel type name is used as
                    // is.
                    if ((!propertyExists && iedVersion >= new Version(1, 5)) ||
                        (propertyExists && Version.Parse(existingPropValue) >= new Version(1, 5)))
                        return FetchInternalAddress(nso, (conn as IChannel).HWModule.ModuleIdentifier.ToString(),
                               (conn as IChannel).GetTypeDescriptor().InternalTypeName, (conn as IChannel).GetTypeDescriptor().HwChannelNr, signalDataType, gooseInfo);
                    else
                        return FetchInternalAddress((conn as IChannel).GetTypeDescriptor().InternalTypeName, (conn as IChannel).GetTypeDescriptor().HwChannelNr, signalDataType, gooseInfo);
                }
                else
                {
                    // Unknown connectable types are logged as NEW_PCM_ERROR together with the
                    // gooseInfo text.
                    new PCMToolMessage("Unknown type " + conn.GetType().Name + " with int.addr: " + gooseInfo, Category.NEW_PCM_ERROR);
                    return "";
                }
            }
        }

        /// <summary>
        /// Derives a data type name from the enum text of the object's numeric DataType. The result
        /// is BOOLEAN for objects that are neither channel nor signal, for missing type data or
        /// enums, for unrecognised text and for lookup failures.
        /// </summary>
        void FetchSignalDataType(IConnectableObject conn, out string signalDataType)
        {
            // Get signalDataType
            int intSignalDataType = -1;
            if (conn is IChannel)
                intSignalDataType = (conn as IChannel).GetTypeDescriptor().DataType;
            else if (conn is ISignal)
                intSignalDataType = (conn as ISignal).GetTypeDescriptor().DataType;
            signalDataType = SignalTypes.BOOL;
            // -1 means the object was neither a channel nor a signal, so the BOOLEAN default
            // stands.
            if (intSignalDataType == -1) return;
            if (conn is IChannel)
            {
                if ((conn as IChannel).GetTypeDescriptor() == null) return;
                if ((conn as IChannel).GetTypeDescriptor().TypeData == null) return;
                if ((conn as IChannel).GetTypeDescriptor().TypeData.DataTypeEnums == null) return;
            }
            if (conn is ISignal)
            {
                if ((conn as ISignal).GetTypeDescriptor() == null) return;
                if ((conn as ISignal).GetTypeDescriptor().TypeData == null) return;
                if ((conn as ISignal).GetTypeDescriptor().TypeData.DataTypeEnums == null) return;
            }
            try
            {
                string dataTypeString = conn is IChannel ? (conn as IChannel).GetTypeDescriptor().TypeData.DataTypeEnums.GetTextValue(intSignalDataType) : conn is ISignal ? (conn as ISignal).GetTypeDescriptor().TypeData.DataTypeEnums.GetTextValue(intSignalDataType) : SignalTypes.BOOL;
                // Each name matches either exactly or with a separator suffix; INT32-x gives
                // INT32. INT32U neither equals INT32 nor starts with INT32-, so it reaches its own
                // branch despite the earlier test. Unknown maps to BOOLEAN.
                if (dataTypeString.Equals(SignalTypes.BOOL) || dataTypeString.StartsWith(SignalTypes.BOOL + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.BOOL;
                else if (dataTypeString.Equals(SignalTypes.INT32) || dataTypeString.StartsWith(SignalTypes.INT32 + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.INT32;
                else if (dataTypeString.Equals(SignalTypes.FLOAT32) || dataTypeString.StartsWith(SignalTypes.FLOAT32 + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.FLOAT32;
                else if (dataTypeString.Equals(SignalTypes.STRING) || dataTypeString.StartsWith(SignalTypes.STRING + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.STRING;
                else if (dataTypeString.Equals(SignalTypes.ENUM) || dataTypeString.StartsWith(SignalTypes.ENUM + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.ENUM;
                else if (dataTypeString.Equals(SignalTypes.INT32U) || dataTypeString.StartsWith(SignalTypes.INT32U + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.INT32U;
                else if (dataTypeString.Equals(SignalTypes.INT8) || dataTypeString.StartsWith(SignalTypes.INT8 + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.INT8;
                else if (dataTypeString.Equals(SignalTypes.Dbpos) || dataTypeString.StartsWith(SignalTypes.Dbpos + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.Dbpos;
                else if (dataTypeString.Equals(SignalTypes.UnKnown) || dataTypeString.StartsWith(SignalTypes.UnKnown + SignalTypes.SignalTypeSeparator))
                    signalDataType = SignalTypes.BOOL;
            }
            catch (Exception e)
            {
                // A failed lookup is logged with the numeric code and the exception message, and
                // the BOOLEAN default set before the try is kept.
                new PCMToolMessage(string.Format(resourceManager.GetString("FailedFetchingDataType"), intSignalDataType, e.Message), Category.NEW_PCM_ERROR, string.Empty, Nso.Caption, this);
            }
        }

        /* Translate signalDataType from number to text */
        void FetchSignalDataType(int signalDataTypeNo, out string signalDataType)
        {
            // Maps the fixed numeric codes; any code not listed, such as 3 or 9, gives BOOLEAN.
            switch (signalDataTypeNo)
            {
                case 1:
                    signalDataType = SignalTypes.BOOL;
                    break;
                case 2:
                    signalDataType = SignalTypes.INT32;
                    break;
                case 5:
                    signalDataType = SignalTypes.STRING;
                    break;
                case 6:
                    signalDataType = SignalTypes.ENUM;
                    break;
                case 7:
                    signalDataType = SignalTypes.INT32U;
                    break;
                case 8:
                    signalDataType = SignalTypes.INT8;
                    break;
                case 4:
                    signalDataType = SignalTypes.FLOAT32;
                    break;
                case 12:
                    signalDataType = SignalTypes.Dbpos;
                    break;
                default:
                    signalDataType = SignalTypes.BOOL;
                    break;
            }
        }

        /// <summary>
        /// Joins six comma fields: the first three gooseInfo fields, the data type name, a signal
        /// reference and the fourth gooseInfo field. If gooseInfo does not split into exactly four
        /// fields, an empty string is returned after a log message.
        /// </summary>
        private string FetchInternalAddress(string signalName, int channelNo, string signalType, string gooseInfo)
        {
            string[] gooseInformation = gooseInfo.Split(new char[] { ',' });
            string cFCConstant = "";
            string functionalGroup = "";
            string brcbRef = "";
            string dataSetEntry = "A";
            string innerAddress = string.Empty;
            string[] splitVar = signalName.Split(new char[] { '.' });
            string signalInstanceNumber = "";
            string channel = "";
            string Poeprefix = "DO";
            string BinPtBdtType = "BOOLEAN";


            // A name with more than three dotted parts is rewritten as prefix.instance.channel.
            // The prefix is the first two characters of the second part, so that part must have at
            // least two characters; the instance is derived from the first two parts. For example,
            // gooseInfo a,b,c,d, type INT32, prefix BI, instance 2 and channel 5 give
            // a,b,c,INT32,BI.2.5,d.
            if (splitVar.Length > 3)
            {
                signalInstanceNumber = Convert.ToString(ConPackUtilitiesRIO.GetFbInstNo(splitVar[0] + "." + splitVar[1]));
                Poeprefix = splitVar[1].ToString().Substring(0, 2);
                BinPtBdtType = signalType;
                channel = Convert.ToString(channelNo);

                if (gooseInformation.GetUpperBound(0) == 3)
                {
                    cFCConstant = gooseInformation[0];
                    functionalGroup = gooseInformation[1];
                    brcbRef = gooseInformation[2];
                    dataSetEntry = gooseInformation[3];
                }
                else
                {
                    new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.INTERNAL_ERROR);
                    return "";
                }
                innerAddress = cFCConstant + "," + functionalGroup + "," + brcbRef + "," +
                                        BinPtBdtType + "," + Poeprefix + "." + signalInstanceNumber + "." + channel + "," + dataSetEntry;
            }
            else
            {
                // Names with three or fewer dotted parts are copied into the reference field
                // unchanged.
                BinPtBdtType = signalType;
                if (gooseInformation.GetUpperBound(0) == 3)
                {
                    cFCConstant = gooseInformation[0];
                    functionalGroup = gooseInformation[1];
                    brcbRef = gooseInformation[2];
                    dataSetEntry = gooseInformation[3];
                }
                else
                {
                    new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.INTERNAL_ERROR);
                    return "";
                }
                innerAddress = cFCConstant + "," + functionalGroup + "," + brcbRef + "," +
                                        BinPtBdtType + "," + signalName + "," + dataSetEntry;
            }


            return innerAddress;
        }

        /// <summary>
        /// This variant is used when ICM applies. The instance number is the module's stored rack
        /// position minus the PSM key count minus one, the inverse of the position rule in
        /// GetConnectableObject; position 4 with one PSM key gives instance 2.
        /// </summary>
        private string FetchInternalAddress(IPCMNavigatorStructureObject nso, string moduleName, string signalName, int channelNo, string signalType, string gooseInfo)
        {
            string[] gooseInformation = gooseInfo.Split(new char[] { ',' });
            string cFCConstant = "";
            string functionalGroup = "";
            string brcbRef = "";
            string dataSetEntry = "A";
            string innerAddress = string.Empty;
            string[] splitVar = signalName.Split(new char[] { '.' });
            string channel = "";
            string Poeprefix = "DO";
            string BinPtBdtType = "BOOLEAN";

            Dictionary<string, int> ModulesPresentInRackInfo = new Dictionary<string, int>();
            Dictionary<string, int> modulesPosInformation = new Dictionary<string, int>();
            if (nso.Dso.HasProperty("ModulesInformation"))
                ModulesPresentInRackInfo = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesInformation");
            if (nso.Dso.HasProperty("ModulesPosInformation"))
                modulesPosInformation = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
            // moduleName must be a key of the position map, else KeyNotFoundException is thrown;
            // without the ModulesPosInformation property the map is empty and every call throws
            // here.
            string signalInstanceNumber = Convert.ToString(modulesPosInformation[moduleName] - (modulesPosInformation.Count(x => x.Key.Contains("PSM")) + 1));


            // Longer names use the same prefix.instance.channel form as the other overload, but
            // with the rack-derived instance.
            if (splitVar.Length > 3)
            {
                Poeprefix = splitVar[1].ToString().Substring(0, 2);
                BinPtBdtType = signalType;
                channel = Convert.ToString(channelNo);

                if (gooseInformation.GetUpperBound(0) == 3)
                {
                    cFCConstant = gooseInformation[0];
                    functionalGroup = gooseInformation[1];
                    brcbRef = gooseInformation[2];
                    dataSetEntry = gooseInformation[3];
                }
                else
                {
                    new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.INTERNAL_ERROR);
                    return "";
                }
                innerAddress = cFCConstant + "," + functionalGroup + "," + brcbRef + "," +
                                        BinPtBdtType + "," + Poeprefix + "." + signalInstanceNumber + "." + channel + "," + dataSetEntry;
            }
            else
            {
                BinPtBdtType = signalType;
                if (gooseInformation.GetUpperBound(0) == 3)
                {
                    cFCConstant = gooseInformation[0];
                    functionalGroup = gooseInformation[1];
                    brcbRef = gooseInformation[2];
                    dataSetEntry = gooseInformation[3];
                }
                else
                {
                    new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.INTERNAL_ERROR);
                    return "";
                }
                // Shorter names keep their first and third dotted parts around the rack-derived
                // instance, so signalName needs at least three parts; X.7.Y with instance 2
                // becomes X.2.Y.
                innerAddress = cFCConstant + "," + functionalGroup + "," + brcbRef + "," +
                                        BinPtBdtType + "," + signalName.Split(new char[] { '.' })[0] + "." + signalInstanceNumber + "." + signalName.Split(new char[] { '.' })[2] + "," + dataSetEntry;
            }


            return innerAddress;
        }

        /// <summary>
        /// Null gives false. A Signal with a missing block or type descriptor gives false, as does
        /// a Channel with a missing module or type descriptor. Every other object gives true,
        /// including Signals without GridVisibility 8 and types with any other name.
        /// </summary>
        public bool HasInternalAddress(IConnectableObject conn)
        {
            if (conn == null)
                return false;
            if (conn.GetType().Name == "Signal")
            {
                if ((conn as ISignal).FBlock == null || (conn as ISignal).GetTypeDescriptor() == null)
                    return false;

                if ((conn as ISignal).GetTypeDescriptor() is ISignalType_v3)
                {
                    if (((conn as ISignal).GetTypeDescriptor() as ISignalType_v3).GridVisibility == 8)
                    {
                        return true;
                    }
                }
            }
            if (conn.GetType().Name == "Channel")
            {
                if ((conn as IChannel).HWModule == null || (conn as IChannel).GetTypeDescriptor() == null)
                    return false;
            }
            return true;
        }

        public IEC61850DataType[] GetAutoConnectTypes(IPCMNavigatorStructureObject nso, string daName, string cdc)
        {
            return null;
        }

        public string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, IEC61850DataType basicType, string cdc)
        {
            return null;
        }
        #endregion
    }
}
