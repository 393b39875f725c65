/*
 * Maps PCM600 connectable objects to IEC 61850 SCL data for this ACT type, extending SCLTypeData_4
 * and implementing ISCLTypeData_v9. Many interface members either throw NotSupportedException with
 * the localized NoRIO600Support message or return null or false. GetSCLDataAttributes turns a
 * signal or channel into an IEC 61850 signal name, splits it into LD, LN, DO and DA names, and
 * looks up the matching primitive data attribute in the SCL data server. GetInternalAddress places
 * the DA path into the GOOSE info string, depending on the IED version, and then passes the result
 * to the three-argument GetInternalAddress overload.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.IEC61850Interfaces;
using DRAVEVIO.PCM.PCMInterfaces.SCLDataServerInterfaces.PCMSCLInterfaces;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.SCLHandlerCommon;
using System.IO;
using DRAVEVIO.PCM.Utility;
using System.ComponentModel;
using DRAVEVIO.PCM.Utility.Logging;
using System.Windows.Forms;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher
{
    /// <summary>
    /// Inherits construction and shared state from SCLTypeData_4, including the resourceManager
    /// used for every message here.
    /// </summary>
    public class SCLTypeData_9 : SCLTypeData_4, ISCLTypeData_v9
    {
        #region Constructors

        /// <summary>  Constructor. </summary>
        ///
        /// <param name="nso"> The NavigatorStructureObject for the Object using this SCLHandler. This will be 
        /// an instance of an ACT Type within PCM600</param>
        /// <param name="l_SclDispTempFolders">Keeps track of the folder names to be deleted at the end of SCL generation</param>
        /// <param name="ad_doc">XML doc holding adaptation data</param>
        /// <param name="ad_doc_type_data">XML doc holding type data</param>
        public SCLTypeData_9(IPCMNavigatorStructureObject nso, ref List<string> l_SclDispTempFolders, System.Xml.XmlDocument ad_doc, System.Xml.XmlDocument ad_doc_type_data)
            : base(nso, ref l_SclDispTempFolders, ad_doc, ad_doc_type_data)
        {
        }
        #endregion
        
        #region Methods for all/ifm ACTs

        /// <summary>
        /// This hardware-module overload throws, while the function-block overload further down
        /// returns false.
        /// </summary>
        public bool AllowAutoSAddrGeneration(IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public IConnectableObject GetConnectableObject(IPCMNavigatorStructureObject nso, string sclDataAttribute, string shortAddress)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public string GetDOIDesc(string sPath, IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public List<IAccessPointDefinition> GetDataSetLNDefinitions(IPCMNavigatorStructureObject nso, IHardwareModule hwModule)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public string GetIEDNameBase(IPCMNavigatorStructureObject nsoIED)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        /// <summary>
        /// Returns null, so callers get no LN definitions from this type.
        /// </summary>
        public  List<IAccessPointDefinition> GetLNDefinitions(IPCMNavigatorStructureObject nso, IHardwareModule hwModule)
        {
            return null; 
        }

        public FileInfo GetLNInstanceValSCL(IPCMNavigatorStructureObject nso, IHardwareModule hwModule, FileInfo lnSCLFile)
        {
            return null;
        }

        public string GetSCLDataAttribute(IPCMNavigatorStructureObject nso, IConnectableObject connObject)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public string GetSDIDesc(string sPath, IHardwareModule hwModule, IPCMNavigatorStructureObject nsoHwModule)
        {
            throw new NotSupportedException(resourceManager.GetString("NoRIO600Support"));
        }

        public List<IPCMSCLPrimitiveDAType> GetSCLDataAttributes(IPCMNavigatorStructureObject nso, IConnectableObject connObject)
        {
            // These locals are declared outside the try block so the catch block can still report
            // the signal name, which stays empty if the failure happens before it is resolved.
            List<IPCMSCLPrimitiveDAType> returnList = new List<IPCMSCLPrimitiveDAType>();
            string iec61850SignalName = String.Empty;
            string adjAddress = String.Empty;
            try
            {
                // Null arguments raise exceptions that the catch block below turns into a tool
                // message, so the method still returns an empty list.
                if (nso == null) { throw new ArgumentNullException(); }
                if (connObject == null) { throw new ArgumentNullException(); }
                               
                // The SCLTechnicalKey property serves as the IED name for the SCL data server
                // lookup.
                string iedName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                if (connObject is ISignal)
                {
                    ISignal signal = (ISignal)connObject;
                    // Except for MVGAPC blocks, trailing digits are stripped from the block name
                    // before the lookup, e.g. "ABC12" becomes "ABC". Only the digits at the end
                    // are removed, so "A1B2" becomes "A1B".
                    if (!signal.FBlock.Name.Contains("MVGAPC"))
                    {
                        iec61850SignalName = ConPackUtilitiesRIO.GetIec61850SignalName(nso, new string(signal.FBlock.Name.Reverse().SkipWhile(e => Char.IsDigit(e)).Reverse().ToArray()),
                                                signal.GetTypeDescriptor().InternalTypeName);
                    }
                    else
                    {
                        iec61850SignalName = ConPackUtilitiesRIO.GetIec61850SignalName(nso, signal.FBlock.Name,
                                                signal.GetTypeDescriptor().InternalTypeName);
                    }
                    // The resolved name must have at least four dot-separated parts. The block
                    // instance number is appended to the second part, e.g. "a.b.c.d" with instance
                    // 3 becomes "a.b3.c.d". A name with fewer parts causes an index exception,
                    // which is reported by the catch block.
                    if (!string.IsNullOrEmpty(iec61850SignalName))
                    {
                        var adjName = iec61850SignalName.Split('.');
                        iec61850SignalName = string.Format("{0}.{1}{2}.{3}.{4}", adjName[0], adjName[1], signal.FBlock.InstanceNumber, adjName[2], adjName[3]);
                    }
                }
                else if (connObject is IChannel)
                {
                    IChannel channel = (IChannel)connObject;
                    // Channels use the second dot-separated segment of the module identifier, e.g.
                    // "X.Y.Z" gives "Y".
                    iec61850SignalName = ConPackUtilitiesRIO.GetIec61850SignalName(nso, channel.HWModule.ModuleIdentifier.Split('.')[1],
                                                channel.GetTypeDescriptor().InternalTypeName);
                }
                else
                {
                    // Any other connectable type is rejected with a message that includes the
                    // object's string form.
                    throw new Exception(String.Format("{0} ", resourceManager.GetString("BadConnectableObject")) + connObject);
                }

                // SCLDefinition supplies the LD, LN, DO and DA names used in the lookup chain
                // below.
                SCLDefinition SCLdef = new SCLDefinition(iec61850SignalName);

                IPCMSCLObjects objects = nso.Kernel.GetServiceTool("SCLDataServer") as IPCMSCLObjects;
                // If the SCLDataServer tool is unavailable, the method returns an empty list
                // without reporting anything.
                if (objects != null)
                {
                    // The lookup goes to the server under the IED's "LD0" access point, then walks
                    // LD, LN, DO and DA using the parsed names.
                    IPCMSCLPrimitiveDAType dataAttribute = (IPCMSCLPrimitiveDAType)((IPCMSCLSERVER)objects.GetIED(iedName).GetAccessPoint("LD0").ChildElement)
                                                                .GetLD(SCLdef.LDName).GetLN(SCLdef.LNName).GetData(SCLdef.DOName).GetDataAttribute(SCLdef.DAName);
                    if (dataAttribute != null)
                    {
                        returnList.Add(dataAttribute);
                    }
                    else
                    {
                        throw new Exception(resourceManager.GetString("FailedCreatingPrimitiveDaType"));
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure becomes an Exception-category tool message prefixed with the
                // signal name, and the method then returns whatever is in the list.
                new PCMToolMessage(iec61850SignalName + ": " + e.Message, Category.Exception, string.Empty, nso.Caption);
            }

            return returnList;
        }

        public bool AutoGenerateLNode(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject cdsNso)
        {
            return false;
        }
        
        public IEC61850DataType[] GetAutoConnectTypes(IPCMNavigatorStructureObject nso, string daName, string cdc)
        {
            // Quality ("q") and time ("t") attributes, matched without regard to case, get no
            // auto-connect types. All other attributes allow only BOOLEAN.
            if (daName.Equals("q", StringComparison.InvariantCultureIgnoreCase) ||
                daName.Equals("t", StringComparison.InvariantCultureIgnoreCase))
                return null;
            return new IEC61850DataType[] { IEC61850DataType.BOOLEAN };
        }

        public string GetInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string gooseInfo, string daPath)
        {
            string result = gooseInfo;
            var orderCodeInfo = ConPackUtilitiesRIO.GetOrderCodeVersionInfo(nso);
            // The version strings are compared by System.Version, e.g. "1.7" takes the older
            // branch, while "1.8" or "2.0" take the newer one. A malformed version string throws,
            // and nothing here catches it.
            if (new Version(orderCodeInfo.IED_Version) < new Version(1, 8))
            {
                //IfD is older than 1.8, empty string would lead to direct access scheme for goose subscription, structured DA path not support
                if (daPath.Contains("."))
                {
                    // For older IEDs, gooseInfo is passed on unchanged, and a structured (dotted)
                    // DA path only produces a warning.
                    new PCMToolMessage(Dyn_FIObjectTypeCommon.StructuredDSNotSupported, Category.Warning, "", nso.Caption);
                }
            }
            else
            {
                //otherwise, put daPath into the gooseInfo string
                var infoList = gooseInfo.Split(',');
                // An upper bound of 3 means exactly four comma-separated fields. For example,
                // "a,b,c,d" with daPath "X.stVal" becomes "a,b,X.stVal,d". Any other field count
                // leaves gooseInfo as it is.
                if (infoList.GetUpperBound(0) == 3)
                {
                    // An empty daPath keeps the existing third field.
                    if (!string.IsNullOrEmpty(daPath))
                    {
                        infoList[2] = daPath;
                    }
                    result = string.Join(",", infoList);
                }
            }
            // The final address is built by the three-argument overload, using the possibly
            // rewritten GOOSE info.
            return GetInternalAddress(nso, conn, result);
        }
        
        /// <summary>
        /// This signal-based overload returns null regardless of its inputs.
        /// </summary>
        public string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, IEC61850DataType basicType, string cdc, string daName)
        {
            return null;
        }

        /// <summary>
        /// Unlike the hardware-module overload, this one returns false instead of throwing.
        /// </summary>
        public bool AllowAutoSAddrGeneration(IFunctionBlock Function, IPCMNavigatorStructureObject nsoFunction)
        {
            return false;
        }

        public string GetSampledValueInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string sampledValueInfo, string daPath)
        {
            return null;
        }
        
        public string GetSampledValueInternalAddress(IPCMNavigatorStructureObject nso, IConnectableObject conn, string sampledValueInfo)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Returns null, so this type provides no mini ICD file for any SCL version.
        /// </summary>
        public FileInfo GetMiniICDFile(IPCMNavigatorStructureObject iedNso, SCLVersion version)
        {
            return null;
        }
    }

        
}
