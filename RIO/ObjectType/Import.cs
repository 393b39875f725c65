using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Resources;
using System.Reflection;
using System.Drawing.Design;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.RIO.PropertyDefinitions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType
{
  public class Import
  {
    private ResourceManager resourceManager;
    public const string APPLICATION_FUNCTIONS_PROPERTY = "ApplicationFunctions";
    public const string FI_OBJECTTYPE_PROPERTY_TABLE = "FiObjectType";
    private const string SCL_VERSION = "2.0";
    private const string PATH_PARAMETER_DESCRIPTION = "Parameters";
    public const string PARAMETER_DESCRIPTIONS_PROPERTY = "ParameterDescriptionFiles";

    private string    PATH_COMMUNICATION_DESCRIPTION         = Dyn_ObjectType.Communication;
    private string    PATH_SYSTEMFUNCTION_DESCRIPTION         = Dyn_ObjectType.SysFunc;

    public String iedType = "";
    public String iedRevision = "";

    private OpenFileDialog openDlg = new OpenFileDialog();

    public Import()
    {
      resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.ObjectType.Dyn_ObjectType", Assembly.GetExecutingAssembly());
    }

    /// <summary>
    /// Executing the import of already pre configured data
    /// </summary>
    /// <param name="nso">Currect NSO</param>
    /// <param name="showWizard">Is another wizard already on the screen?</param>
    /// <param name="importClick">Is this method executed because of import function?</param>
    public void ImportPreConfiguration(IPCMNavigatorStructureObject nso, bool showWizard, bool importClick, string fileName)
    {
      ArrayList exceptions = new ArrayList();
      ArrayList warnings   = new ArrayList();

      String protocol = "";

      openDlg.Title = resourceManager.GetString("import");
      openDlg.RestoreDirectory = true;
      openDlg.FilterIndex = 0;
      openDlg.DefaultExt = ".CID";

      protocol = GetProtocol(nso);
      try
      {
        // Get IEDType and IED revision
        iedType = nso.Dso.GetPropertyValue("IEDType").ToString();
        iedRevision = nso.Dso.GetPropertyValue("RevisionRIO").ToString();
      }
      catch(Exception ex)
      {
        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" +
          Helper.GetInnerErrors(ex), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      // Any protocol starting with IEC61850 allows .cid and .xml files. An explicit file name
      // skips the dialog and the extension check.
      if (protocol.StartsWith("IEC61850"))
      {
        openDlg.Filter = resourceManager.GetString("IedConfFiles") + "(*.cid)|*.cid|XML files (*.xml)|*.xml";

        if(!String.IsNullOrEmpty(fileName))
        {
          string curIEDName = "";
          curIEDName = GetIEDNameFromSCL(fileName);

          bool result = false;
          result = ImportFile(nso, curIEDName, fileName);
        }
        else if (openDlg.ShowDialog() == DialogResult.OK)
        {
          if (!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID") && !Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML"))
          {
            MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          else if (Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID") || Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML"))
          {
            string curIEDName = "";
            curIEDName = GetIEDNameFromSCL(openDlg.FileName);

            bool result = false;


            result = ImportFile(nso, curIEDName, openDlg.FileName);

          }
          else
          {
          }
        }
      }
      else if (protocol == "")
      {
        DialogResult dr =
          MessageBox.Show(resourceManager.GetString("noLinkedCommObj") + "\n\n" +
          resourceManager.GetString("AreYouSure"),
          nso.Caption + " - " + resourceManager.GetString("import"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

        if (dr != DialogResult.Yes)
        {
          return;
        }

        openDlg.Filter = resourceManager.GetString("IedConfFiles") + "(*.cid)|*.cid";

        if (openDlg.ShowDialog() == DialogResult.OK)
        {
          if (!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
          {
            MessageBox.Show(resourceManager.GetString("selectedFileNotValid") + "\n\n" + openDlg.FileName, resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }

          if (Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
          {
            string curIEDName = "";
            curIEDName = GetIEDNameFromSCL(openDlg.FileName);

            bool result = false;

            result = ImportFile(nso, curIEDName, openDlg.FileName);
          }
          else
          {
          }
        }
      }
    }
    /// <summary>
    /// Import of basic configuration information.
    /// </summary>
    /// <param name="nso">Currect NSO</param>
    /// <param name="iedName">SCL IED name</param>
    /// <returns>True or false depending on success.</returns>
    private bool ImportFile(IPCMNavigatorStructureObject nso, string iedName, string sclFileName)
    {
      bool result = true;
      bool hasImported = false;

      // get some parameters from nso before import
      Guid nsoGuidValue;
      IPCMKernel nsoKernel = null;
      string ip = "";
      DataStructureType structureType;

      // An empty IED name means no IED element with attributes was found or the file could not be
      // read; the import tools key on this name, so the import stops here before anything on the
      // object is changed.
      if (iedName == "")
      {
        MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("iedNameEmpty"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      try
      {
        // dirty trick to get SCL importer to handle properly multiple PropertyLists
        // set the compatibility references in the old PL to the new PL object
        if (nso.Dso.HasProperty("IEDType"))
          nso.Dso.SetPropertyValue("IEDType", nso.Dso.GetPropertyValue("IEDType"));
        if (nso.Dso.HasProperty("IP"))
          ip = nso.Dso.GetPropertyValue("IP").ToString();
      }
      catch (Exception err)
      {
        MessageBox.Show(Helper.GetInnerErrors(err), resourceManager.GetString("import"),
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      // get some parameters from nso before import
      nsoGuidValue = nso.GuidValue;
      nsoKernel = nso.Kernel;
      structureType = nso.StructureType;

      // do the import
      if (nso.StructureType == DataStructureType.NetworkObject) // SCL-RIO Import
      {
        // Network objects go through the SCL import tool. Application function logic objects go
        // through the SCL handler below. Any other structure type skips both imports and still
        // runs the checks after them.
        ISCLImport sclTool = (ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
        if (sclTool == null)
        {
          MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclImportToolNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }

        try
        {
          // Sub-networks tied to this file are removed before the import so that the tool works on
          // the object without them.
          ConPackUtilitiesRIO.RemoveSubNetworks(nso, sclFileName);

          // Only for the product id COM600, compared case-insensitively, is the extended overload
          // used. It passes the update flag and a default logical device name for files that carry
          // none.
          if (string.Compare(nso.Kernel.ProductID, "COM600", true) == 0)
          {
            sclTool.Import(sclFileName, iedName, nso, false, "LD0");    // true = update, LD0 = default LDName(Applies only in the case of IEC 61850-6 Edition 1)
          }
          else
          {
            sclTool.Import(sclFileName, iedName, nso);    // no SCLImportOptions on purpose
          }
        }
        catch (Exception err)
        {
          MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(err), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
          result = false;
        }
      }
      else if (nso.StructureType == DataStructureType.ApplicationFunctionLogic) // Signal Configurator Import
      {
        ConPackUtilitiesRIO.RemoveSubNetworks(nso, sclFileName);

        // Import the mapping table using SCLHandler tool
        try
        {

          #region   (Initialize arguments)

          // Variable arguments
          // This is from SCLHandlerCommon.dll.
          Object sclParam = null;

          Object importType = null;
          Object objHandling = null;
          Object sclHandler = null;

          // The SCL handler options are built through reflection from an assembly loaded by
          // partial name. If the assembly, an enum type, a field or the constructor cannot be
          // resolved, the outer catch clears hasImported and the typed interface call below is
          // used instead.
          Assembly SCLHandlerCommon = System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");

          Type eIT = SCLHandlerCommon.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
          Type eOTH = SCLHandlerCommon.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
          Type eSCLHandler = SCLHandlerCommon.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

          // Set enum values
          if (eIT.IsEnum)
          {
            // For a static enum field the object passed to GetValue is ignored. The string only
            // mirrors the field name.
            importType = eIT.GetField("Update").GetValue("Update");
          }

          if (eOTH.IsEnum)
          {
            objHandling = eOTH.GetField("DontImportUnknown").GetValue("DontImportUnknown");
          }
          if (eSCLHandler.IsEnum)
          {
            sclHandler = eSCLHandler.GetField("UseSCLNames").GetValue("UseSCLNames");
          }

          // Create SCLImportOptions
          object[] parameters = { importType, sclHandler, objHandling, null, false, false };

          sclParam = SCLHandlerCommon.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions", true, BindingFlags.Default, null, parameters, null, null);

          #endregion

          // Get toolDescriptorInstance with nso
          object SCLHandlerTool = nso.Kernel.GetToolDescriptorInstance("SCLHandler");
          if (SCLHandlerTool == null)
          {
            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
          }

          try
          {
            // Specify current path to mapping file directory
            Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);

            SCLHandlerTool.GetType().InvokeMember("ImportSCL", BindingFlags.InvokeMethod, null, SCLHandlerTool, new object[] { nso, sclFileName, sclParam });
          }
          catch (Exception err)
          {
            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(err), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            result = false;

            // A failure inside the tool itself returns at once. It does not go on to the typed
            // call, because that call could repeat a partly applied import.
            return false;
          }
          hasImported = true;
        }
        catch
        {
          hasImported = false;
        }

        // This path runs only when the reflective setup failed. The handler is then called through
        // its interface without any import options.
        if (!hasImported)
        {
          IPCMSCLHandler SCLHandlerTool = (IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
          if (SCLHandlerTool == null)
          {
            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + resourceManager.GetString("sclHandlerNotFound"), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
          }

          try
          {
            // Specify current path to mapping file directory
            Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);

            SCLHandlerTool.ImportSCL(nso, sclFileName);
          }
          catch (Exception err)
          {
            MessageBox.Show(resourceManager.GetString("operationWasCanceled") + "\n\n" + Helper.GetInnerErrors(err), resourceManager.GetString("import"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            result = false;
          }
        }
      }

      // some sanity checks and backup recover
      if (result)
      {
        object sclIEDType = null;
      
        // Get the actual nso that might have changed during the import (removed => new nso)
        IPCMNavigatorStructureObject actualNso = nsoKernel.Navigator.GetStructure(structureType).GetObject(nsoGuidValue);
        if (actualNso == null || actualNso.Dso == null)
        {
          // An exception object is built here but never thrown. The method only returns false.
          ApplicationException aex = new PCMToolException(resourceManager.GetString("incompleteNso"), Category.PCMToolWarning);
          return false;
        }

        // restore IP address if the nso.Dso has IP address property
        if (actualNso != null)
        {
          try
          {
            // The IP address read before the import is written back only if it was not empty and
            // the new object still has an IP property. Any failure while writing it is ignored.
            if (!string.IsNullOrEmpty(ip) && actualNso.Dso.HasProperty("IP"))
              actualNso.Dso.SetPropertyValue("IP", ip);
          }
          catch
          {
          }
        }

        // An SCLIedType property already on the object takes precedence. Only when it is missing
        // is the type attribute read from the SCL file.
        if (actualNso.Dso != null && actualNso.Dso.HasProperty("SCLIedType"))
        {
          // first look if IEDType object already has SCLIedType property and use it
          sclIEDType = actualNso.Dso.GetPropertyValue("SCLIedType");
        }
        else
        {
          // else, force read SCL IEDType from the original SCL file (new equipments)
          sclIEDType = GetIEDTypeFromSCL(sclFileName);
        }

        // try to find the right RIO600 type
        object match = null;
        bool foundMatch = false;
        try
        {
          // The match against the RIO600Type names ignores case. For example, an SCL type "rio600"
          // would match a member named RIO600. If sclIEDType is null, ToString throws and the
          // catch leaves foundMatch false.
          foreach (string item in Enum.GetNames(typeof(PropertyDescriptorsRIO.RIO600Type)))
          {
            if (item.ToUpper().Equals(sclIEDType.ToString().ToUpper()))
            {
              match = Enum.Parse(typeof(PropertyDescriptorsRIO.RIO600Type), item, true);
              foundMatch = true;
              break;
            }
          }
        }
        catch(Exception err)
        {
          DRAVEVIO.PCM.Utility.Exceptions.PCMToolException errNew = new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Finding of right IEDType failed. Stack: " + err.StackTrace, DRAVEVIO.PCM.Utility.Logging.Category.PCMToolError);
        }

        try
        {
          // Both operands are always evaluated because of the non-short-circuit &. When there is
          // no match, an exception object is built but not thrown, so the result stays true.
          if (!(actualNso.Dso != null & foundMatch))
          {
            ApplicationException aex = new PCMToolException(resourceManager.GetString("sclIedTypeNotValid") + ": " + sclIEDType.ToString(), Category.PCMToolStatus);
          }
        }
        catch (Exception err)
        {
          DRAVEVIO.PCM.Utility.Exceptions.PCMToolException errNew = new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Setting IEDType from sclIEDType failed. Stack: " + err.StackTrace, DRAVEVIO.PCM.Utility.Logging.Category.PCMToolError);
        }
      }
      return result;
    }

    /// <summary>
    /// Get the protocol off the IED.
    /// </summary>
    /// <param name="nso">Current IED</param>
    /// <returns>The used protocol</returns>
    private string GetProtocol(IPCMNavigatorStructureObject nso)
    {
      IPCMNavigatorStructureObject search = null;
      string protocol = "";

      //Select network Management
      if (!nso.Kernel.Navigator.ActiveStructure.StructureType.Equals(DataStructureType.NetworkObject))
      {
        IPCMNavigatorStructure[] structureArray = nso.Kernel.Navigator.GetStructures();
        IPCMNavigatorStructure structure = null;
        foreach (IPCMNavigatorStructure structureItem in structureArray)
        {
          if (structureItem.StructureType.Equals(DataStructureType.NetworkObject))
          {
            structure = structureItem;
            break;
          }
        }

        //Try to get network object
        try
        {
          if (((ArrayList)((DataStructureObject)nso.Dso).DataStructureTypeCollection).Contains(DataStructureType.NetworkObject))
          {
            search = structure.GetObject(nso.Dso);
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
        search = nso;

      // Look for protocol
      while (true)
      {
        if (search == null)
        {
          break;
        }

        if (search.Dso.DataStructureObjectType.Equals(DataStructureObjectType.RootObject))
        {
          break;
        }

        if (search.Dso.HasProperty("ProtocolName"))
        {
          protocol = (string)search.Dso.GetPropertyValue("ProtocolName");
          break;
        }

        search = search.GetParent();
      }

      return protocol;
    }

    /// <summary>
    /// Get the name of the IED from the SCL file.
    /// </summary>
    /// <param name="filePath">Name of SCL file</param>
    /// <returns>IED name</returns>
    private string GetIEDNameFromSCL(string filePath)
    {
      XmlTextReader xmlReader = new XmlTextReader(filePath);
      // With the resolver set to null, external entities and DTDs referenced by the file are not
      // fetched.
      xmlReader.XmlResolver = null;
      string iedName = "";

      try
      {
        while (xmlReader.Read())
        {
          // Only the first IED element that has attributes is used. Elements without attributes
          // are skipped, and later IEDs in the file are ignored.
          if (xmlReader.LocalName == "IED")
          {
            if (xmlReader.HasAttributes)
            {
              iedName = xmlReader.GetAttribute("name");
              break;
            }
          }
        }
      }
      catch { } // Ignore exceptions
      xmlReader.Close();
      return iedName;
    }

    /// <summary>
    /// Get IEDType from the SCL file.
    /// The IEDType is encapsulated within the IED as attribute,
    /// this attribute is located after the name attribute.
    /// </summary>
    /// <param name="filePath">Name of the SCL file.</param>
    /// <returns>IED Type</returns>
    private string GetIEDTypeFromSCL(string filePath)
    {
      XmlTextReader xmlReader = new XmlTextReader(filePath);
      xmlReader.XmlResolver = null;
      string iedType = "";

      try
      {
        while (xmlReader.Read())
        {
          if (xmlReader.LocalName == "IED")
          {
            if (xmlReader.HasAttributes)
            {
              // The type attribute is looked up by name, so the order of the attributes on the
              // element does not matter. If the attribute is missing, this returns null and not an
              // empty string.
              iedType = xmlReader.GetAttribute("type"); // Get IEDType in the next attribute following IED attribute "name"
              break;
            }
          }
        }
      }
      catch  { } // Ignore exceptions

      xmlReader.Close();
      return iedType;
    }

    /// <summary>
    /// Get the ConPackRootDirectory.
    /// </summary>
    /// <returns>The directory path.</returns>
    private string GetConPackRootDirectory()
    {
      string rootDirectory = "";
      rootDirectory = Path.GetDirectoryName(this.GetType().Assembly.Location);
      // When the assembly sits in a folder whose parent is named PCMFrame, the root is taken two
      // levels above the assembly folder.
      if (string.Compare(System.IO.Directory.GetParent(rootDirectory).Name, "PCMFrame", true) == 0)
        rootDirectory = System.IO.Directory.GetParent(rootDirectory).Parent.FullName;

      return rootDirectory;
    }

    /// <summary>
    /// Get the supported SCL schema version to be used during the SCL Import
    /// </summary>
    /// <returns></returns>
    private string GetSupportedSCLShemaVersion()
    {
      string schemaVersion = "";
      schemaVersion = Path.GetDirectoryName(this.GetType().Assembly.Location);
      // Both branches return the same schema version.
      if (string.Compare(System.IO.Directory.GetParent(schemaVersion).Name, "PCMFrame", true) == 0)
        return "2003";
      else
        return "2003";
    }
   }

  /// <summary>
  /// Class used to represent one enumerated value
  /// </summary>
  [Serializable]
  // Tell the framework the kinds of editors and converters to use with this class
  [Editor(typeof(SingleChoiceEditor), typeof(UITypeEditor)), 
  TypeConverterAttribute(typeof(SingleChoiceConverter))]
  public class EnumeratedValue
  {
    /// <summary>
    /// A description for the value
    /// </summary>
    public string Description;

    /// <summary>
    /// An enumerated value
    /// </summary>
    public object Value;
    
    /// <summary>
    /// Create an enumerated value instance
    /// </summary>
    public EnumeratedValue()
    {
    }

    /// <summary>
    /// Create an enumerated value instance and set its description and value
    /// </summary>
    /// <param name="description">Description</param>
    /// <param name="value">Enumerated value</param>
    public EnumeratedValue(string description, object value)
    {
      Description = description;
      Value = value;
    }
    
    /// <summary>
    /// The to string method returns the value instead of the internal type name
    /// </summary>
    /// <returns>The value as string</returns>
    public override string ToString()
    {
      // This throws if Value is null.
      return Value.ToString();
    }
  }

  /// <summary>
  /// Implements strongly typed collection of enumerated values
  /// </summary>
  public class EnumeratedValueList : ICollection
  {
    /// <summary>
    /// The internal collection
    /// </summary>
    ArrayList arrayList = new ArrayList();

    /// <summary>
    /// Add a value and its description
    /// </summary>
    /// <param name="description">The description</param>
    /// <param name="value">The value</param>
    public void Add(string description, object value)
    {
      arrayList.Add(new EnumeratedValue(description, value));
    }


    /// <summary>
    /// Return an enumerated value at a certain index
    /// </summary>
    public EnumeratedValue this[int index]
    {
      get 
      { 
        return (EnumeratedValue)(arrayList[index]); 
      }
    }

    /// <summary>
    /// Return an enumerated value corresponding to the given value; if not found null is returned
    /// </summary>
    public EnumeratedValue this[object value]
    {
      get
      {
        foreach (EnumeratedValue item in arrayList)
        {
          // The first entry whose value equals the argument wins, so duplicate values hide later
          // entries. An entry with a null Value throws here.
          if (item.Value.Equals(value))
            return item;
        }
        
        return null;
      }
    }
    
    /// <summary>
    /// Return a description at a certain index
    /// </summary>
    /// <param name="index">The index</param>
    /// <returns>The description of the value at the provided index</returns>
    public string GetDescription(int index)
    {
      return this[index].Description;
    }

    /// <summary>
    /// Return a value at a certain index
    /// </summary>
    /// <param name="index">The index</param>
    /// <returns>The value at the provided index</returns>
    public object GetValue(int index)
    {
      return this[index].Value;
    }

    /// <summary>
    /// The enumerator for this strongly typed collection. 
    /// </summary>
    class Enumerator : IEnumerator
    {
      /// <summary>
      /// The enumerated value list we are using
      /// </summary>
      EnumeratedValueList enumeratedValueList;

      /// <summary>
      /// The current index
      /// </summary>
      int index;

      /// <summary>
      /// Create an instance of an enumerator for enumerated value lists
      /// </summary>
      /// <param name="enumeratedValueList">The enumerated value list the enumerator is associated to</param>
      public Enumerator(EnumeratedValueList enumeratedValueList)
      {
        this.enumeratedValueList = enumeratedValueList;
        index = -1;
      }

      /// <summary>
      /// Reset the enumerator to the initial position
      /// </summary>
      public void Reset()
      {
        index = -1;
      }

      /// <summary>
      /// Return the current item
      /// </summary>
      public object Current
      {
        get
        {
          return enumeratedValueList[index];
        }
      }

      /// <summary>
      /// Set the index to the next position
      /// </summary>
      /// <returns></returns>
      public bool MoveNext()
      {                
        // MoveNext stops at Count - 1, so Current is only valid after a call that returned true.
        // The enumerator reads the list live and does not take a snapshot.
        if (index < (enumeratedValueList.Count - 1))
        {
          index++;
          return true;
        }
        else
          return false;
      }
    }    
    
    #region Implements ICollection

    /// <summary>
    /// Return a synchronized object for this ICollection implementation
    /// </summary>
    public object SyncRoot      // Part of ICollection
    {
      get 
      { 
        return arrayList; 
      }
    }

    /// <summary>
    /// Return if this instance is synchronized
    /// </summary>
    public bool IsSynchronized  // Part of ICollection
    {
      get 
      { 
        return arrayList.IsSynchronized; 
      }
    }
    
    /// <summary>
    /// Return the number of elements in this ICollection
    /// </summary>
    public int Count            // Part of ICollection
    {
      get 
      { 
        return arrayList.Count;
      }
    }
    
    /// <summary>
    /// Copy collection
    /// </summary>
    /// <param name="array">The array that is the destination of this copy</param>
    /// <param name="index">The index</param>
    public void CopyTo(Array array, int index) // Part of ICollection
    {
      arrayList.CopyTo(array, index);
    }
      
    /// <summary>
    /// Return the enumerator
    /// </summary>
    /// <returns>The enumerator</returns>
    public IEnumerator GetEnumerator() // Part of IEnumerable
    {
      return new Enumerator(this);
    }

		#endregion Implements ICollection

	}
  /// <summary>
  /// This attribute is attached to properties displaying value lists
  /// </summary>
  /// <remarks>
  /// It specifies a static list as its value.
  /// </remarks>
  public class EnumeratedValuesAttribute : System.Attribute
  {
    EnumeratedValueList list;
    
    /// <summary>
    /// Create an instance of a static enumerated values attribute
    /// </summary>
    /// <param name="list">A static list of enumerated values</param>
    public EnumeratedValuesAttribute(EnumeratedValueList list)
    {
      this.list = list;
    }

    /// <summary>
    /// Return the value list
    /// </summary>
    public EnumeratedValueList Values
    {
      get
      {
        return list;
      }
    }
  }

  /// <summary>
  /// This attribute is attached to properties displaying dynamically constructed value lists
  /// </summary>  
  public class DynamicEnumeratedValuesAttribute : System.Attribute
  {
    GetDynamicEnumListContentsDelegate getter;

    /// <summary>
    /// Create an instance of a dynamically constructed list
    /// </summary>
    /// <param name="getter">The delegate that is used for retrieving the list contents dynamically</param>
    public DynamicEnumeratedValuesAttribute(GetDynamicEnumListContentsDelegate getter)
    {
      this.getter = getter;
    }

    /// <summary>
    /// Retrieve the values from the delegate method provided
    /// </summary>
    /// <param name="dso">The IDataStructureObject that provided this enumerated value list</param>
    /// <returns>Return the enumerated value list</returns>
    public string[] GetValues(IDataStructureObject dso)
    {
      return getter((dso));
    }
  }

  /// <summary>
  /// Translates the string value of an enumerated value object to its string representation and back
  /// </summary> 
  public class SingleChoiceConverter : TypeConverter
  {
    /// <summary>
    /// Indicates if the converter supports conversion to a destination type
    /// </summary>
    /// <param name="context"></param>
    /// <param name="destinationType"></param>
    /// <returns></returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // Return true for string (PropertyGrid requirement)
      if (destinationType == typeof(string))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Convert value from EnumeratedValue to string
    /// </summary>
    /// <param name="context"></param>
    /// <param name="culture"></param>
    /// <param name="value"></param>
    /// <param name="destinationType"></param>
    /// <returns></returns>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // value must be of type EnumeratedValue
        EnumeratedValue ev = value as EnumeratedValue;
        if (ev != null)
        {
          return ev.Description;
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  public abstract class ListboxEditor : UITypeEditor
  {
    protected ListBox listBox;
    protected IWindowsFormsEditorService editorService;

    public ListboxEditor()
    {
      listBox = new ListBox();
      // A single click closes the drop-down. The editors then read SelectedItem after
      // DropDownControl returns.
      listBox.Click += new EventHandler(listBox_ItemSelected);
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // We are returning drop-down type editing
      return UITypeEditorEditStyle.DropDown;
    }

    private void listBox_ItemSelected(object sender, EventArgs e)
    {
      editorService.CloseDropDown();
    }
  }
  /// <summary>
  /// Implements a single choice editor
  /// </summary>
  public class SingleChoiceEditor : ListboxEditor
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      listBox.Items.Clear();

      editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

      // If the property carries no EnumeratedValuesAttribute, the list stays empty. A selection
      // made anyway would then dereference a null attribute in the loop below.
      EnumeratedValuesAttribute att = (EnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(EnumeratedValuesAttribute)];
      
      if (att != null)
      {
        foreach (EnumeratedValue eValue in att.Values)
        {
          listBox.Items.Add(eValue.Description);
        }
      }

      editorService.DropDownControl(listBox);

      if (listBox.SelectedItem != null)
      {
        string selectedText = listBox.SelectedItem.ToString();

        // The selection is mapped back by its description, so duplicate descriptions always
        // resolve to the first entry.
        foreach (EnumeratedValue ev in att.Values)
        {
          // Find matching description
          if (ev.Description == selectedText)
          {
            return ev;
          }
        }
      }
      // If nothing was selected, the base editor's result is returned.
      return base.EditValue(context, provider, value);
    }
  }

  /// <summary>
  /// Implements a single choice dynamic editor
  /// </summary>
  public class SingleChoiceDynamicEditor : ListboxEditor
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // First, we need to initialize the list box
      listBox.Items.Clear();

      // We don't use enumerated values in this editor but we still need an empty string for allowing an empty entry
      listBox.Items.Add("");

      // We need an edit service, for getting the drop-down dialog
      editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

      DynamicEnumeratedValuesAttribute att = (DynamicEnumeratedValuesAttribute)context.PropertyDescriptor.Attributes[typeof(DynamicEnumeratedValuesAttribute)];
      
      
      if (att != null)
      {
        // Retrieve the parent (the IDataStructureObject that defines the property that uses this editor)
        IDataStructureObject dso = ((PropertyTable)context.Instance).Owner;

        // Retrieve the allowed values from the parent
        listBox.Items.AddRange(att.GetValues(dso));        
      }

      editorService.DropDownControl(listBox);  // Show the ListBox control

      if (listBox.SelectedItem != null)
      {
        return listBox.SelectedItem.ToString();
      }

      return base.EditValue(context, provider, value);
    }
  }
  /// <summary>
  /// Parameter values the map of an IDataStructureObject must provide for ApplicationFunctionLogic objects.
  /// </summary>
  /// <param name="dso">The data structure object for which the allowed values are to be retrieved</param>
  /// <returns>The allowed values as an array of strings</returns>
  public delegate String[] GetDynamicEnumListContentsDelegate(IDataStructureObject dso);
}
