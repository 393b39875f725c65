/*
 * Imports an SCL configuration file (CID or XML) into a navigator structure object of the PCM
 * kernel and reports problems through message boxes instead of exceptions. ImportPreConfiguration
 * reads the object's type and revision into public fields. It then asks GetProtocol for the
 * protocol, found by walking up from the object's counterpart in the IEC 61850 communication
 * structure. It takes the file either from the caller or from a shared open-file dialog, reads the
 * IED name with GetIEDNameFromSCL, and calls ImportFile. ImportFile picks the SCLImport or
 * SCLHandler tool by structure type, relays handler progress through the base class, and
 * re-fetches the object by GUID to restore its IP and match its IED type.
 */
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.SCLHandlerCommon;
using DRAVEVIO.PCM.Utility.Exceptions;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Importer
{
    /// <summary>
    /// Handler progress events are forwarded to the base class's OnReportProgressEvent only while
    /// an IEC 60870-5-103 style import through the versioned SCL handler is running.
    /// </summary>
    public class Import : ProgressReportingDispatcher
    {
        /// <summary>
        /// Every dialog title and message in this class is looked up here by key, so a missing key
        /// yields a null text rather than an exception.
        /// </summary>
        private ResourceManager resourceManager;
        private const string PATH_COMMUNICATION_DESCRIPTION = "Communication";
        private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
        public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
        public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";
        private const string SCL_VERSION = "2.0";
        private const string PATH_PARAMETER_DESCRIPTION = "Parameters";
        public const string PARAMETER_DESCRIPTIONS_PROPERTY = "ParameterDescriptionFiles";
        /// <summary>
        /// Set from the object's IEDType and RevisionRIO properties at the start of each
        /// ImportPreConfiguration call; when reading throws, whichever was not yet read keeps its
        /// previous value, which is empty on a new instance.
        /// </summary>
        public string iedType = "";
        public string iedRevision = "";
        /// <summary>
        /// A single dialog instance is reused by every call, so state the code does not reset, such
        /// as the last chosen file name, carries over between imports.
        /// </summary>
        private OpenFileDialog openDlg = new OpenFileDialog();
        public Import()
        {
            // The base name must match the embedded resource of this assembly; GetString on this
            // manager supplies all localized texts used below.
            resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Dyn_ConPackUtilities",
                                                     Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Supports Migration of INC IED's using SCD file or CID File
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="showWizard"></param>
        /// <param name="importClick"></param>
        /// <param name="fileName"></param>
        public void ImportPreConfiguration(IPCMNavigatorStructureObject nso, bool showWizard, bool importClick, string fileName)
        {
            ArrayList fileList = new ArrayList();
            ArrayList filesCollection = new ArrayList();
            string protocol = "";
            openDlg.Title = resourceManager.GetString("import");
            openDlg.RestoreDirectory = true;
            openDlg.FilterIndex = 0;
            openDlg.DefaultExt = ".CID";

            // GetProtocol returns "IEC61850" when the object has no counterpart in the IEC 61850
            // structure or the lookup throws, and returns "" when no ancestor carries a
            // ProtocolName property.
            protocol = GetProtocol(nso);
            // A failure to read either property is only shown to the user; the import goes on with
            // the earlier iedType and iedRevision values.
            try
            {
                iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
                iedRevision = nso.Dso.GetPropertyValue("RevisionRIO").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex),
                                resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // StartsWith accepts any protocol name that begins with IEC61850; a non-empty protocol
            // matching neither branch below ends the call without importing anything.
            if (protocol.StartsWith("IEC61850"))
            {
                openDlg.Filter = "IED Configuration files (*.cid)|*.cid|XML files (*.xml)|*.xml";
                // When the caller supplies a file name, no dialog is shown and no extension check
                // is made, so any readable SCL file is passed straight to ImportFile.
                if (!String.IsNullOrEmpty(fileName))
                {
                    // hot import
                    //  This subroutine will return the IEDName from the CID file 
                    //  which is used to know the IED Name inside of the CID
                    string iedName = "";
                    iedName = GetIEDNameFromSCL(fileName);
                    bool isImportSucceeded = false;
                    isImportSucceeded = ImportFile(nso, iedName, fileName);
                }
                else if (openDlg.ShowDialog() == DialogResult.OK)
                {
                    // Extensions are compared after ToUpper, so "plant.Cid" and "plant.XML" both
                    // pass; a name without an extension yields "" and is rejected with a message.
                    if (!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID") && !Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML"))
                    {
                        MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID") || Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML"))
                    {
                        string iedName = "";
                        // This subroutine will return the IEDName from the CID file 
                        // which is used to know the IED Name inside of the CID
                        iedName = GetIEDNameFromSCL(openDlg.FileName);
                        bool isImportSucceeded = false;
                        isImportSucceeded = ImportFile(nso, iedName, openDlg.FileName);
                        if (isImportSucceeded)
                        {
                        }
                    }
                    else
                    {
                        // other cases
                    }
                }
                else
                {
                    // Cancel Button clicked
                    return;
                }
            }
            else if (protocol == "")
            {
                // With no protocol found, the user must confirm with Yes before any file is
                // chosen; any other answer ends the call.
                DialogResult dr =
                        MessageBox.Show(resourceManager.GetString("noLinkedCommObj") + "\n\n" + resourceManager.GetString("AreYouSure"), nso.Caption + " - " + resourceManager.GetString("import"),
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr != DialogResult.Yes)
                {
                    return;
                }
                // This branch offers only CID files; XML files are rejected by the check below
                // even when typed in by hand.
                openDlg.Filter = string.Format("{0}",Dyn_ConPackUtilities.IedConfFiles) + " (*.cid)|*.cid";
                if (openDlg.ShowDialog() == DialogResult.OK)
                {
                    // A rejected extension ends the call after the message, so the CID branch
                    // below is reached only for a .cid file.
                    if (!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
                    {
                        MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    if (Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
                    {
                        string iedName = "";
                        // This subroutine will return the IEDName from the CID file 
                        // which is used to know the IED Name inside of the CID
                        iedName = GetIEDNameFromSCL(openDlg.FileName);
                        ImportFile(nso, iedName, openDlg.FileName);
                    }
                    else
                    {
                        // other cases
                    }
                }
                else
                {
                    // Cancel Button clicked
                    return;
                }
            }
        }

        /// <summary>
        /// Actual import handling for various protocols (e.g. IEC61850, Modbus, DNP3)
        /// </summary>
        /// <param name="nso"></param>
        /// <param name="iedName"></param>
        /// <param name="sclFileName"></param>
        private bool ImportFile(IPCMNavigatorStructureObject nso, string iedName, string sclFileName)
        {
            // Despite its name, this is the success flag and the return value: it starts true and
            // is cleared only when an import tool throws.
            bool error = true;
            // Records whether the versioned SCL handler was available, so that the older handler
            // interface is tried only when it was not.
            bool is2Flag = false;
            DataStructureType originalDSOType;
            Guid guidOfCurrentNSO;

            IPCMKernel kernel = null;
            string origiIP = "";
            // An empty IED name, for example from a file with no IED element or one that cannot be
            // read, cancels before any tool is asked for.
            if (iedName == string.Empty)
            {
                MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("iedNameEmpty"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                try
                {
                    if (nso.Dso.HasProperty("IEDType")) nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));
                    // The IP is saved before the import so it can be written back to the
                    // re-fetched object afterwards; an exception here is shown but does not stop
                    // the import.
                    if (nso.Dso.HasProperty("IP")) origiIP = nso.Dso.GetPropertyValue("IP").ToString();
                }
                catch ( Exception exc )
                {
                    MessageBox.Show(Helper.GetInnerErrors(exc), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // GUID, kernel and structure type are captured first, because afterwards the
                // object is looked up again in its structure by these values rather than used
                // through the old reference.
                guidOfCurrentNSO = nso.GuidValue;
                kernel = nso.Kernel;
                originalDSOType = nso.StructureType;

                // IEC 61850 structures use the SCLImport tool, IEC 103 structures use the SCL
                // handler, and any other structure type skips both and goes straight to the
                // post-processing below with the flag still true.
                if (nso.StructureType == DataStructureType.IEC61850Communication)
                {
                    ISCLImport iSCLimport = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");

                    if (iSCLimport == null)
                    {
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclImportToolNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    try
                    {
                        // SCD: remove the SubNetworks from the navigator 
                        ConPackUtilitiesRIO.RemoveSubNetworks(nso, sclFileName);

                        //This part is a workaround until HW 74109 is done
                        if (string.Compare(nso.Kernel.ProductID, "COM600", true) == 0)
                        {
                            string ldname = "LD0";
                            // For Non-Standard modelled COM IEDs like GW100 or GMC300 the LD is AP1
                            ldname = "AP1";
                            iSCLimport.Import(sclFileName, iedName, nso, false, ldname);
                        }
                        else
                        {
                            iSCLimport.Import(sclFileName, iedName, nso);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed import is reported and only clears the flag, so the method
                        // still returns normally with false.
                        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        error = false;
                    }
                }
                else if (nso.StructureType == DataStructureType.IEC103113Communication)
                {
                    // SCD: remove SubNetworks from the navigator                     
                    ConPackUtilitiesRIO.RemoveSubNetworks(nso, sclFileName);

                    // The as-cast yields null when the tool is missing or does not implement the
                    // versioned interface, which sends control to the older interface below.
                    IPCMSCLHandler_v11 sclHandler = nso.Kernel.GetToolDescriptorInstance("SCLHandler") as IPCMSCLHandler_v11;
                    is2Flag = sclHandler != null;

                    if (sclHandler != null)
                    {
                        // Options ask for a mixed import, technical keys only in the time index,
                        // and use of catalogue object types when present.
                        SCLImportOptions sclOptions = new SCLImportOptions(enumImportType.Mixed, enumTechKeyDesignation.OnlyInTimeIndex, enumObjectTypeHandling.UseCatalogIfPresent);
                        // The handler is attached only for the import call and detached
                        // afterwards, so repeated imports do not stack handlers.
                        sclHandler.SCLImportProgressEvent += HandleSCLImportProgressEvent;

                        try
                        {
                            sclHandler.ImportSCL(nso, sclFileName, sclOptions);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex),
                                            resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            error = false;
                        }

                        // The handler is detached after the try/catch, so it is removed both after
                        // a successful and after a failed import.
                        sclHandler.SCLImportProgressEvent -= HandleSCLImportProgressEvent;
                    }
                    if (!is2Flag)
                    {
                        // A direct cast is used here, so a tool object that does not implement
                        // IPCMSCLHandler throws InvalidCastException outside the try below.
                        IPCMSCLHandler SCLHandlerTool = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
                        if (SCLHandlerTool == null)
                        {
                            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        try
                        {
                            // The process-wide current directory is switched to the application
                            // base directory before the older handler runs and is not restored
                            // afterwards.
                            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                            SCLHandlerTool.ImportSCL(nso, sclFileName);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(ex),
                                            resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            error = false;
                        }
                    }
                }

                // Post-processing runs only after a successful import, or when the structure type
                // matched neither tool branch.
                if (error == true)
                {
                    object sclIEDType = null;
                    // The object is looked up again by the saved structure type and GUID; if it is
                    // no longer present or has no data object, the method ends with false.
                    IPCMNavigatorStructureObject currentNSO = kernel.Navigator.GetStructure(originalDSOType).GetObject(guidOfCurrentNSO);
                    if (currentNSO == null || currentNSO.Dso == null)
                    {
                        // The PCMToolException is created with the Error category, and the method
                        // returns false without touching the re-fetched object.
                        new PCMToolException(resourceManager.GetString("incompleteNso"), Utility.Logging.Category.Error);
                        return false;
                    }
                    if (currentNSO != null)
                    {
                        // Restore the IP-Address of the original NSO
                        try
                        {
                            // The saved IP is written back only when one was read and the new
                            // object has an IP property; any exception here is ignored.
                            if (!String.IsNullOrEmpty(origiIP) && currentNSO.Dso.HasProperty("IP")) currentNSO.Dso.SetPropertyValue("IP", origiIP);
                        }
                        catch
                        {
                        }

                    }

                    // The SCLIedType property of the re-fetched object takes precedence; only when
                    // it is missing is the type attribute of the file's first IED element read.
                    if (currentNSO.Dso != null && currentNSO.Dso.HasProperty("SCLIedType"))
                    {
                        sclIEDType = currentNSO.Dso.GetPropertyValue("SCLIedType");
                    }
                    else
                    {
                        sclIEDType = GetIEDTypeFromSCL(sclFileName);
                    }

                    object iedtype = null;
                    bool foundFlag = false;
                    try
                    {
                        IPropertyDescriptorBroker descriptionBroker = (IPropertyDescriptorBroker)nso.PCMObjectType;
                        IPropertyDescriptor descriptor = descriptionBroker.GetDescriptor();
                        // Names of the descriptor's type enum are compared ignoring case, so an
                        // SCL type "abc" matches a member named "ABC"; the first match is parsed
                        // and the loop stops.
                        foreach (string eName in Enum.GetNames(descriptor.GetTypeEnum()))
                        {
                            if (eName.ToUpper().Equals(sclIEDType.ToString().ToUpper()))
                            {
                                iedtype = Enum.Parse(descriptor.GetTypeEnum(), eName, true);
                                foundFlag = true;
                                break;
                            }
                        }
                    }
                    catch ( Exception ex )
                    {
                        // A null sclIEDType, or a descriptor that cannot be obtained, makes this
                        // block throw; the exception is only logged at Debug level and foundFlag
                        // stays false.
                        new PCMToolException( "Finding of right IEDType failed. Stack: "+ex.StackTrace, Utility.Logging.Category.Debug );
                    }

                    try
                    {
                        // The non-short-circuit & evaluates both operands; when no enum member
                        // matched, the invalid SCL type is recorded at Info level.
                        if ( ( currentNSO.Dso != null ) & foundFlag )
                        {
                        }
                        else
                        {
                            new PCMToolException(resourceManager.GetString("sclIedTypeNotValid") + ": " + sclIEDType.ToString(), Utility.Logging.Category.Info);
                        }

                    }
                    catch ( Exception ex )
                    {
                        new PCMToolException( "Setting IEDType from sclIEDType failed. Stack: " + ex.StackTrace, Utility.Logging.Category.Debug );
                    }
                }
                // True means the import tool did not throw, even if the IED type could not be
                // matched.
                return error;
            }
        }

        /// <summary>
        /// Relays the handler's step count and maximum to the base class's progress reporting
        /// unchanged.
        /// </summary>
        private void HandleSCLImportProgressEvent(object sender, SCLProgressEventArgs e)
        {
            OnReportProgressEvent(e.CurrentStep, e.MaxSteps);
        }

        /// <summary>
        /// Finds the protocol by climbing from the object's node in the IEC 61850 communication
        /// structure towards the root and taking the first ProtocolName property found.
        /// </summary>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject lpcmDso = null;
            string lprotocol = "";

            // When another structure is active, the IEC 61850 structure is found among all
            // structures and the node sharing this data object is used as the start.
            if (!nso.Kernel.Navigator.ActiveStructure.Equals(DataStructureType.IEC61850Communication))
            {

                IPCMNavigatorStructure[] arrayStruct = nso.Kernel.Navigator.GetStructures();
                IPCMNavigatorStructure struc850Type = null;

                foreach (IPCMNavigatorStructure strucCheck in arrayStruct)
                {
                    if (strucCheck.StructureType.Equals(DataStructureType.IEC61850Communication))
                    {
                        struc850Type = strucCheck;
                        break;
                    }
                }
                try
                {
                    // If the data object is not part of the IEC 61850 structure, or anything here
                    // throws, for example because that structure was not found, the result is
                    // "IEC61850".
                    if (((DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DataStructureType.IEC61850Communication))
                    {
                        lpcmDso = struc850Type.GetObject(nso.Dso);
                    }
                    else
                        return "IEC61850";
                }
                catch
                {
                    return "IEC61850";
                }
            }
            else
                lpcmDso = nso;

            // The climb stops with "" at a null parent or at an Instance-type data object, and
            // stops with a value at the first ProtocolName property.
            while (true)
            {
                if (lpcmDso == null)
                {
                    break;
                }
                if (lpcmDso.Dso.DataStructureObjectType.Equals(DataStructureObjectType.Instance))
                {
                    break;
                }
                if (lpcmDso.Dso.HasProperty("ProtocolName"))
                {
                    lprotocol = (string)lpcmDso.Dso.GetPropertyValue("ProtocolName");
                    break;
                }
                lpcmDso = lpcmDso.GetParent();
            }
            return lprotocol;
        }

        /// <summary>
        /// Reads forward only until the first element named IED that has attributes and returns its
        /// name attribute; GetAttribute gives null when that attribute is absent.
        /// </summary>
        private string GetIEDNameFromSCL(string filePath)
        {
            System.Xml.XmlTextReader xReader = new System.Xml.XmlTextReader(filePath);
            string ret = "";

            try
            {
                while (xReader.Read())
                {
                    // End tags have the same local name but no attributes, so only a start tag
                    // with attributes ends the scan.
                    if (xReader.LocalName == "IED")
                    {
                        if (xReader.HasAttributes)
                        {
                            ret = xReader.GetAttribute("name");
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            //Close the XML Reader
            xReader.Close();
            // Read errors are swallowed, so a malformed file returns whatever was found before the
            // error, or "" if nothing was found.
            return ret;
        }

        /// <summary>
        /// Same forward scan as the name lookup, returning the type attribute of the first IED
        /// element that has attributes, or "" when none is found or reading fails.
        /// </summary>
        private string GetIEDTypeFromSCL(string filePath)
        {
            System.Xml.XmlTextReader xReader = new System.Xml.XmlTextReader(filePath);
            string ret = "";

            try
            {
                while (xReader.Read())
                {
                    if (xReader.LocalName == "IED")
                    {
                        if (xReader.HasAttributes)
                        {
                            ret = xReader.GetAttribute("type");
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            //Close the XML Reader
            xReader.Close();
            return ret;
        }


        // This function returns the root
        // directory of the Conpack path 
        private string GetConPackRootDirectory()
        {
            string fileRootPath = "";

            fileRootPath = Path.GetDirectoryName(GetType().Assembly.Location);

            if (String.Compare(Directory.GetParent(fileRootPath).Name, "PCMFrame",true ) == 0)
                fileRootPath = Directory.GetParent(fileRootPath).Parent.FullName;
            return fileRootPath;
        }

        // This function has to return the supportive SCL version for copy functionality
        // of the PCM Tool
        private string GetSupportedSCLShemaVersion()
        {
            string fileRootPath = "";
            fileRootPath = Path.GetDirectoryName(GetType().Assembly.Location);

            if (String.Compare(Directory.GetParent(fileRootPath).Name, "PCMFrame", true) == 0)
                return "2003";
            return "2003";
        }

       
    }
}
