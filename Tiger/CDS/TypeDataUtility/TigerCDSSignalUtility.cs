/*
 * Builds CDS signal type objects from XML signal definitions and adds them to function blocks. ACT
 * function blocks are read in two passes: the first collects repeated signal texts and forceable
 * pin names, and the second turns each IN and OUT child into a signal. Each signal's name,
 * description, caption, default, data types, quantity, visibility and easy-GOOSE flag come from
 * the XML node, its logical-node element, the parser's name and description dictionaries, and
 * resource strings. System function signals and protocol (CMT) signals are built from simpler
 * inputs with fixed data type and default values. The visibility helpers move names between
 * caller-owned protocol and GDE lists, so the order in which signals are processed affects later
 * results. Every signal object is created through CreateSignalType, which picks one of two signal
 * classes from the CDS version flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeData;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using LogCategory = DRAVEVIO.PCM.Utility.Logging.Category;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.TypeDataUtility
{
    /// <summary>
    /// Signal Utility class to do all possible Operations on any Signals
    /// </summary>
    internal class TigerCDSSignalUtility
    {
        #region Private Members

        /// <summary>
        /// Resource lookups turn Name attributes, DOI desc values and CMT descriptions into display
        /// text. A key with no resource entry gives null, and each lookup site then falls back to
        /// the raw XML text.
        /// </summary>
        private readonly ResourceManager resManager;
        /// <summary>
        /// Supplies the SignalNames and SignalDescriptions dictionaries, keyed by signal internal
        /// name. An entry is used only when it exists and is non-empty.
        /// </summary>
        private readonly CommonSAParser commonSAParser;
        /// <summary>
        /// Provides the LN lookup by signal text, OID retrieval through StoreGuid, the IED identity
        /// and version strings, and the IsISignalTypeV4 flag that selects the signal class.
        /// </summary>
        private readonly TigerCDSTypeDataInfo cdsTypeDataInfo;
        /// <summary>
        /// Only its DataTypeEnums is used, to turn data type names from the Type attribute into
        /// indexes.
        /// </summary>
        private readonly IPCMCDSTypeData cdsTypeData;
        /// <summary>
        /// Passed unchanged into every signal created here, although each of those signals is built
        /// with hasUdn set to false.
        /// </summary>
        private readonly Guid udnNameRef;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor to initialize common members
        /// </summary>
        /// <param name="cdsTypeDataInfo"></param>
        /// <param name="commonSAParser"></param>
        /// <param name="cdsTypeData"></param>
        /// <param name="resManager"></param>
        /// <param name="udnNameRef"></param>
        public TigerCDSSignalUtility(TigerCDSTypeDataInfo cdsTypeDataInfo,
            CommonSAParser commonSAParser, IPCMCDSTypeData cdsTypeData, ResourceManager resManager,
            Guid udnNameRef)
        {
            // References are stored as given, with no null checks. A missing dependency therefore
            // shows up only as an exception when a method first uses it.
            this.cdsTypeDataInfo = cdsTypeDataInfo;
            this.cdsTypeData = cdsTypeData;
            this.commonSAParser = commonSAParser;
            this.resManager = resManager;
            this.udnNameRef = udnNameRef;
        }
        #endregion

        /// <summary>
        /// Method to create ISignalType based on CDS version.
        /// </summary>
        /// <param name="isISignalTypeV4">Denote is Signal type version of V4 or not.</param>
        /// <param name="sigName">Name of signal</param>
        /// <param name="sigDesc">Description of signal</param>
        /// <param name="signalInternalName">Internal name of signal</param>
        /// <param name="signalObjOid">Signal OID.</param>
        /// <param name="signalDirection">Direction for signal.</param>
        /// <param name="signalPcmDataVisibility">Signal visibility</param>
        /// <param name="signalQuantity">Quantity for signal.</param>
        /// <param name="cdsTypeSystem">CDS type system to make CDS call.</param>
        /// <param name="dataType">Signal datatype.</param>
        /// <param name="allowedDataTypes">Alloed datatype of signal.</param>
        /// <param name="gridVisibility">Grid visibility for signal.</param>
        /// <param name="isForceable">Is forceable signal or not.</param>
        /// <param name="hasUdn">Value which denote has udn or not.</param>
        /// <param name="udnNameRef">Udn value.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="isConnectionMandatory">Is connection mandatory or not.</param>
        /// <param name="unitType">Unit type.</param>
        /// <param name="displayOrder">Display order</param>
        /// <param name="formatCaption">Format caption.</param>
        /// <param name="supportsEasyGoose">Supports easy goose or not.</param>
        /// <returns>Returns ISignalType object as per CDS version.</returns>
        public static ISignalType CreateSignalType(bool isISignalTypeV4,
                                                   string sigName,
                                                   string sigDesc,
                                                   string signalInternalName,
                                                   Guid signalObjOid,
                                                   Direction signalDirection,
                                                   PCMDataVisibility signalPcmDataVisibility,
                                                   Quantity signalQuantity,
                                                   IPCMCDSTypeData cdsTypeSystem,
                                                   int dataType,
                                                   Int32[] allowedDataTypes,
                                                   int gridVisibility,
                                                   bool isForceable,
                                                   bool hasUdn,
                                                   Guid udnNameRef,
                                                   string defaultValue,
                                                   bool isConnectionMandatory,
                                                   int unitType,
                                                   int displayOrder,
                                                   string formatCaption,
                                                   bool supportsEasyGoose)
        {
            // Only the Signal_v2 branch receives supportsEasyGoose; the older Signal class is
            // built without it. Both constructors take their arguments in a different order from
            // this method's parameters, so a new argument must be placed by the constructor's
            // order.
            if (isISignalTypeV4)
            {
                return CreateSignalTypeV4(sigName, sigDesc, signalInternalName, signalObjOid, signalDirection,
                                          signalPcmDataVisibility, signalQuantity, cdsTypeSystem, dataType,
                                          allowedDataTypes, gridVisibility, isForceable, hasUdn, udnNameRef, defaultValue,
                                          isConnectionMandatory, unitType, displayOrder, formatCaption, supportsEasyGoose);
            }
            else
            {
                // hasUdn and cdsTypeSystem come right after the internal name, and four int
                // arguments (dataType, displayOrder, unitType, gridVisibility) sit at different
                // positions. Swapping two of them would still compile.
                ISignalType sigObj = new Signal(signalObjOid, sigName, sigDesc, signalInternalName, hasUdn, cdsTypeSystem,
                    dataType, displayOrder, formatCaption, unitType, defaultValue, isConnectionMandatory,
                    allowedDataTypes, signalDirection, signalQuantity, signalPcmDataVisibility, udnNameRef, gridVisibility, isForceable);

                return sigObj;
            }
        }

        /// <summary>
        /// Create signal type version 4.
        /// </summary>
        /// <param name="sigName">Name of signal</param>
        /// <param name="sigDesc">Description of signal</param>
        /// <param name="signalInternalName">Internal name of signal</param>
        /// <param name="signalObjOid">Signal OID</param>
        /// <param name="signalDirection">Direction of signal.</param>
        /// <param name="signalPcmDataVisibility">Data visibility of signal.</param>
        /// <param name="signalQuantity">Quanity on signal.</param>
        /// <param name="cdsTypeSystem">CDS type system to make CDS call.</param>
        /// <param name="dataType">Signal datatype. </param>
        /// <param name="allowedDataTypes">Allowed datatype for signal.</param>
        /// <param name="gridVisibility">Grid visibility</param>
        /// <param name="isForceable">Boolean value which denote signal is forceable or not.</param>
        /// <param name="hasUdn">Boolean value which denote signal has udn or not.</param>
        /// <param name="udnNameRef">UDN reference id.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="isConnectionMandatory">Boolean value which denote connection is mandatory or not.</param>
        /// <param name="unitType">Unit type.</param>
        /// <param name="displayOrder">Display order of signal.</param>
        /// <param name="formatCaption">Format caption for signal.</param>
        /// <param name="supportsEasyGoose">Boolean value which denote signal supports easy goose or not.</param>
        /// <returns></returns>
        public static ISignalType CreateSignalTypeV4(string sigName,
                                                     string sigDesc,
                                                     string signalInternalName,
                                                     Guid signalObjOid,
                                                     Direction signalDirection,
                                                     PCMDataVisibility signalPcmDataVisibility,
                                                     Quantity signalQuantity,
                                                     IPCMCDSTypeData cdsTypeSystem,
                                                     int dataType,
                                                     Int32[] allowedDataTypes,
                                                     int gridVisibility,
                                                     bool isForceable,
                                                     bool hasUdn,
                                                     Guid udnNameRef,
                                                     string defaultValue,
                                                     bool isConnectionMandatory,
                                                     int unitType,
                                                     int displayOrder,
                                                     string formatCaption,
                                                     bool supportsEasyGoose)
        {
            // Uses the same argument order as the Signal call in CreateSignalType, with
            // supportsEasyGoose appended last.
            return new Signal_v2(signalObjOid, sigName, sigDesc, signalInternalName, hasUdn, cdsTypeSystem, dataType, displayOrder,
                formatCaption, unitType, defaultValue, isConnectionMandatory, allowedDataTypes, signalDirection,
                signalQuantity, signalPcmDataVisibility, udnNameRef, gridVisibility, isForceable, supportsEasyGoose);
        }

        /// <summary>
        /// Method to Add ACT Function signals
        /// </summary>
        public void AddtACTFunctionSignals(XmlNode tACTFBNode,
                                           ref FunctionBlockType fnBlock,
                                           ref List<string> cmtSignals,
                                           ref List<string> gdeSignals,
                                           ref Dictionary<string, bool> hidedSignals,
                                           ref List<string> addedCMTSignals,
                                           ref List<string> addedGDESignals,
                                           out int outputCount,
                                           out int inputCount,
                                           out bool isPhysical)
        {
            // The out values are set first, so a node with no IN or OUT children yields zero
            // counts and isPhysical false.
            inputCount = 0;
            outputCount = 0;
            isPhysical = false;

            // nodes holds each distinct inner text seen so far. duplicateSignalNodeFBs receives a
            // text once, on its second occurrence. For children with texts A, B, A, A the two
            // lists end as [A, B] and [A].
            List<string> nodes = new List<string>();
            List<string> duplicateSignalNodeFBs = new List<string>();
            List<string> forceableSignals = new List<string>();
            
            //Gets the signalnames which appear more than once in the SCD File
            foreach (XmlNode node in tACTFBNode.ChildNodes)
            {
                // Comment children are skipped in both passes, so they never count as duplicates,
                // forceable pins or signals.
                if (node.NodeType == XmlNodeType.Comment) continue;

                if (!nodes.Contains(node.InnerText))
                {
                    nodes.Add(node.InnerText);
                }
                else
                {
                    if (!duplicateSignalNodeFBs.Contains(node.InnerText))
                        duplicateSignalNodeFBs.Add(node.InnerText);
                }

                // The text check above runs before this element-name check, so Force children also
                // take part in duplicate detection. Each Force element must carry a Name
                // attribute, because its value is read unconditionally.
                if (string.Compare(node.LocalName, "Force", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    forceableSignals.Add(node.Attributes["Name"].Value);
                }
            }

            // The second pass needs the complete duplicate and forceable lists from the first,
            // because a signal early in the list can be repeated or forced by a later child.
            foreach (XmlNode node in tACTFBNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment) continue;
                
                // The view check runs for every non-comment child, including Force and other
                // skipped elements. Once isPhysical is set to true it stays true for the rest of
                // the loop.
                if (node.Attributes["view"] != null)
                {
                    if ((string.Compare(node.Attributes["view"].Value, "PHY", StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        //PIO based signals are fetched through IED implementations not as CDS signals
                        isPhysical = true;
                    }
                }

                int signalType;
                // Element names are matched without regard to case. IN becomes type 0 and OUT
                // becomes type 1, which CreatetACTSignalType maps to Direction.Source and
                // Direction.Destination respectively. Any other child is neither counted nor
                // turned into a signal.
                if (string.Compare(node.LocalName, "IN", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    signalType = 0;
                    inputCount += 1;
                }
                else if (string.Compare(node.LocalName, "OUT", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    //OUT can contain many internal pins in Piotester or the same IN Pins ; Virtual and LN
                    //e.g D0K_MODIN and B1QOPR_OPERATE (NOTE : B1QOPR_OPERATE is very common)
                    signalType = 1;
                    outputCount += 1;
                }
                else
                {
                    continue;
                }

                // Each call appends one signal to fnBlock and may move names among the caller's
                // lists. Signals are therefore handled in document order, and an earlier child can
                // change the visibility a later one receives.
                CreatetACTSignalType(signalType, ref fnBlock, node, duplicateSignalNodeFBs, ref cmtSignals, ref gdeSignals, ref hidedSignals, ref addedCMTSignals, ref addedGDESignals, forceableSignals);
            }
        }

        /// <summary>
        /// Method to create ACT signal types
        /// </summary>
        private void CreatetACTSignalType(int type,
                                          ref FunctionBlockType fnBlock,
                                          XmlNode signalNode,
                                          List<string> duplicateSignalNodeFBs,
                                          ref List<string> protocolSignals,
                                          ref List<string> gdeSignals,
                                          ref Dictionary<string, bool> hidedSignals,
                                          ref List<string> addedProtocolSignals,
                                          ref List<string> addedGDESignals,
                                          List<string> forceableSignals)
        {
            #region Declaration

            string formatCaption;
            int[] allowedDataTypes;
            int gridVisibility;
            Quantity signalQuantity;

            #endregion

            #region Get Signal Internal Name

            // A signal with empty inner text takes its Pin attribute as its internal name; for
            // example, an empty IN with Pin 3 becomes 3. Pin is required in every case, because
            // the display order below parses it.
            string signalInternalName = string.IsNullOrEmpty(signalNode.InnerText) ? signalNode.Attributes["Pin"].Value : signalNode.InnerText;

            #endregion

            #region Get LN node from IED Type file

            // The LN lookup uses the raw inner text, not signalInternalName, so a pin-named signal
            // is looked up with its empty text. A null result makes the signal non-SCL and changes
            // how its description, caption and default value are chosen.
            XmlNode lnNode = cdsTypeDataInfo.GetLNFromSignalName(signalNode.InnerText);

            #endregion

            // The name is resolved here but passed through RemoveSpecialCharsInCDSName only after
            // all other values are built.
            string sigName = GetSigName(signalNode, signalInternalName, duplicateSignalNodeFBs);
            
            #region Get Signal Details

            // A missing view attribute becomes an empty string, which matches none of the GOOSE,
            // STA or SMV cases in the helpers.
            string view = signalNode.Attributes["view"] != null ? signalNode.Attributes["view"].Value : string.Empty;
            // A signal counts as SCL only when its LN was found and its Internal attribute is
            // absent or false. bool.Parse accepts true or false in any letter case; any other text
            // throws a FormatException, which this method does not catch.
            var isSCLSignal = (lnNode != null) && (signalNode.Attributes["Internal"] == null || !bool.Parse(signalNode.Attributes["Internal"].Value));

            // NoMon is read the same way: monitoring stays possible unless NoMon parses as true.
            bool isMONPossible = (signalNode.Attributes["NoMon"] == null || !bool.Parse(signalNode.Attributes["NoMon"].Value));
            string signalDataType = signalNode.Attributes["Type"].Value;
            Direction signalDirection = type == 0 ? Direction.Source : Direction.Destination;
            // Pin must be an integer string. Its value becomes the signal's display order
            // directly.
            int displayOrder = Convert.ToInt32(signalNode.Attributes["Pin"].Value);

            // Returns the data type index and fills the allowed types, grid visibility and
            // quantity from the comma-separated Type attribute and the view.
            int dataType = FetchSigTypeDetails(signalDataType, view, out allowedDataTypes, out gridVisibility, out signalQuantity);

            PCMDataVisibility signalPcmDataVisibility = 0;
            // Visibility is computed only for destination signals, or for function blocks not
            // associated with hardware. Source signals of hardware-associated blocks keep
            // visibility 0 and skip all list bookkeeping. They also get supportsEasyGoose false,
            // because TypeLibraryVisible is not set.
            if (!fnBlock.IsHWAssociatedFunction || signalDirection == Direction.Destination)
            {
                signalPcmDataVisibility = FetchSignalVisibility(signalInternalName, view, isSCLSignal, isMONPossible,
                    ref protocolSignals, ref gdeSignals, ref hidedSignals, ref addedProtocolSignals, ref addedGDESignals);
            }

            // A connection is mandatory only when the attribute exists, the IED order code version
            // is not XE, and the attribute parses as true. The version test comes before
            // bool.Parse, so for XE the attribute value is never parsed.
            var isMandatoryConnection = signalNode.Attributes["mandatory"] != null
                                        && (cdsTypeDataInfo.IEDOcvi.OrderCode_Version != "XE")
                                        && bool.Parse(signalNode.Attributes["mandatory"].Value);

            // Forceability is decided by matching this element's Name attribute against the Force
            // names gathered in AddtACTFunctionSignals, so every IN and OUT element needs a Name
            // attribute.
            bool isForceable = forceableSignals.Contains(signalNode.Attributes["Name"].Value);
            // The OID comes from StoreGuid, keyed by internal name and direction, for example
            // A.B.C--Source. An IN and an OUT with the same internal name therefore use different
            // keys.
            var objoid = cdsTypeDataInfo.StoreGuid(signalNode, signalInternalName + "--" + signalDirection, false);

            string sigDesc = GettACTSigDescAndFormat(signalNode, lnNode, signalInternalName, out formatCaption);
            string signalDefaultValue = GetSigDefaultValue(signalNode, lnNode);
            // Must run after the visibility is final, because easy-GOOSE support depends on the
            // TypeLibraryVisible flag.
            bool supportsEasyGoose = GetSigEasyGooseSupport(duplicateSignalNodeFBs, signalInternalName, signalDirection, signalPcmDataVisibility);

            #endregion

            // Cleaning is done after the name and description lookups, so the dictionaries and
            // resources are always queried with the unmodified text.
            sigName = TigerCDSUtility.RemoveSpecialCharsInCDSName(sigName);
            sigDesc = TigerCDSUtility.RemoveSpecialCharsInCDSName(sigDesc);
            
            // For ACT signals, hasUdn is fixed to false and unitType to 1, and the block's own
            // TypeData serves as the type system.
            ISignalType sigObj = CreateSignalType(cdsTypeDataInfo.IsISignalTypeV4, sigName, sigDesc, signalInternalName, objoid,
                signalDirection, signalPcmDataVisibility, signalQuantity, fnBlock.TypeData, dataType, allowedDataTypes,
                gridVisibility, isForceable, false, udnNameRef, signalDefaultValue, isMandatoryConnection, 1, displayOrder,
                formatCaption, supportsEasyGoose);

            fnBlock.AddSignal(sigObj);
        }

        /// <summary>
        /// Method to Create System Function signals
        /// </summary>
        /// <param name="func">Function</param>
        /// <param name="signalNode">Signal Node</param>
        /// <param name="displayOrder">Display Order</param>
        /// <param name="protocolSignals">ProtocolSignals</param>
        /// <param name="removedProtocolSignals">Removed Protocol Signals</param>
        /// <param name="gdeSignals">GDE Signals</param>
        public void CreateSystemFunctionSignal(ref FunctionBlockType func,
                                               XmlNode signalNode,
                                               int displayOrder,
                                               ref List<string> protocolSignals,
                                               ref List<string> removedProtocolSignals,
                                               ref List<string> gdeSignals)
        {
            // System signal nodes use a lowercase name attribute, unlike the Name attribute read
            // for ACT signals.
            string signalInternalName = signalNode.Attributes["name"].Value;

            string directionSignal;
            // A missing or empty parser entry logs a warning and falls back to the internal name,
            // so the signal is still created.
            if (commonSAParser.SignalNames.ContainsKey(signalInternalName) && (!string.IsNullOrEmpty(commonSAParser.SignalNames[signalInternalName])))
            {
                directionSignal = commonSAParser.SignalNames[signalInternalName];
            }
            else
            {
                new PCMToolMessage(signalInternalName + " --> Missing name", LogCategory.Warning,
                                          "CreateSystemFunctionSignal", cdsTypeDataInfo.IEDNso.Caption);
                directionSignal = signalInternalName;
            }

            string description;
            // Descriptions follow the same rule as names. A fallback to the internal name logs a
            // warning that uses the same missing-name text.
            if (commonSAParser.SignalDescriptions.ContainsKey(signalInternalName) && (!string.IsNullOrEmpty(commonSAParser.SignalDescriptions[signalInternalName])))
            {
                description = commonSAParser.SignalDescriptions[signalInternalName];
            }
            else
            {
                new PCMToolMessage(signalInternalName + " --> Missing name", LogCategory.Warning,
                                          "CreateSystemFunctionSignal", cdsTypeDataInfo.IEDNso.Caption);
                description = signalInternalName;
            }
            int[] allowedDataTypes = new Int32[] {1};
            
            // The key is prefixed with the function's internal type name, so the same system
            // signal on two functions gets separate keys. The direction part of the key is always
            // Destination.
            Guid signalObject = cdsTypeDataInfo.StoreGuid(signalNode, func.InternalTypeName + signalInternalName + "--" + Direction.Destination, false);

            directionSignal = TigerCDSUtility.RemoveSpecialCharsInCDSName(directionSignal);
            description = TigerCDSUtility.RemoveSpecialCharsInCDSName(description);

           // Visibility is looked up with the original internal name, not with the cleaned display
           // name.
           PCMDataVisibility signalPcmDataVisibility = FetchSystemSignalVisibility(signalInternalName,
                                                                ref protocolSignals, ref removedProtocolSignals, gdeSignals);

            // System signals use fixed values throughout: data type 1 with allowed types {1}, grid
            // visibility 0, not forceable, no UDN, default "1", not mandatory, unit type 1,
            // caption System signal and no easy-GOOSE support.
            ISignalType mysignalType = CreateSignalType(cdsTypeDataInfo.IsISignalTypeV4, directionSignal, description, signalInternalName, signalObject, Direction.Destination,
                                signalPcmDataVisibility, Quantity.Supervision, func.TypeData, 1, allowedDataTypes, 0,
                                false, false, udnNameRef, "1", false, 1, displayOrder, "System signal", false);

            func.AddSignal(mysignalType);
        }

        /// <summary>
        /// Method to Create CMT signals
        /// </summary>
        /// <param name="fnBlock"></param>
        /// <param name="fnBlock2"></param>
        /// <param name="cmtSignals"></param>
        /// <param name="gdeSignals"></param>
        /// <param name="nsmg"></param>
        /// <param name="lnNode"></param>
        public void AddProtocolFunctionSignals(FunctionBlockType fnBlock,
                                                       FunctionBlockType fnBlock2,
                                                       IEnumerable<string> cmtSignals,
                                                       List<string> gdeSignals,
                                                       XmlNamespaceManager nsmg,
                                                       XmlNode lnNode)
        {
            // Both blocks share this counter, and it is incremented before use, so the first
            // protocol signal gets display order 1.
            int displayOrder = 0;

            // A single temporary element from TempGuidStorDoc is created once and passed to every
            // StoreGuid call in the loop. Only the key string differs between those calls.
            XmlElement tempNode = cdsTypeDataInfo.TempGuidStorDoc.CreateElement("temp");

            foreach (string cmtSignal in cmtSignals)
            {
                #region Get Protocol Signal Details

                string sigInternalName = cmtSignal;
                // The description combines the DOI desc found under lnNode with, for names of more
                // than three parts, a data attribute description. When the result is longer than
                // 50 characters, the short name keeps only the words that fit under 50.
                string groupCSigDescCMTNew = GetCMTSignalDescription(cmtSignal, lnNode, cdsTypeDataInfo.IEDNso,
                                                                    resManager, nsmg);                
                string sigName = GetShortSignalNameFromDescription(groupCSigDescCMTNew);

                #endregion

                displayOrder += 1;
                int[] allowedDataTypes = new Int32[] {1};
                
                //Added one more condition; to check if CMT signal are to be shown in GDE or CDS files
                #region Create Protocol Signal Object
                
                PCMDataVisibility dataVisibility = gdeSignals.Contains(sigInternalName) ? PCMDataVisibility.ProjectDT | PCMDataVisibility.GDE : PCMDataVisibility.ProjectDT;

                // The second key appends _CMT so the copy on fnBlock2 gets its own key. Both keys
                // use fnBlock's type name, even for the fnBlock2 signal. For internal name A.B.C
                // on a block with type name F, the keys are FA.B.C--Destination and
                // FA.B.C--Destination_CMT.
                Guid objOid = cdsTypeDataInfo.StoreGuid(tempNode, fnBlock.InternalTypeName + sigInternalName + "--" + Direction.Destination, false);
                Guid objOid2 = cdsTypeDataInfo.StoreGuid(tempNode, fnBlock.InternalTypeName + sigInternalName + "--" + Direction.Destination + "_CMT", false);

                // Only the second signal's display name carries the _CMT suffix. Description,
                // internal name, visibility and display order are the same for both signals.
                string tempName = sigName + "_CMT";

                // Visibility is ProjectDT, plus GDE when the internal name is in gdeSignals. The
                // other values are fixed: data type 1, grid visibility 0, default "1", unit type 1
                // and caption CMT signal.
                ISignalType mysignalType = CreateSignalType(cdsTypeDataInfo.IsISignalTypeV4, sigName, groupCSigDescCMTNew, sigInternalName, objOid,
                  Direction.Destination, dataVisibility, Quantity.Supervision, fnBlock.TypeData , 1, allowedDataTypes, 0,
                  false, false, udnNameRef, "1", false, 1, displayOrder, "CMT signal", false);

                ISignalType mysignalType2 = CreateSignalType(cdsTypeDataInfo.IsISignalTypeV4, tempName, groupCSigDescCMTNew, sigInternalName, objOid2,
                                           Direction.Destination, dataVisibility, Quantity.Supervision, fnBlock2.TypeData, 1, allowedDataTypes, 0,
                                           false, false, udnNameRef, "1", false, 1, displayOrder, "CMT signal", false);

                #endregion

                // Each protocol signal adds exactly one signal to each block, so this call adds
                // the same number of signals to both blocks.
                fnBlock.AddSignal(mysignalType);
                fnBlock2.AddSignal(mysignalType2);
            }
        }

        #region Supporting Method
        /// <summary>
        /// Method to Fetch Signal Type Details
        /// </summary>
        /// <param name="signalDataType"></param>
        /// <param name="allowedDataTypes"></param>
        /// <param name="signalQuantity"></param>
        /// <returns></returns>
        private int FetchSigTypeDetails(string signalDataType, out int[] allowedDataTypes, out Quantity signalQuantity)
        {
            int dataType;
            try
            {
                // Only the first comma-separated entry sets the primary data type; for
                // BOOLEAN,INT32 it is the BOOLEAN index. If GetIndex throws, a critical message is
                // logged and the Unknown index is used instead.
                dataType = cdsTypeData.DataTypeEnums.GetIndex(signalDataType.Split(',')[0]);
            }

            catch (Exception)
            {
                new PCMToolMessage(string.Format("Could not find datatype {0}", signalDataType), LogCategory.Critical, "", cdsTypeDataInfo.IEDNso.Caption, this);
                dataType = cdsTypeData.DataTypeEnums.GetIndex("Unknown");
            }

            try
            {
                // All entries are mapped in order, but if any one fails the whole list becomes
                // just the primary type. For example, BOOLEAN,XYZ with an unrecognised XYZ gives
                // [index of BOOLEAN].
                allowedDataTypes =
                    signalDataType.Split(',').Select(datatype => cdsTypeData.DataTypeEnums.GetIndex(datatype)).ToArray();
            }
            catch
            {
                allowedDataTypes = new Int32[] { dataType };
            }

            try
            {
                // The quantities of all entries are ORed together; BOOLEAN,INT32 gives
                // DigitalStatus plus the five flags of the non-boolean branch. If anything in this
                // chain throws, the quantity falls back to DigitalStatus.
                signalQuantity = signalDataType.Split(',').Select(datatype => GetSignalQuantity(datatype))
                                               .Aggregate((allQuantities, next) => allQuantities | next);
            }
            catch
            {
                signalQuantity = Quantity.DigitalStatus;
            }

            return dataType;
        }

        private Quantity GetSignalQuantity(string signalDataType)
        {
            Quantity signalQuantity;
            // Matching is ordinal and case-sensitive. BOOLEAN and BOOLEAN-x count as digital,
            // while boolean or BOOLEANX take the other branch.
            if (signalDataType.Equals("BOOLEAN") || signalDataType.StartsWith("BOOLEAN-"))
            {
                signalQuantity = Quantity.DigitalStatus;
            }
            else
            {
                // Every non-boolean type receives this same combined flag set, whatever the actual
                // type name.
                signalQuantity = Quantity.Measurement | Quantity.Analog | Quantity.PhaseAngle |
                                 Quantity.Virtual | Quantity.Logic;
            }
            return signalQuantity;
        }

        /// <summary>
        /// Method to Fetch Signal Type Details
        /// </summary>
        /// <param name="signalDataType"></param>
        /// <param name="view"></param>
        /// <param name="allowedDataTypes"></param>
        /// <param name="gridVisibility"></param>
        /// <param name="signalQuantity"></param>
        /// <returns>Datatype</returns>
        private int FetchSigTypeDetails(string signalDataType, string view, out int[] allowedDataTypes, out int gridVisibility, out Quantity signalQuantity)
        {
            // The view takes precedence over the data type, so a GOOSE signal gets grid visibility
            // 8 even when it is boolean. View and type are compared case-sensitively here, unlike
            // the PHY check in AddtACTFunctionSignals.
            if (view.Equals("GOOSE"))
            {
                gridVisibility = 8;
            }
            else if (signalDataType.Equals("BOOLEAN" ) || signalDataType.StartsWith("BOOLEAN-"))
            {
                /*The values have been changed to from 59 (63) to 19 (23). Initial Values are in brackets
                 * This is for Bug 5881 - SetInverted flag is not supported in C# implementations. 
                 * So except dereived sys func blocks all the other blocks are not supposed to provide inversion capability.
                 */
                gridVisibility = 19;

            }
            else
            {
                /*The values have been changed to from 79 (83) to 84 (88). Initial Values are in brackets
                 * This is for Bug 12805. The signals like B091LN_PROCSTATE (voltprocstate) were not
                 * shown in the BAY or CDS files since where set not allowed to modify was tue.
                 * Hence we set it to false. Keep in mind this can be an issue, if there are any logic signals
                 * that aren't allowed to be set in GDE. This will enable the ability to update.
                 * For Bug 5881 - SetInverted flag is not supported in C# implementations. 
                 * So except dereived sys func blocks all the other blocks are not supposed to provide inversion capability.
                */
                gridVisibility = 84; 
            }
            
            // Only the grid visibility depends on the view. The other outputs come from the
            // three-argument overload, which parses the same Type string again.
            return FetchSigTypeDetails(signalDataType, out allowedDataTypes, out signalQuantity);
        }

        /// <summary>
        /// Method To Fetch Signal visibility
        /// </summary>
        /// <param name="signalName"></param>
        /// <param name="view"></param>
        /// <param name="isSCLSignal"></param>
        /// <param name="isMONPossible"></param>
        /// <param name="protocolSignals"></param>
        /// <param name="gdeSignals"></param>
        /// <param name="hidedSignals"></param>
        /// <param name="addedProtocolSignals"></param>
        /// <param name="addGDESignals"></param>
        /// <returns></returns>
        private PCMDataVisibility FetchSignalVisibility(string signalName, string view, bool isSCLSignal,
            bool isMONPossible, ref List<string> protocolSignals, ref List<string> gdeSignals,
            ref Dictionary<string, bool> hidedSignals, ref List<string> addedProtocolSignals, ref List<string> addGDESignals)
        {
            // The default starts with four flags. The view steps below remove the net flags by
            // subtraction from this default; the library and monitoring flags are masked off.
            PCMDataVisibility pcmdataVisibiiltybyDefault = PCMDataVisibility.NetVisibleIn |
                                                           PCMDataVisibility.NetVisibleOut |
                                                           PCMDataVisibility.TypeLibraryVisible |
                                                           PCMDataVisibility.DoNotUseForMonitoringAndControl;
            
            try
            {


                // Views are compared case-sensitively. Because the view cases form an else-if
                // chain, each subtraction is applied only to the untouched default, where the
                // subtracted flags are known to be set, so it removes exactly those bits.
                if (view.Equals("STA"))
                {
                    // An STA view clears every flag. The masking below then leaves it at 0.
                    pcmdataVisibiiltybyDefault = 0;
                }
                else if (view.Equals("GOOSE"))
                {
                    // Only the older signal class loses NetVisibleIn for GOOSE; V4 signal types
                    // keep both net flags.
                    if (!cdsTypeDataInfo.IsISignalTypeV4)
                    {
                        pcmdataVisibiiltybyDefault -= (int)PCMDataVisibility.NetVisibleIn;
                    }
                }
                else if (view.Equals("SMV"))
                {
                    // SMV removes both net directions, leaving TypeLibraryVisible and
                    // DoNotUseForMonitoringAndControl for the masking steps below.
                    pcmdataVisibiiltybyDefault -= ((int)PCMDataVisibility.NetVisibleIn +
                                                   (int)PCMDataVisibility.NetVisibleOut);
                }
               
                // These flags are cleared by masking, so it does not matter whether an earlier
                // view step already cleared them.
                if (!isSCLSignal)
                    pcmdataVisibiiltybyDefault &= ~PCMDataVisibility.TypeLibraryVisible;

                if (!isMONPossible)
                    pcmdataVisibiiltybyDefault &= ~PCMDataVisibility.DoNotUseForMonitoringAndControl;

                // A null protocol list skips protocol handling. gdeSignals, hidedSignals and
                // addGDESignals are used without null checks and must be non-null.
                if (protocolSignals != null)
                {
                    #region Modification for Protocol Signals
                    // A protocol signal gains CPSRelated, CPSAvailable and ProjectDT and is moved
                    // from protocolSignals to addedProtocolSignals. A later signal with the same
                    // name no longer gets these flags unless the list held the name more than
                    // once, since Remove deletes only one occurrence.
                    if (protocolSignals.Contains(signalName))
                    {
                        pcmdataVisibiiltybyDefault |= PCMDataVisibility.CPSRelated | PCMDataVisibility.CPSAvailable |
                                                      PCMDataVisibility.ProjectDT;
                        addedProtocolSignals.Add(signalName); 
                        protocolSignals.Remove(signalName);
                    }
                    #endregion
                }

                // A GDE match adds the GDE flag and records the name, but the name stays in
                // gdeSignals. A name met twice is therefore recorded twice in addGDESignals.
                if (gdeSignals.Contains(signalName))
                {
                    pcmdataVisibiiltybyDefault |= PCMDataVisibility.GDE;
                    addGDESignals.Add(signalName);
                }

                // A hidden signal ends with visibility 0 whatever was set above, although the
                // protocol and GDE bookkeeping has already run for it. Only the key's presence
                // matters, not its bool value.
                if (hidedSignals.ContainsKey(signalName))
                {
                    pcmdataVisibiiltybyDefault = 0;
                }

                // Example: an SCL signal with view SMV, monitoring possible, in the protocol list
                // and not in GDE or hidden, returns TypeLibraryVisible |
                // DoNotUseForMonitoringAndControl | CPSRelated | CPSAvailable | ProjectDT.
                return pcmdataVisibiiltybyDefault;
            }

            catch
            {
                // The error is logged as a diagnostic and rethrown unchanged, so no signal is
                // added and the exception leaves AddtACTFunctionSignals.
                new PCMToolMessage("Error occured while fetching the visibility of signal -- " + signalName, LogCategory.Diagnostic, "FetchSignalVisibility", cdsTypeDataInfo.IEDNso.Caption);
                throw;
            }
        }

        /// <summary>
        /// Starts with ProjectDT, TypeLibraryVisible and GDE. It then keeps ProjectDT only for
        /// names in protocolSignals and GDE only for names in gdeSignals, while TypeLibraryVisible
        /// always stays. A name found only in gdeSignals ends as TypeLibraryVisible | GDE.
        /// </summary>
        private PCMDataVisibility FetchSystemSignalVisibility(string signalInternalType,
            ref List<string> protocolSignals, ref List<string> removedProtocolSignals, List<string> gdeSignals)
        {
            //Initial Value
            PCMDataVisibility pcmdataVisibiiltybyDefault = PCMDataVisibility.ProjectDT 
                                                         | PCMDataVisibility.TypeLibraryVisible
                                                         | PCMDataVisibility.GDE;

            #region Moification for Protocol Signals

            // A matched protocol name is moved to removedProtocolSignals, so a later system signal
            // with the same name no longer keeps ProjectDT.
            if (protocolSignals.Contains(signalInternalType))
            {
                protocolSignals.Remove(signalInternalType);
                removedProtocolSignals.Add(signalInternalType);
            }
            else
            {
                // The flag test guards the subtraction so that it clears exactly the ProjectDT
                // bit.
                if ((pcmdataVisibiiltybyDefault & PCMDataVisibility.ProjectDT) == PCMDataVisibility.ProjectDT) 
                    pcmdataVisibiiltybyDefault -= PCMDataVisibility.ProjectDT;
            }
            #endregion

            if (gdeSignals.Contains(signalInternalType))
            {
                pcmdataVisibiiltybyDefault |= PCMDataVisibility.GDE;
            }
            else
            {
                if ((pcmdataVisibiiltybyDefault & PCMDataVisibility.GDE) == PCMDataVisibility.GDE)
                    pcmdataVisibiiltybyDefault -= PCMDataVisibility.GDE;
            }


            return pcmdataVisibiiltybyDefault;
        }

        /// <summary>
        /// Method to get Signal Description and signal format caption for ACT signal types
        /// </summary>
        /// <param name="signalNode"></param>
        /// <param name="lnNode"></param>
        /// <param name="signalInternalName"></param>
        /// <param name="formatCaption"></param>
        /// <returns></returns>
        private string GettACTSigDescAndFormat(XmlNode signalNode, XmlNode lnNode, string signalInternalName, out string formatCaption)
        {
            string signalDescription;
            XmlNode node = null;
            XmlNode dai = null;

            // This is the caption kept if an exception occurs before a caption is chosen below.
            formatCaption = "Logic signal";
            
            if (lnNode != null)
            {
                // The first two dot-separated parts are dropped, so LD0.XCBR1.Pos.stVal becomes
                // Pos.stVal, which is then compared with DOI and DAI name paths. Inner text with
                // no dot makes string.Join throw, and this happens outside the try below.
                string[] values = signalNode.InnerText.Split('.');
                string signal = string.Join(".", values, 2, values.Length - 2);

                foreach (XmlNode child in lnNode.ChildNodes)
                {
                    // Only DOI children are tried. When a DOI's name path matches, node and dai
                    // both refer to that DOI; otherwise node is reset to null.
                    if (!child.Name.Equals("DOI", StringComparison.InvariantCultureIgnoreCase)) continue;
                    node = child;
                    // Exceptions from the recursive check are logged there and rethrown. This loop
                    // is outside the try below, so they propagate out of this method and out of
                    // CreatetACTSignalType.
                    var found = CheckSigFor61850Reference(child, signal, string.Empty);
                    if (found)
                    {
                        dai = child;
                        break;
                    }

                    node = null;
                }

                // Without a path match, the DOI is looked up by the third part of the internal
                // name alone. dai stays null in that case, which changes the caption choice below.
                if (node == null)
                {
                    node = GetSignalDOI(lnNode, signalInternalName);
                }
            }
            
            try
            {
                // Description order: the parser dictionary entry first; then the DOI desc as-is
                // when it has no resource string; then its resource string; then, without a DOI,
                // parent Name plus pin for empty text; otherwise the inner text.
                if (commonSAParser.SignalDescriptions.ContainsKey(signalInternalName) && (!string.IsNullOrEmpty(commonSAParser.SignalDescriptions[signalInternalName])))
                {
                    signalDescription = commonSAParser.SignalDescriptions[signalInternalName];
                }
                else if (node != null && node.Attributes["desc"] != null && string.IsNullOrEmpty(resManager.GetString(node.Attributes["desc"].Value)))
                {
                    signalDescription = node.Attributes["desc"].Value;
                }
                else if(node != null)
                {
                    // This branch is reached when desc has a resource string, or when desc is
                    // absent. In the absent case the dereference throws, and the catch falls back
                    // to the inner text with the caption left as Logic signal.
                    signalDescription = resManager.GetString(node.Attributes["desc"].Value);
                }
                else if (string.IsNullOrEmpty(signalNode.InnerText))
                {
                    // Example: empty inner text under a parent whose Name is P, with Pin 3, gives
                    // the description P.3.
                    signalDescription = signalNode.ParentNode.Attributes["Name"].Value + "." + signalNode.Attributes["Pin"].Value;
                }
                else
                {
                    signalDescription = signalNode.InnerText;
                }

                if (signalDescription != null && signalDescription.Contains("!"))
                {
                    // For example, !BLOCK becomes NOTBLOCK.
                    signalDescription = signalDescription.Replace("!", "NOT");
                }

                // Caption order: the DOI desc plus its name when matched by path (for example
                // Position, Pos); only the name when desc is missing; the description when an LN
                // exists but no path matched; otherwise the parent's Name attribute.
                if (node != null && node.Attributes["desc"] != null && dai != null)
                {
                    formatCaption = node.Attributes["desc"].Value + ", " + dai.Attributes["name"].Value;                
                }
                else if (dai != null)
                {
                    formatCaption = dai.Attributes["name"].Value;
                }
                else if (lnNode != null)
                {
                    formatCaption = signalDescription;
                }
                else
                {
                    formatCaption = signalNode.ParentNode.Attributes["Name"].Value;
                }
            }            
            catch
            {
                // Any failure in the description or caption steps falls back to the inner text.
                // formatCaption then keeps whatever value it held when the failure occurred.
                signalDescription = signalNode.InnerText;                
            }

            return signalDescription;
        }

        /// <summary>
        /// Returns the first DOI child whose name equals the third dot-separated part of the
        /// internal name, for example Mod for LD0.LLN0.Mod.stVal. Element and attribute names are
        /// compared case-sensitively. Returns null for a null LN, an empty name, fewer than three
        /// parts or no match.
        /// </summary>
        private static XmlNode GetSignalDOI(XmlNode lnNode, string signalInternalName)
        {
            if (lnNode == null || string.IsNullOrEmpty(signalInternalName))
            {
                return null;
            }

            string[] parts = signalInternalName.Split('.');
            if (parts.Length < 3)
            {
                return null;
            }

            string doiName = parts[2];

            foreach (XmlNode doiNode in lnNode.ChildNodes)
            {
                // Text and comment children fail the element-name test and are skipped, as are DOI
                // elements without attributes.
                if (doiNode.Name != "DOI" || doiNode.Attributes == null)
                {
                    continue;
                }

                XmlAttribute nameAttribute = doiNode.Attributes["name"];
                if (nameAttribute == null)
                {
                    continue;
                }

                if (nameAttribute.Value == doiName)
                {
                    return doiNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Method to group signals based on LNRef
        /// </summary>
        /// <param name="defaultMappings"></param>
        /// <returns></returns>
        public static Dictionary<string, List<string>> GetProtocolFuncSigMappings(IEnumerable<string> defaultMappings)
        {
            Dictionary<string, List<string>> protocolFuncSigMappings = new Dictionary<string, List<string>>();
            foreach (string defaultMapping in defaultMappings)
            {
                // The key is the first two dot-separated parts, so LD1.PTOC1.Op.general is grouped
                // under LD1.PTOC1. An entry with no dot makes string.Join throw, since two parts
                // are requested.
                string[] defaultMapingStrings = defaultMapping.Split('.');
                string funcNameKey = string.Join(".", defaultMapingStrings, 0, 2);

                // Within each group, entries keep their input order, and repeated entries are
                // kept.
                if (protocolFuncSigMappings.ContainsKey(funcNameKey))
                    protocolFuncSigMappings[funcNameKey].Add(defaultMapping);
                else
                {
                    protocolFuncSigMappings.Add(funcNameKey, new List<string>());
                    protocolFuncSigMappings[funcNameKey].Add(defaultMapping);
                }
            }
            return protocolFuncSigMappings;
        }

        /// <summary>
        /// Method to fetch CMT Signal description
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="lnNode"></param>
        /// <param name="iedNso"></param>
        /// <param name="resManager"></param>
        /// <param name="nsmg"></param>
        /// <returns></returns>
        public static string GetCMTSignalDescription(string sName, XmlNode lnNode, IPCMNavigatorStructureObject iedNso, ResourceManager resManager, XmlNamespaceManager nsmg)
        {
            // Without an LN node, the signal name itself is returned unchanged.
            string signalDescriptionFinal = sName;
            if (lnNode != null)
            {
                string[] values = sName.Split('.');
                // The XPath uses the prefix local, so nsmg must map it to the namespace of the DOI
                // elements. sName needs at least three dot-separated parts; otherwise values[2]
                // throws, outside any try.
                string childNodePathFundamental = "child::local:DOI[@name = '" + values[2] + "']";
                string description = string.Empty;
                XmlNode currChildNode = lnNode.SelectSingleNode(childNodePathFundamental, nsmg);
                if (currChildNode != null)
                {
                    if (currChildNode.Attributes["desc"] != null)
                    {
                        description = currChildNode.Attributes["desc"].Value;
                    }
                }

                // Lookup order: the resource for desc, then the resource for lowercased desc, then
                // the raw desc. If all are empty, the name stays. A desc Position with no resource
                // entry gives Position.
                if (!string.IsNullOrEmpty(resManager.GetString(description)))
                { signalDescriptionFinal = resManager.GetString(description); }
                else if (!string.IsNullOrEmpty(resManager.GetString(description.ToLowerInvariant())))
                { signalDescriptionFinal = resManager.GetString(description.ToLowerInvariant()); }
                else if (!string.IsNullOrEmpty(description))
                { signalDescriptionFinal = description; }

                try
                {
                    // Names of more than three parts, such as A.B.Pos.stVal, get a data attribute
                    // description appended after a space, found with the same three-step lookup.
                    if (values.Length > 3)
                    {
                        string desc = ConPackUtilities.ConPackUtilities.DataTypeTemplates.GetDescriptionFromDAForCMTSignal(sName, iedNso);
                        if (!string.IsNullOrEmpty(desc))
                        {
                            if (!string.IsNullOrEmpty(resManager.GetString(desc)))
                            { signalDescriptionFinal = signalDescriptionFinal + " " + resManager.GetString(desc); }
                            else if (!string.IsNullOrEmpty(resManager.GetString(desc.ToLowerInvariant())))
                            { signalDescriptionFinal = signalDescriptionFinal + " " + resManager.GetString(desc.ToLowerInvariant()); }
                            else if (!string.IsNullOrEmpty(desc))
                            { signalDescriptionFinal = signalDescriptionFinal + " " + desc; }
                        }
                    }
                }
                catch
                {
                    // A failure here only logs a warning, and the description built from the DOI
                    // is kept.
                    new PCMToolMessage("Could not get the description from the Template files", LogCategory.Warning, "GetCMTSignalDescription");
                }

            }
            return signalDescriptionFinal;
        }

        /// <summary>
        /// Methods to create shortsignal name from description.
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static string GetShortSignalNameFromDescription(string description)
        {
            string shortDescription = string.Empty;
            try
            {
                // Descriptions of 50 characters or fewer are returned unchanged. Longer ones are
                // rebuilt word by word, and the result ends with a trailing space.
                if (description.Length > 50)
                {
                    string[] descriptionWordSplit = description.Split(' ');
                    foreach (string word in descriptionWordSplit)
                    {
                        // A word is added only if the total stays under 50; a word that does not
                        // fit is skipped, but later shorter words are still tried. With words of
                        // 30, 25 and 5 characters, the lengths are 31, then 57 (the second word is
                        // skipped), then 37.
                        if ((shortDescription + word + " ").Length < 50)
                        { shortDescription = shortDescription + word + " "; }
                    }
                }
                else
                { shortDescription = description; }
            }
            catch
            {
                // A null description throws on Length, and after the warning the method returns
                // string.Empty.
                new PCMToolMessage(string.Format("Could not keep signal name length in limit for signal {0}", description), LogCategory.Warning, "GetShortSignalNameFromDescription");
            }

            return shortDescription;
        }

        /// <summary>
        /// Recursive Method which gets called to check if internal name of CDS signal is present in 61850 reference
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="signal"></param>
        /// <param name="lnSignal"></param>
        /// <returns></returns>
        private bool CheckSigFor61850Reference(XmlNode parentNode, string signal, string lnSignal)
        {
            try
            {
                // Comments, and text nodes (which have null Attributes), never match.
                if (parentNode.NodeType == XmlNodeType.Comment || parentNode.Attributes == null)
                {
                    return false;
                }

                // Each call copies the prefix into its own builder, so sibling branches never see
                // each other's name parts.
                StringBuilder lnTempName = new StringBuilder(lnSignal);

                // A Private element and everything under it never match.
                if (string.Compare(parentNode.Name, "private", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    // Elements other than DAI that have children add their name and a dot, then
                    // recurse, returning true at the first matching child. DAI elements are
                    // treated as leaves even when they hold value children. For DOI Pos with DAI
                    // stVal, the path built is Pos.stVal.
                    if (parentNode.HasChildNodes && string.Compare(parentNode.Name, "dai", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        lnTempName.Append(parentNode.Attributes["name"].Value);
                        lnTempName.Append(".");
                        return parentNode.ChildNodes.Cast<XmlNode>().Any(childNode => CheckSigFor61850Reference(childNode, signal, lnTempName.ToString()));
                    }

                    lnTempName.Append(parentNode.Attributes["name"].Value);
                    // The comparison ignores case. An element without a name attribute throws, and
                    // the exception is logged and rethrown below.
                    if (string.Compare(lnTempName.ToString(), signal, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Error in getting Signal Name" + ex, LogCategory.Warning, "CheckSigFor61850Reference", cdsTypeDataInfo.IEDNso.Caption);
                throw;
            }
        }

        /// <summary>
        /// Method to get Default value of signal.
        /// </summary>
        /// <param name="signalNode"></param>
        /// <param name="lnNode"></param>
        /// <returns></returns>
        private string GetSigDefaultValue(XmlNode signalNode, XmlNode lnNode)
        {
            string signalDefaultValue;
            if (lnNode != null)
            {
                // An explicit Default attribute always wins. Without one, a signal with an LN
                // defaults to 0.
                signalDefaultValue = signalNode.Attributes["Default"] != null ? signalNode.Attributes["Default"].Value : "0";

                // For one specific IED type with ConPack version 1.0 or 1.1, the LN case also
                // defaults to 1.
                if (string.Compare(cdsTypeDataInfo.IEDType, "REF615",StringComparison.InvariantCultureIgnoreCase) == 0 &&
                    ((string.Compare(cdsTypeDataInfo.IEDOcvi.ConPack_Version, "1.1", StringComparison.InvariantCultureIgnoreCase) == 0) ||
                     (string.Compare(cdsTypeDataInfo.IEDOcvi.ConPack_Version, "1.0", StringComparison.InvariantCultureIgnoreCase) == 0))
                    )
                {
                    signalDefaultValue = signalNode.Attributes["Default"] != null ? signalNode.Attributes["Default"].Value : "1";
                }
            }
            else
            {
                // A signal without an LN defaults to 1 when it has no Default attribute.
                signalDefaultValue = signalNode.Attributes["Default"] != null ? signalNode.Attributes["Default"].Value : "1";
            }

            return signalDefaultValue;
        }

        /// <summary>
        /// Method to get signal name.
        /// </summary>
        /// <param name="signalNode"></param>
        /// <param name="signalInternalName"></param>
        /// <param name="duplicateSignalNodeFBs"></param>
        /// <returns></returns>
        private string GetSigName(XmlNode signalNode, string signalInternalName, List<string> duplicateSignalNodeFBs)
        {
            string sigName;
            // The parser name is used only when it is present, non-empty, and the internal name is
            // not among the repeated texts, so repeated signals are named from their Name
            // attribute. The resource string for Name comes next, then the raw Name. Only that
            // last source has ! replaced by NOT.
            if (commonSAParser.SignalNames.ContainsKey(signalInternalName) && !string.IsNullOrEmpty(commonSAParser.SignalNames[signalInternalName]) && !duplicateSignalNodeFBs.Contains(signalInternalName))
            {
                sigName = commonSAParser.SignalNames[signalInternalName];
            }
            else if (!string.IsNullOrEmpty(resManager.GetString(signalNode.Attributes["Name"].Value)))
            {
                sigName = resManager.GetString(signalNode.Attributes["Name"].Value);
            }
            else
            {
                sigName = signalNode.Attributes["Name"].Value;
                if (sigName.Contains("!"))
                    sigName = sigName.Replace("!", "NOT");
            }

            return sigName;
        }

        /// <summary>
        /// Method to to get signal's easygoose suppport information.
        /// </summary>
        /// <param name="duplicateSignals"></param>
        /// <param name="signalInternalName"></param>
        /// <param name="signalDirection"></param>
        /// <param name="signalPcmDataVisibility"></param>
        /// <returns></returns>
        private static bool GetSigEasyGooseSupport(IList<string> duplicateSignals, string signalInternalName,
            Direction signalDirection, PCMDataVisibility signalPcmDataVisibility)
        {
            // Signals without TypeLibraryVisible never support easy GOOSE. This covers hidden
            // signals, non-SCL signals and hardware source pins left at visibility 0.
            if (((signalPcmDataVisibility & PCMDataVisibility.TypeLibraryVisible) != PCMDataVisibility.TypeLibraryVisible))
            {
                return false;
            }

            // A repeated internal name is excluded only for the Source direction. A repeated
            // Destination signal that has TypeLibraryVisible still returns true.
            if (duplicateSignals.Contains(signalInternalName) && signalDirection == Direction.Source)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
