/*
 * Builds IEC 61850 SCL models and extracts for one function block from a type-data XML document
 * kept in static fields, so every instance reads whatever document the last constructor or
 * UpdateSclCache stored. GetLNDefinitions turns the access points, logical devices and logical
 * nodes that match a block into definition objects and caches them by internal type name.
 * GetDataSetLNDefinitions reads that cache for IED versions above 1.2 and otherwise rebuilds the
 * model with data sets. The Get...SCL methods write trimmed SCL files into a per-object temp
 * folder and return an existing file instead of rebuilding it. GetInternalAddress composes an
 * eight-field address that GetSignal splits to find the signal again.
 */
using System;


using System.Collections.Generic;

using System.Text;

using System.IO;

using System.ComponentModel;

using System.Xml;

using System.Windows.Forms;

using System.Reflection;

using System.Resources;


using DRAVEVIO.PCM;

using DRAVEVIO.PCM.PCMInterfaces;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;

using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;

using DRAVEVIO.PCM.Utility.Logging;

using DRAVEVIO.PCM.Utility.Exceptions;


using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher

{
    /// <summary>

    /// implementation of the ISCLTypeData

    /// </summary>

    public class SCLTypeDataRIO : ISCLTypeData, IDisposable

    {

        #region Constructors

        /// <summary>
        /// Stores the three arguments in static fields, replacing whatever an earlier instance
        /// stored, and reads the conversion-function names from the type-data document. The folder
        /// list is kept by reference, so folders that AddFolderToEraseList adds later also appear
        /// in the caller's list.
        /// </summary>
        public SCLTypeDataRIO(IPCMNavigatorStructureObject nso, ref List<string> l_SclDispTempFolders, XmlDocument ad_doc, XmlDocument ad_doc_type_data)

        {
            tableName = "SCLTypeDataTable";

            propName = "UsedLogicalSignals";

            lst_AccessPoints = null;

            dic_AccessPoints = null;

            conversionFunctions = null;

            this.Nso = nso;

            SCLTypeDataRIO.l_SclDispTempFolders = l_SclDispTempFolders;

            SCLTypeDataRIO.ad_doc = ad_doc;

            SCLTypeDataRIO.ad_doc_type_data = ad_doc_type_data;

            ConPackUtilitiesRIO icPUtil = new ConPackUtilitiesRIO();

            // The conversion list decides in GetInternalAddress which blocks have their target
            // resolved instead of using the signal itself.
            conversionFunctions = icPUtil.GetConversionFunctions(ref ad_doc_type_data); ;

            icPUtil = null;

        }

        /// <summary>
        /// Empty: the static documents and the folder list outlive every instance and are not
        /// released here.
        /// </summary>
        public virtual void Dispose()

        {
        }

        #endregion Constructors



        #region Private Fields

        private string tableName;
        private string propName;

        private List<IAccessPointDefinition> lst_AccessPoints;
        /// <summary>
        /// Cache of access point definitions keyed by a block's internal type name.
        /// GetLNDefinitions creates it on first use and fills it; GetDataSetLNDefinitions reads it
        /// for newer IED versions.
        /// </summary>
        private Dictionary<String, List<IAccessPointDefinition>> dic_AccessPoints;

        #endregion Private Fields



        #region Public Methods

        /// <summary>
        /// Builds access point definitions for the block, as GetLNDefinitions does, and also
        /// attaches the data sets in LD0's LLN0 whose FCDA entries point at the block's logical
        /// nodes. For IED versions above 1.2 no XML is read: the result comes from
        /// dic_AccessPoints. GetLNDefinitions must therefore have run for the block first, or an
        /// empty list comes back.
        /// </summary>
        public List<IAccessPointDefinition> GetDataSetLNDefinitions(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,

                                                                    DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock Function)

        {

            // A version string that cannot be parsed throws out of this method. The comparison is
            // component-wise: "1.2" takes the XML path and "1.3" the cache path. "1.2.0" also
            // takes the cache path, because the missing build part of 1.2 counts as lower than 0.
            Version ver = Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(nso));

            if (ver > new Version(1, 2))

            {

                // Returns an empty list when the cache was never created, when IsCRWOngoing
                // reports true for the object, or when the cache is empty. In the null case the
                // first operand already decides, so Count is never read on a null dictionary.
                if (!(dic_AccessPoints != null && !ConPackUtilitiesRIO.IsCRWOngoing(nso)) || dic_AccessPoints.Count == 0)

                {

                    return new List<IAccessPointDefinition>();

                }



                else if (dic_AccessPoints.Count > 0)

                {

                    // The key is the block's internal type name, the same key GetLNDefinitions
                    // stores under. A block that was never processed gets an empty list, not null.
                    if (dic_AccessPoints.ContainsKey(((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName))

                    {

                        return dic_AccessPoints[((DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData.ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName];

                    }

                    else

                    {

                        return new List<IAccessPointDefinition>();

                    }

                }

            }



            // variable declarations

            string logicalModel = "LLN0";



            // LD0 is the reference logical device. Data sets are searched only in its LLN0, and
            // its LLN0 becomes the logical node that owns them.
            string refModel = "LD0";



            ILDeviceDefinition refldef = null;



            ILNDefinition refLogicalNode = null;



            // Entry list of the data set being filled in the FCDA loop; it is replaced whenever a
            // new data set name is met.
            List<IFCDAEntryDefinition> lnfcdaEntryDef = null;



            string xPathRoot = "/SCL/IED/AccessPoint";



            var lst_accPointDef = new List<IAccessPointDefinition>();

            string[] separators = null;



            // Example: "A_B_C" splits on underscores into three parts. "LD1.XYZ1" gives fewer than
            // three, so it is split on dots into "LD1" and "XYZ1". separators[0] is then used as
            // the LDevice inst, and separators[1] is compared with LLN0.
            separators = ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName.Split('_');

            if (separators.Length < 3)

            {

                separators = ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName.Split('.');

            }



            // A name with a single part yields no access points, and the empty list is returned.
            if (separators.Length > 1)

            {

                string xPath = xPathRoot + "/*";



                // Selects every child element of every AccessPoint. Only Server and Client
                // children are handled; any other falls to the default case and adds nothing.
                XmlNodeList selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                // Each Server or Client child produces one access point definition in
                // lst_accPointDef.
                foreach (XmlNode selectedNode in selectedNodes)
                {

                    string name = "";



                    Boolean bRouter = false;

                    Boolean bClock = false;



                    // name, router and clock come from the parent AccessPoint. bool.Parse accepts
                    // "true" or "false" in any letter case; other text, such as "1", throws
                    // FormatException out of the method.
                    if (selectedNode.ParentNode.Attributes["name"] != null)
                    {

                        name = selectedNode.ParentNode.Attributes["name"].Value.ToString();

                    }

                    if (selectedNode.ParentNode.Attributes["router"] != null)
                    {

                        bRouter = bool.Parse(selectedNode.ParentNode.Attributes["router"].Value.ToString());

                    }

                    if (selectedNode.ParentNode.Attributes["clock"] != null)
                    {

                        bClock = bool.Parse(selectedNode.ParentNode.Attributes["clock"].Value.ToString());

                    }



                    switch (selectedNode.Name)
                    {

                        case "Server":
                            {


                                // The server access point starts with no devices. Assign gives it
                                // lst_ldefn only after all devices, LNs and data sets are built.
                                AccessPointServerDefinition serAccPointDef = new AccessPointServerDefinition(null, "",

                                   bClock, bRouter, name);



                                // Reads lnType and desc of the LLN0 in the block's LDevice. lnType
                                // becomes the type of the device definitions built below.
                                xPath = xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN0[@lnClass = 'LLN0']";



                                #region Get the LN0

                                string lnType = "";

                                string desc = "";
                                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                if (selectedNodes.Count > 0)
                                {

                                    if (selectedNodes[0].Attributes["lnType"] != null)
                                        lnType = selectedNodes[0].Attributes["lnType"].Value.ToString();

                                    if (selectedNodes[0].Attributes["desc"] != null)
                                        desc = selectedNodes[0].Attributes["desc"].Value.ToString();

                                }



                                #endregion Get the LN0



                                // Matches LN elements whose prefix, lnClass and inst concatenate
                                // to a name mapped to this block. GetXPathQueryForFB closes the
                                // open quote and joins several names with a union.
                                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName,


                                                        xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");



                                if (separators[1].Equals(logicalModel, StringComparison.InvariantCultureIgnoreCase))
                                {

                                    // For an LLN0 block the device's LN0 element is added to the
                                    // union, because the query above selects only LN elements.
                                    xPath = xPath + "|" + xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN0[@lnClass = 'LLN0']";

                                }



                                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                List<ILNDefinition> lst_serLNdef = new List<ILNDefinition>();



                                ILNDefinition l_Node = null;

                                int ln_Inst = -1;

                                LDeviceDefinition refl_NodeDefn = null;

                                List<ILDeviceDefinition> lst_ldefn = new List<ILDeviceDefinition>();

                                // Also clears desc, so the device description below comes only
                                // from the parent LDevice of the first matched node.
                                string ldefn_name = desc = "";



                                // All of this block depends on at least one match. The device
                                // definition is made from the parent LDevice of the first matched
                                // node.
                                if ((selectedNodes.Count > 0))
                                {

                                    if (selectedNodes[0].ParentNode.Attributes["desc"] != null)
                                        desc = selectedNodes[0].ParentNode.Attributes["desc"].Value.ToString();

                                    if (selectedNodes[0].ParentNode.Attributes["inst"] != null)
                                        ldefn_name = selectedNodes[0].ParentNode.Attributes["inst"].Value.ToString();



                                    refl_NodeDefn = new LDeviceDefinition(serAccPointDef, desc, ldefn_name, lnType, lst_serLNdef);

                                    lst_ldefn.Add(refl_NodeDefn);



                                    // When the block's device is not LD0, a second device
                                    // definition for LD0 is added. It holds a single LN for LD0's
                                    // LLN0, which becomes refLogicalNode and later owns the data
                                    // sets. This path expects LD0 to have an LLN0 element.
                                    if (string.Compare(separators[0], refModel, StringComparison.InvariantCultureIgnoreCase) != 0)
                                    {

                                        xPath = xPathRoot + "/Server/LDevice[@inst = '" + refModel + "']/LN0[@lnClass = 'LLN0']";

                                        XmlNodeList nodeList = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                                        if (nodeList[0].ParentNode.Attributes["desc"] != null)

                                            desc = nodeList[0].ParentNode.Attributes["desc"].Value.ToString();

                                        if (nodeList[0].ParentNode.Attributes["inst"] != null)

                                            ldefn_name = nodeList[0].ParentNode.Attributes["inst"].Value.ToString();

                                        if (nodeList[0].Attributes["lnType"] != null)

                                            lnType = nodeList[0].Attributes["lnType"].Value.ToString();



                                        if (string.Compare(separators[0], refModel, StringComparison.InvariantCultureIgnoreCase) != 0)
                                        {

                                            refldef = new LDeviceDefinition(serAccPointDef, desc, ldefn_name, lnType, new List<ILNDefinition>());

                                        }

                                        else

                                        {


                                            refldef = refl_NodeDefn;
                                        }



                                        // desc and ldefn_name are reset so the LLN0 attributes
                                        // read next do not inherit the device values. The instance
                                        // is -1 because LN0 has no inst.
                                        desc = ldefn_name = "";

                                        ln_Inst = -1;



                                        if (nodeList[0].Attributes["desc"] != null)

                                            desc = nodeList[0].Attributes["desc"].Value.ToString();

                                        if (nodeList[0].Attributes["prefix"] != null)

                                            ldefn_name = nodeList[0].Attributes["prefix"].Value.ToString();



                                        refLogicalNode = new LNDefinition(desc, ln_Inst, refldef, "", lnType, serAccPointDef);

                                        refldef.LogicalNodes.Add(refLogicalNode);

                                        lst_ldefn.Add(refldef);

                                    }

                                    else if (string.Compare(separators[0], refModel, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {

                                        // The block lives in LD0 itself, so the reference device
                                        // is the same definition. A separate LLN0 entry is added
                                        // only when the block is not LLN0 (case-sensitive check);
                                        // an LLN0 block gets its reference node in the loop below.
                                        refldef = refl_NodeDefn;



                                        if (!(separators[1].Equals(logicalModel)))
                                        {

                                            xPath = xPathRoot + "/Server/LDevice[@inst = '" + refModel + "']/LN0[@lnClass = 'LLN0']";



                                            XmlNodeList nodeList = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                            if (nodeList[0].Attributes["lnType"] != null)

                                                lnType = nodeList[0].Attributes["lnType"].Value.ToString();



                                            desc = ldefn_name = "";



                                            ln_Inst = -1;



                                            if (nodeList[0].Attributes["desc"] != null)

                                                desc = nodeList[0].Attributes["desc"].Value.ToString();

                                            if (nodeList[0].Attributes["prefix"] != null)

                                                ldefn_name = nodeList[0].Attributes["prefix"].Value.ToString();



                                            refLogicalNode = new LNDefinition(desc, ln_Inst, refldef, "", lnType, serAccPointDef);

                                            refldef.LogicalNodes.Add(refLogicalNode);

                                        }

                                    }



                                    string ln_desc = "";



                                    string ln_prefix = "";



                                    string ln_class = "";



                                    int lninst = -1;



                                    // Each matched LN or LN0 becomes an LNDefinition under the
                                    // block's device, with an empty data set list. The data sets
                                    // found later are assigned only to refLogicalNode.
                                    foreach (XmlNode selNode in selectedNodes)
                                    {

                                        #region Get the attributes

                                        if (selNode.Attributes["prefix"] != null)
                                        {

                                            ln_prefix = selNode.Attributes["prefix"].Value;
                                        }

                                        else
                                        {

                                            ln_prefix = string.Empty;
                                        }



                                        if (selNode.Attributes["desc"] != null)
                                        {

                                            ln_desc = selNode.Attributes["desc"].Value;
                                        }

                                        else
                                        {

                                            ln_desc = string.Empty;
                                        }



                                        // A missing or blank inst gives instance -1, the value LN0
                                        // also gets. A non-numeric inst throws FormatException
                                        // from int.Parse.
                                        if (selNode.Attributes["inst"] != null && selNode.Attributes["inst"].Value.Trim() != string.Empty)
                                        {

                                            lninst = int.Parse(selNode.Attributes["inst"].Value);
                                        }

                                        else
                                        {

                                            lninst = -1;
                                        }



                                        if (selNode.Attributes["lnType"] != null)
                                        {

                                            // The lnType value is stored as the type id. The FCDA
                                            // loop matches LNs on this id together with the
                                            // instance.
                                            ln_class = selNode.Attributes["lnType"].Value;
                                        }

                                        else
                                        {

                                            ln_class = string.Empty;
                                        }

                                        #endregion Get the attributes



                                        l_Node = new LNDefinition(ln_desc, lninst, refl_NodeDefn, ln_prefix, ln_class, serAccPointDef);

                                        refl_NodeDefn.LogicalNodes.Add(l_Node);



                                        ((LNDefinition)l_Node).Assign(new List<IDataSetDefinition>());



                                        // Chooses the reference node when none was built above.
                                        // Example: for block "LD0.LLN0" both LLN0 constructions
                                        // are skipped, the LN0 match has no inst so lninst is -1,
                                        // and refldef is the same device, so that LN0 becomes
                                        // refLogicalNode. Only the first such node is taken.
                                        if (lninst == -1 && refLogicalNode == null && refldef.Inst.Equals(refl_NodeDefn.Inst))
                                        {

                                            refLogicalNode = l_Node;
                                        }

                                    }

                                }



                                List<IDataSetDefinition> lst_dsdef = new List<IDataSetDefinition>();



                                // The list is assigned here and filled afterwards. Without a
                                // reference node, the data sets are still built but attached to no
                                // LN.
                                if (refLogicalNode != null) ((LNDefinition)refLogicalNode).Assign(lst_dsdef);



                                // Looks for FCDA entries in the data sets of LD0's LLN0 that name
                                // the block's device as ldInst and one of its mapped LN names
                                // through prefix, lnClass and lnInst.
                                xPath = xPathRoot + "/Server/LDevice[@inst = '" + refModel + "']/LN0[@lnClass = 'LLN0']/DataSet/FCDA[@ldInst='" + separators[0] + "' and concat(@prefix,@lnClass,@lnInst) = '";
                                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName, xPath);



                                if (separators[1].Equals(logicalModel, StringComparison.InvariantCultureIgnoreCase))
                                {

                                    // For an LLN0 block, FCDAs are also taken whose lnClass equals
                                    // that of the first node matched by the LN query above.
                                    xPath = xPath + "|" + xPathRoot + "/Server/LDevice[@inst = '" + refModel + "']/LN0[@lnClass = 'LLN0']/DataSet/FCDA[@ldInst='" + separators[0] + "' and @lnClass='" + selectedNodes[0].Attributes["lnClass"].Value + "']";

                                }



                                XmlNodeList dsNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                string ds_name = "";



                                IDataSetDefinition dsDef = null;

                                foreach (XmlNode dsNode in dsNodes)
                                {

                                    #region Get the attributes values

                                    string fc_desc = "";

                                    string ln_desc = fc_desc;

                                    string ln_prefix = fc_desc;

                                    int lninst = -1;
                                    string ln_class;

                                    // Also clears desc. do_name, da_name and fc start empty and
                                    // stay empty when the FCDA lacks the attribute.
                                    string dsName = desc = "";

                                    string do_name = desc;

                                    string da_name = desc;

                                    string fc = desc;





                                    if (dsNode.ParentNode.Attributes["name"] != null)

                                        dsName = dsNode.ParentNode.Attributes["name"].Value.ToString();

                                    if (dsNode.ParentNode.Attributes["desc"] != null)
                                        fc_desc = dsNode.ParentNode.Attributes["desc"].Value.ToString();

                                    if (dsNode.Attributes["daName"] != null)

                                        da_name = dsNode.Attributes["daName"].Value.ToString();

                                    if (dsNode.Attributes["doName"] != null)

                                        do_name = dsNode.Attributes["doName"].Value.ToString();

                                    if (dsNode.Attributes["fc"] != null)

                                        fc = dsNode.Attributes["fc"].Value.ToString();

                                    #endregion Get the attributes values



                                    // Instance used to find the LN: -1 when the FCDA has no
                                    // lnInst. When lnInst is present but not a number,
                                    // int.TryParse sets it to 0.
                                    int index = -1;



                                    #region Get the attributes values

                                    // ln_nameSpace becomes prefix + lnClass + lnInst, the same
                                    // concatenation the LN queries use. Example: prefix "A",
                                    // lnClass "XYZ", lnInst "2" give "AXYZ2". An FCDA with only
                                    // lnClass "LLN0" gives "LLN0" and is looked up as LN0.
                                    string ld_Inst = ln_class = ln_prefix = ln_desc = "";

                                    string ln_nameSpace = ld_Inst;



                                    if (dsNode.Attributes["ldInst"] != null)
                                    {

                                        ld_Inst = dsNode.Attributes["ldInst"].Value.ToString();
                                    }

                                    if (dsNode.Attributes["prefix"] != null)
                                    {

                                        ln_prefix = dsNode.Attributes["prefix"].Value.ToString();



                                        ln_nameSpace = ln_prefix;
                                    }

                                    if (dsNode.Attributes["lnClass"] != null)
                                    {

                                        ln_class = dsNode.Attributes["lnClass"].Value.ToString();


                                        ln_nameSpace += ln_class;
                                    }

                                    if (dsNode.Attributes["lnInst"] != null)
                                    {

                                        ln_desc = dsNode.Attributes["lnInst"].Value.ToString();


                                        Boolean conv = int.TryParse(ln_desc, out index);



                                        ln_nameSpace += ln_desc;



                                    }

                                    #endregion Get the attributes values



                                    // LLN0 entries are resolved in the LN0 element of the block's
                                    // device; all others in the LN elements with the same
                                    // concatenated name.
                                    if (ln_nameSpace.Equals(logicalModel, StringComparison.InvariantCultureIgnoreCase))
                                    {

                                        xPath = xPathRoot + "/Server/LDevice[@inst = '" + refl_NodeDefn.Inst + "']/LN0[@lnClass = '" + ln_nameSpace + "']";

                                    }

                                    else
                                    {

                                        xPath = xPathRoot + "/Server/LDevice[@inst = '" + refl_NodeDefn.Inst + "']/LN[concat(@prefix, @lnClass, @inst) = '" + ln_nameSpace + "']";

                                    }



                                    selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                                    // Finds the LNDefinition built earlier with the same type id
                                    // (case-insensitive) and instance. When the query matches,
                                    // l_Node is reset first and stays null if no definition fits.
                                    // When the query matches nothing, l_Node keeps its previous
                                    // value.
                                    if (selectedNodes.Count > 0)
                                    {

                                        l_Node = null;

                                        lnType = selectedNodes[0].Attributes["lnType"].Value;



                                        for (int i = 0; i < refl_NodeDefn.LogicalNodes.Count; i++)
                                        {

                                            if (string.Compare(refl_NodeDefn.LogicalNodes[i].TypeID, lnType, StringComparison.InvariantCultureIgnoreCase) == 0 && refl_NodeDefn.LogicalNodes[i].Instance == index)
                                            {

                                                l_Node = refl_NodeDefn.LogicalNodes[i];
                                                break;
                                            }

                                        }

                                    }



                                    // Consecutive FCDAs with the same parent DataSet name share
                                    // one DataSetDefinition, and a name change starts a new one.
                                    // Example: FCDAs in the order DS1, DS1, DS2 give two
                                    // definitions, with two entries and one. Each data set is
                                    // linked to the LN of its first FCDA.
                                    if (dsName != ds_name)
                                    {

                                        lnfcdaEntryDef = new List<IFCDAEntryDefinition>();

                                        dsDef = new DataSetDefinition(dsName, fc_desc, lnfcdaEntryDef, l_Node);

                                        lst_dsdef.Add(dsDef);

                                        ds_name = dsName;

                                    }





                                    // Each entry records daName, doName, fc, its data set and the
                                    // LN resolved for this FCDA.
                                    lnfcdaEntryDef.Add(new FCDAEntryDefinition(da_name, do_name, dsDef, fc, -1, l_Node));

                                }



                                // Devices are assigned only now, after refl_NodeDefn and refldef
                                // have received all their LNs.
                                serAccPointDef.Assign(lst_ldefn);



                                lst_accPointDef.Add(serAccPointDef);

                                lst_ldefn = null;

                                lst_serLNdef = null;

                                selectedNodes = null;



                                break;



                            }



                        case "Client":

                            {
                                #region Client

                                // A client access point holds its LNs directly, with no device. It
                                // is always created with clock and router false, whatever the
                                // AccessPoint says.
                                AccessPointClientDefinition clientAccPointDef = new AccessPointClientDefinition(null, "", false, false, name);



                                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName, xPathRoot + "/Client/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");



                                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                List<ILNDefinition> lst_logNodedef = new List<ILNDefinition>();

                                foreach (XmlNode selNode in selectedNodes)
                                {

                                    #region Get the attributes



                                    string l_name = "";

                                    string prefix = l_name;

                                    string l_ClassName = l_name;

                                    // A missing inst defaults to 1 here, while the server branch
                                    // uses -1. A non-numeric inst throws FormatException.
                                    int l_Inst = 1;



                                    if (selNode.Attributes["desc"] != null)
                                    {

                                        l_name = selNode.Attributes["desc"].Value.ToString();
                                    }

                                    if (selNode.Attributes["inst"] != null)
                                    {

                                        l_Inst = int.Parse(selNode.Attributes["inst"].Value.ToString());
                                    }

                                    if (selNode.Attributes["prefix"] != null)
                                    {

                                        prefix = selNode.Attributes["prefix"].Value.ToString();
                                    }

                                    if (selNode.Attributes["lnType"] != null)
                                    {

                                        l_ClassName = selNode.Attributes["lnType"].Value.ToString();
                                    }

                                    #endregion Get the attributes





                                    // The device argument is null because client LNs belong to the
                                    // access point itself.
                                    lst_logNodedef.Add(new LNDefinition(l_name, l_Inst, null, prefix, l_ClassName, clientAccPointDef));

                                }



                                clientAccPointDef.Assign(lst_logNodedef);



                                lst_accPointDef.Add(clientAccPointDef);

                                lst_logNodedef = null;

                                selectedNodes = null;

                                #endregion Client

                                break;

                            }

                        default:

                            {

                                break;

                            }

                    }

                }

            }



            // The result is not stored in dic_AccessPoints; only GetLNDefinitions writes that
            // cache.
            return lst_accPointDef;

        }



        #region SCL

        /// <summary>
        /// Writes an SCL file that holds the first IED element of the type-data document with its
        /// Services children, and returns the file. The file has a fixed name in the object's temp
        /// folder, so once written it is returned unchanged until the folder is removed. A failure
        /// while locating the folder returns null.
        /// </summary>
        public FileInfo GetIEDServicesSCL(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {

            string OutFile;



            // Look if we have it in cache
            try

            {

                // If CreateTempDirectory fails it returns an empty string, and Path.Combine then
                // leaves just the bare file name.
                OutFile = Path.Combine(CreateTempDirectory(nso), "GetIEDServicesSCL" + ".xml");



                if (File.Exists(OutFile))

                {

                    return new FileInfo(OutFile);

                }

            }

            catch (Exception x)

            {

                PCMToolMessage pcmExc = new PCMToolMessage(string.Format("GetIEDServicesSCL : {0}", x.Message), Category.Error);

                pcmExc = null;

                return null;

            }



            // variables

            string xPathQueryToGetIED = "/SCL/IED";



            // XPath queries

            string queryStr;

            XmlNodeList selectedNodes;



            // Our output document

            XmlDocument outDoc = new XmlDocument();

            outDoc.PreserveWhitespace = true;



            // Get the IED node

            queryStr = xPathQueryToGetIED;

            selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

            if (selectedNodes.Count > 0)
            {

                XmlElement iedNode = (XmlElement)selectedNodes[0];



                // We need all its ancestors (down to SCL node)

                selectedNodes = iedNode.SelectNodes("ancestor-or-self::*");





                // Iterate through all the ancestors, recreating them in outDoc

                XmlNode currNode = null;                                                // insert new nodes at this point

                // ancestor-or-self yields SCL, then IED, from the root down. Each is copied
                // without children (ImportNode with deep false keeps the attributes). The first
                // copy becomes the document element after an XML declaration, and each later copy
                // goes inside the previous one.
                foreach (XmlNode node in selectedNodes)
                {

                    if (currNode == null)
                    {

                        outDoc.AppendChild(outDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));

                        outDoc.AppendChild(outDoc.ImportNode(node, false));



                        currNode = outDoc.LastChild;

                    }

                    else
                    {

                        // currNode follows the newest copy, so after the loop it points at the IED
                        // copy that receives the Services.
                        currNode.AppendChild(outDoc.ImportNode(node, false));

                        currNode = currNode.LastChild;

                    }

                }



                // Add all Services nodes

                queryStr = xPathQueryToGetIED + "/Services";
                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

                foreach (XmlNode node in selectedNodes)
                {

                    // Services subtrees are copied whole under the IED copy. Without an IED in the
                    // document, the output document stays empty and is written as it is.
                    currNode.AppendChild(outDoc.ImportNode(node, true));

                }

            }



            // Write out the result

            selectedNodes = null;

            // The file is written in UTF-8. Flush and Close complete it before its FileInfo is
            // returned.
            XmlTextWriter sclWriter = new XmlTextWriter(OutFile, System.Text.Encoding.UTF8);

            outDoc.WriteContentTo(sclWriter);

            sclWriter.Flush();

            sclWriter.Close();



            outDoc = null;

            sclWriter = null;



            return new FileInfo(OutFile);

        }



        /// <summary>

        /// Get Internal Address for goose subscription/publishing.

        /// </summary>

        /// <param name="nso"></param>

        /// <param name="signal"></param>

        /// <param name="gooseInfo"></param>

        /// <returns></returns>

        public string GetInternalAddress(IPCMNavigatorStructureObject nso, ISignal signal, string gooseInfo)

        {

            // gooseInfo must hold exactly four comma-separated fields: appId, source IED name,
            // access point address and FCDA index. This is checked only after the target has been
            // resolved, so logic errors are reported first.
            string[] intAddrParts = gooseInfo.Split(',');



            string appId = "";

            string fromIedName = "";

            string apaddr = "";

            string datsetName = "";

            // Defaults for the output fields. The PDI index "0" and the position "Dynamic" are
            // fixed. The logic "OR" changes only through logic resolution, and fcda_idx is
            // replaced by the fourth gooseInfo field.
            string fcda_idx = "A";

            string fcda_idx_PDI = "0";

            string pdi_ld = "OR";

            string pos = "Dynamic";



            bool hasLogics = false;

            // just in case.

            bool isNegatedLogics = false;



            List<ISignal> gooseSignals = new List<ISignal>();



            // which sort of target signals it is ISignal or IChannel?

            List<IConnectableObject> LogicObjects = new List<IConnectableObject>();



            // Filled by ResolveTargetSignal along with gooseSignals; neither is read afterwards in
            // this method.
            Dictionary<IConnectableObject, List<string>> dSignalMap = new Dictionary<IConnectableObject, List<string>>();



            if (signal == null)
            {

                PCMToolMessage pcmExc = new PCMToolMessage("Null ISignal parameter to GetInternalAddress", Category.Error);

                pcmExc = null;

                return "";

            }



            // The check is on the runtime class name. Only an object whose class is named Signal
            // can set hasLogics from its block's LogicType.
            if ((string.Compare(signal.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0))
            {

                //  if we had the LogicType in the output signals in GOOSE generic (like iGenericOR ) (is it the case? yes case for generic or available)

                if (!(((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).LogicType == LogicType.NO_LOGIC))
                {

                    hasLogics = true;

                }

            }



            // A block whose internal type name is in the conversion list is handled like a logic
            // block, so its target is resolved instead of using the signal itself.
            Boolean convToQed1Input = conversionFunctions.Contains(((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).InternalTypeName);



            if ((hasLogics == false) && (convToQed1Input == false))
            {

                // Plain case: the data set field is the signal's own internal type name. Example:
                // gooseInfo "a,b,c,d" and signal S1 on a block without logic give
                // "a,b,c,S1,d,0,OR,Dynamic".
                datsetName = ((ICDSTypeDescriptor)signal.GetTypeDescriptor()).InternalTypeName;

            }

            else if (hasLogics | convToQed1Input)
            {

                //  if we had the LogicType in the output signals in GOOSE generic (like NOT(iGenericOR) ) (is it the case? yes case for OR)

                if (!(((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).LogicType == LogicType.NO_LOGIC))
                {

                    // A NEGATION block flips the flag instead of naming the logic. Any other
                    // LogicType replaces pdi_ld with its upper-case name. For a conversion block,
                    // the next step overrides pdi_ld with the block's internal type name.
                    if (((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).LogicType == LogicType.NEGATION)
                    {

                        isNegatedLogics = !isNegatedLogics; // we should not come here with two consecutives nots

                    }

                    else

                        pdi_ld = ((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).LogicType.ToString().ToUpperInvariant();

                }



                // we are looking for conversion inputs

                if (convToQed1Input) pdi_ld = ((ICDSTypeDescriptor)signal.FBlock.GetTypeDescriptor()).InternalTypeName;



                ConPackUtilitiesRIO cUtil = new ConPackUtilitiesRIO();

                // ResolveTargetSignal receives the target list, pdi_ld, the negation flag, the
                // signal map, the GOOSE signal list and the conversion list by ref, and may
                // replace any of them.
                cUtil.ResolveTargetSignal(signal, ref LogicObjects, ref pdi_ld, ref isNegatedLogics, ref dSignalMap, ref gooseSignals, ref conversionFunctions);

                // Keeps exactly one leading "!" when negated and none otherwise. Example: negated
                // with pdi_ld "OR" gives "!OR"; not negated with "!OR" gives "OR".
                if (isNegatedLogics && !pdi_ld.StartsWith("!")) pdi_ld = "!" + pdi_ld;

                else if (!isNegatedLogics && pdi_ld.StartsWith("!")) pdi_ld = pdi_ld.Substring(1);



                // With no target the method returns an empty string. With several it continues,
                // and because the loop below overwrites datsetName on each pass, the last target
                // wins.
                if ((LogicObjects.Count == 0))
                {

                    PCMToolMessage pcmExc = new PCMToolMessage("Logics was not connected when Goose was mapped to it!!!", Category.Error);

                    pcmExc = null;

                    return "";

                }



                else if ((LogicObjects.Count > 1))
                {

                    PCMToolMessage pcmExc = new PCMToolMessage("Logics was connected to many targets. Picking one.", Category.Error);

                    pcmExc = null;

                }



                foreach (IConnectableObject lObj in LogicObjects)
                {

                    // Targets are told apart by runtime class name: a class named Signal is read
                    // as ISignal, any other as IChannel.
                    if (string.Compare(lObj.GetType().Name, "Signal", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {

                        datsetName = ((ICDSTypeDescriptor)((ISignal)lObj).GetTypeDescriptor()).InternalTypeName;

                    }

                    else
                    {

                        datsetName = ((ICDSTypeDescriptor)((IChannel)lObj).GetTypeDescriptor()).InternalTypeName;

                    }

                }



            }



            // An upper bound of 3 means exactly four fields. Three or five fields return an empty
            // string.
            if (intAddrParts.GetUpperBound(0) == 3)
            {

                appId = intAddrParts[0];

                fromIedName = intAddrParts[1];

                apaddr = intAddrParts[2];

                fcda_idx = intAddrParts[3];

            }

            else
            {

                PCMToolMessage pcmExc = new PCMToolMessage("Invalid gooseInfo parameter to GetInternalAddress", Category.Error);

                pcmExc = null;

                return "";

            }



            // The eight fields are joined in a fixed order. GetSignal requires exactly eight and
            // reads the fourth, datsetName, as the signal's internal type name.
            string internalAddr = appId + "," + fromIedName + "," + apaddr + "," + datsetName + "," + fcda_idx + "," + fcda_idx_PDI + "," + pdi_ld + "," + pos;

            return internalAddr;

        }



        /// <summary>
        /// Builds access point, device and LN definitions for a non-system function block from the
        /// type-data document. The result is stored in dic_AccessPoints under the block's internal
        /// type name, replacing any earlier entry. Unlike GetDataSetLNDefinitions, it splits the
        /// name only on dots and reads no data sets. Returns null for a system function, for a name
        /// without a dot, or when no AccessPoint has children; null results are not cached.
        /// </summary>
        public List<IAccessPointDefinition> GetLNDefinitions(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,

                                                            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock function)

        {

            string xPathRoot = "/SCL/IED/AccessPoint";



            List<IAccessPointDefinition> lst_accPointDef = null;



            string fname = ((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName;



            string[] separators = null;

            if (!function.GetTypeDescriptor().IsSystemFunction)

            {

                separators = ((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName.Split('.');

            }



            if ((separators != null) && separators.Length > 1 && !function.GetTypeDescriptor().IsSystemFunction)

            {

                string xPath = xPathRoot + "/*";
                XmlNodeList selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                // The list is created only when some access point child exists, so the Server and
                // Client branches below can always add to it.
                if (selectedNodes.Count > 0)
                {

                    lst_accPointDef = new List<IAccessPointDefinition>();



                }



                foreach (XmlNode selectedNode in selectedNodes)
                {

                    #region Access point attributes

                    string name = "";



                    Boolean bRouter = false;

                    Boolean bClock = false;



                    if (selectedNode.ParentNode.Attributes["name"] != null)

                        name = selectedNode.ParentNode.Attributes["name"].Value.ToString();

                    if (selectedNode.ParentNode.Attributes["router"] != null)

                        bRouter = bool.Parse(selectedNode.ParentNode.Attributes["router"].Value.ToString());

                    if (selectedNode.ParentNode.Attributes["clock"] != null)

                        bClock = bool.Parse(selectedNode.ParentNode.Attributes["clock"].Value.ToString());

                    #endregion Access point attributes



                    switch (selectedNode.Name)
                    {

                        case "Server":
                            {


                                AccessPointServerDefinition serAccPointDef = new AccessPointServerDefinition(null, "",

                                   bClock, bRouter, name);



                                // The lnType of the device's LLN0 becomes the type of the
                                // LDeviceDefinition. It stays empty when the device has no LN0.
                                xPath = xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN0[@lnClass = 'LLN0']";

                                XmlNodeList nodeList = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                                string lnType = "";

                                if (nodeList.Count > 0)

                                    if (nodeList[0].Attributes["lnType"] != null)

                                        lnType = nodeList[0].Attributes["lnType"].Value.ToString();



                                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName, xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");



                                // For an LLN0 block, the union also selects the device's LN0,
                                // which the LN query cannot select.
                                if (separators[1].Equals("LLN0", StringComparison.InvariantCultureIgnoreCase))
                                {

                                    xPath = xPath + "|" + xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN0[@lnClass = 'LLN0']";

                                }



                                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                List<ILNDefinition> lst_serLNdef = new List<ILNDefinition>();



                                int logNinst = -1;

                                LDeviceDefinition lDevice = null;

                                List<ILDeviceDefinition> lst_refldef = new List<ILDeviceDefinition>();

                                string desc;

                                string temp = desc = "";

                                // The device comes from the parent LDevice of the first matched
                                // node and gets lst_serLNdef as its LN list, which the loop below
                                // fills.
                                if (selectedNodes.Count > 0)
                                {

                                    if (selectedNodes[0].ParentNode.Attributes["desc"] != null)

                                        desc = selectedNodes[0].ParentNode.Attributes["desc"].Value.ToString();

                                    if (selectedNodes[0].ParentNode.Attributes["inst"] != null)

                                        temp = selectedNodes[0].ParentNode.Attributes["inst"].Value.ToString();



                                    lDevice = new LDeviceDefinition(serAccPointDef, desc, temp, lnType, lst_serLNdef);

                                    lst_refldef.Add(lDevice);

                                }



                                foreach (XmlNode node in selectedNodes)
                                {

                                    #region LN attributes



                                    string l_desc = "";

                                    string prefix = l_desc;

                                    string l_Class = l_desc;

                                    // Server LNs take -1 when inst is missing or empty; the
                                    // initial 1 is always overwritten.
                                    logNinst = 1;



                                    if (node.Attributes["desc"] != null)

                                        l_desc = node.Attributes["desc"].Value.ToString();

                                    if (node.Attributes["inst"] != null && !(node.Attributes["inst"].Value.Equals(string.Empty)))

                                        logNinst = int.Parse(node.Attributes["inst"].Value.ToString());

                                    else

                                        logNinst = -1;

                                    if (node.Attributes["prefix"] != null)

                                        prefix = node.Attributes["prefix"].Value.ToString();

                                    if (node.Attributes["lnType"] != null)

                                        l_Class = node.Attributes["lnType"].Value.ToString();

                                    #endregion LN attributes



                                    // Each LN is linked to the device and the access point.
                                    // Missing desc, prefix and lnType give empty strings.
                                    lst_serLNdef.Add(new LNDefinition(l_desc, logNinst, lDevice, prefix, l_Class, serAccPointDef));

                                }



                                // When no LN matched, the device is still created from its LN0, so
                                // the access point lists it with an empty LN list. If LN0 is
                                // missing too, the server has no devices.
                                if (selectedNodes.Count == 0)
                                {

                                    xPath = xPathRoot + "/Server/LDevice[@inst = '" + separators[0] + "']/LN0[@lnClass = 'LLN0']";

                                    selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);

                                    if (selectedNodes.Count > 0)
                                    {

                                        if (selectedNodes[0].ParentNode.Attributes["desc"] != null)

                                            desc = selectedNodes[0].ParentNode.Attributes["desc"].Value.ToString();

                                        if (selectedNodes[0].ParentNode.Attributes["inst"] != null)

                                            temp = selectedNodes[0].ParentNode.Attributes["inst"].Value.ToString();



                                        lDevice = new LDeviceDefinition(serAccPointDef, desc, temp, lnType, lst_serLNdef);

                                        lst_refldef.Add(lDevice);

                                    }

                                }



                                serAccPointDef.Assign(lst_refldef);



                                lst_accPointDef.Add(serAccPointDef);

                                lst_refldef = null;

                                lst_serLNdef = null;

                                selectedNodes = null;



                                break;



                            }



                        case "Client":

                            {


                                // Client access points get their LNs directly, with instance 1 as
                                // the default and no device, as in GetDataSetLNDefinitions.
                                AccessPointClientDefinition clientAccPointDef = new AccessPointClientDefinition(null, "", false, false, name);



                                xPath = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName, xPathRoot + "/Client/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");



                                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



                                List<ILNDefinition> lst_logNodedef = new List<ILNDefinition>();





                                foreach (XmlNode selNode in selectedNodes)
                                {

                                    #region LN attributes



                                    string l_name = "";

                                    string prefix = l_name;

                                    string l_ClassName = l_name;

                                    int l_Inst = 1;



                                    if (selNode.Attributes["desc"] != null)

                                        l_name = selNode.Attributes["desc"].Value.ToString();

                                    if (selNode.Attributes["inst"] != null)

                                        l_Inst = int.Parse(selNode.Attributes["inst"].Value.ToString());

                                    if (selNode.Attributes["prefix"] != null)

                                        prefix = selNode.Attributes["prefix"].Value.ToString();

                                    if (selNode.Attributes["lnType"] != null)

                                        l_ClassName = selNode.Attributes["lnType"].Value.ToString();

                                    #endregion LN attributes



                                    lst_logNodedef.Add(new LNDefinition(l_name, l_Inst, null, prefix, l_ClassName, clientAccPointDef));

                                }



                                clientAccPointDef.Assign(lst_logNodedef);



                                lst_accPointDef.Add(clientAccPointDef);

                                lst_logNodedef = null;

                                selectedNodes = null;



                                break;

                            }



                        default:

                            {

                                break;

                            }

                    }

                }

            }



            else
            {

                PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("invalidFunctionName"), Category.Error);

                pcmExc = null;

            }



            // if we had a valid accesspoint definition then memory store it
            if (lst_accPointDef != null)

            {

                // The dictionary is created on first use. Storing again for the same block
                // replaces the older list.
                if (dic_AccessPoints == null)

                { dic_AccessPoints = new Dictionary<string, List<IAccessPointDefinition>>(); }



                if (dic_AccessPoints.ContainsKey(((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName))

                { dic_AccessPoints[((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName] = lst_accPointDef; }

                else

                { dic_AccessPoints.Add(((ICDSTypeDescriptor)function.GetTypeDescriptor()).InternalTypeName, lst_accPointDef); }

            }



            return lst_accPointDef;

        }



        /// <summary>
        /// Writes an SCL extract for one function block and returns it. The extract holds the
        /// Substation LNodes bound to the block's device and the block's LDevice with its LN0 data
        /// sets, report controls, DOIs and setting controls. It also holds its LN elements and the
        /// DataTypeTemplates those need. The file is cached per parent IED and internal type name.
        /// For a bad name, a folder failure or a missing LDevice, FunctionSCL itself is returned.
        /// </summary>
        public FileInfo GetLNInstanceValSCL(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,

                                            DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IFunctionBlock Function,

                                            System.IO.FileInfo FunctionSCL)

        {

            string OutFile;



            // FB names can be P1.P2.P3. Split after first part in separators[0]]
            string[] separators = null;

            // Same splitting as in GetDataSetLNDefinitions: underscores when they yield three or
            // more parts, otherwise dots. Fewer than two parts returns FunctionSCL unchanged.
            separators = ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName.Split('_');



            // DoEvents lets the Windows Forms message loop process pending messages before the XML
            // work starts.
            Application.DoEvents();

            string refModel = "LD0";

            if (separators.Length < 3) separators = ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName.Split('.');



            if (separators.Length < 2)
            {

                PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("invalidFunctionName"), Category.Error);

                pcmExc = null;

                return FunctionSCL;

            }



            // Look if we have it in cache
            try

            {

                // The cache file name includes the block's internal type name and lies in the
                // parent IED's folder, so the blocks of one IED share a folder. If no parent IED
                // is found, CreateTempDirectory throws on the null object and the catch returns
                // FunctionSCL.
                OutFile = Path.Combine(CreateTempDirectory(GetParentIEDNso(nso)), "GetLNInstanceValSCL." + ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName + ".xml");



                if (File.Exists(OutFile))

                {

                    return new FileInfo(OutFile);

                }

            }

            catch (Exception x)

            {

                PCMToolMessage pcmExc = new PCMToolMessage(string.Format("GetLNInstanceValSCL : {0}", x.Message), Category.Error);

                pcmExc = null;

                return FunctionSCL;

            }



            #region Load function doc

            // Load function doc

            XmlDocument functionDoc = new XmlDocument();

            functionDoc.PreserveWhitespace = false;

            // FunctionSCL supplies the LDevice, LN0 and LN shells and the LDevice children whose
            // lnType selects templates. The contents are copied from ad_doc_type_data.
            functionDoc.Load(FunctionSCL.FullName);

            #endregion



            // our output document

            XmlDocument outDoc = new XmlDocument();

            outDoc.PreserveWhitespace = true;



            // variables

            string xPathQueryToGetSubstation = "/SCL/Substation";

            string xPathQueryToGetIED = "/SCL/IED/AccessPoint/Server";



            // XPath queries

            string queryStr;

            XmlNodeList selectedNodes;



            #region Get substation node

            // Get the Substation node

            queryStr = xPathQueryToGetSubstation + "//*[@ldInst='" + separators[0] + "' and @lnClass='LLN0']";

            // Finds the elements under Substation that bind the block device's LLN0 (ldInst plus
            // lnClass LLN0). Only the first one's ancestors are rebuilt.
            selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

            XmlNode currNode = null; // insert new nodes at this point



            if (selectedNodes.Count > 0)
            {

                // We need all its ancestors (down to Substation node)

                XmlNodeList nodeList = ((XmlElement)selectedNodes[0]).SelectNodes("ancestor::*");

                // ancestor::* excludes the matched node itself. The shells are rebuilt from the
                // root down; currNode keeps the root copy for the IED and template parts, and
                // insertPoint ends on the innermost ancestor.
                XmlNode insertPoint = null;



                // Iterate through all the ancestors, recreating them in outDoc

                foreach (XmlNode node in nodeList)
                {

                    if (insertPoint == null)
                    {

                        outDoc.AppendChild(outDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));

                        outDoc.AppendChild(outDoc.ImportNode(node, false));

                        insertPoint = outDoc.LastChild;

                        currNode = insertPoint;

                    }

                    else
                    {

                        insertPoint.AppendChild(outDoc.ImportNode(node, false));

                        insertPoint = insertPoint.LastChild;

                    }

                }



                // Add all LNodes

                if (separators[1].Equals("LLN0") == false)
                {

                    // The LLN0 bindings are copied without children, and only when the block is
                    // not LLN0 (case-sensitive check).
                    foreach (XmlNode node in selectedNodes)
                    {

                        insertPoint.AppendChild(outDoc.ImportNode(node, false));

                    }

                }



                queryStr = xPathQueryToGetSubstation + "//*[@ldInst='" + separators[0] + "' and concat(@prefix,@lnClass,@lnInst)='";

                queryStr = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName, queryStr);



                // Get all connected nodes

                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

                bool cloneCond = false;

                // Each binding to a mapped LN name is copied whole. The first binding whose parent
                // is a ConductingEquipment brings a childless copy of that parent, and insertPoint
                // moves into it. That binding and every later one, even those under other parents,
                // go inside that copy.
                foreach (XmlNode node in selectedNodes)
                {

                    if (node.ParentNode.Name == "ConductingEquipment" && cloneCond == false)
                    {

                        insertPoint.AppendChild(outDoc.ImportNode(node.ParentNode, false));

                        cloneCond = true;



                        insertPoint = insertPoint.LastChild;

                    }

                    insertPoint.AppendChild(outDoc.ImportNode(node, true));

                }

            }

            #endregion Get substation node



            #region Get IED node

            // Get LLN0 node

            queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN0";

            // The IED part starts from the LN0 of the block's device in FunctionSCL. Without one,
            // the AccessPoint named like separators[0] is used, and xPathQueryToGetIED drops its
            // Server step, so every later LDevice query looks directly under AccessPoint.
            selectedNodes = XMLHandler.GetXPathNodes(functionDoc, queryStr);



            // We may also need some nodes from the original IED nodes
            List<string> dsAlreadyAdded = new List<string>();



            if (selectedNodes.Count == 0)
            {

                xPathQueryToGetIED = "/SCL/IED/AccessPoint";

                queryStr = xPathQueryToGetIED + "[@name = '" + separators[0] + "']";

                selectedNodes = XMLHandler.GetXPathNodes(functionDoc, queryStr);

            }



            if (selectedNodes.Count > 0)
            {

                XmlElement lln0Node = (XmlElement)selectedNodes[0];

                // We need all its ancestors (down to IED node)

                selectedNodes = lln0Node.SelectNodes("ancestor::*");



                // Use parts of the original IED node

                XmlNode currParent = currNode;



                // Iterate through all the ancestors, recreating them in outDoc

                XmlNode ldeviceNode = null;



                // If the substation part already made the SCL root, currParent starts there and
                // the SCL ancestor is skipped; otherwise the first ancestor becomes a new root.
                // ldeviceNode ends on the deepest LDevice or IED copy. Example: ancestors SCL,
                // IED, AccessPoint, Server, LDevice give the LDevice copy, while the fallback
                // AccessPoint's ancestors SCL, IED give the IED copy.
                foreach (XmlNode node in selectedNodes)
                {

                    if (currParent == null)
                    {

                        outDoc.AppendChild(outDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));

                        outDoc.AppendChild(outDoc.ImportNode(node, false));

                        currParent = outDoc.LastChild;

                        currNode = currParent;

                    }

                    else if (node.Name != "SCL")
                    {

                        currParent.AppendChild(outDoc.ImportNode(node, false));

                        currParent = currParent.LastChild;

                        if (currParent.Name == "LDevice")

                            ldeviceNode = currParent;

                        if (currParent.Name == "IED")

                            ldeviceNode = currParent;

                    }

                }



                // Add necessary data from the original IED node

                queryStr = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName, xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN0/DataSet/FCDA[concat(@prefix,@lnClass,@lnInst)='");



                // Get all connected nodes

                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

                XmlNode ldNode = null;

                // FCDAs in LN0 data sets that point at the mapped LN names are copied. The first
                // FCDA brings a childless LN0 copy, ldNode. Each DataSet name seen for the first
                // time gets a childless copy under it, and every FCDA goes into the most recently
                // created DataSet copy.
                foreach (XmlNode node in selectedNodes)
                {

                    // A DataSet without a name ends the whole loop, not just this entry.
                    if (node.ParentNode.Attributes["name"] == null)

                        break;

                    string dsName = node.ParentNode.Attributes["name"].Value.ToString();

                    if (ldNode == null)
                    {

                        ldeviceNode.AppendChild(outDoc.ImportNode(node.ParentNode.ParentNode, false));

                        ldNode = ldeviceNode.LastChild;

                    }

                    if (!(dsAlreadyAdded.Contains(dsName)))
                    {

                        // Clone the dataset node first time

                        ldNode.AppendChild(outDoc.ImportNode(node.ParentNode, false));

                        currParent = ldNode.LastChild;

                        dsAlreadyAdded.Add(dsName);

                    }



                    // Clone associated FCDA nodes

                    currParent.AppendChild(outDoc.ImportNode(node, true));

                }



                // Add related ReportControlBlocks

                foreach (string ds in dsAlreadyAdded)
                {

                    // Adds every ReportControl of LN0 whose datSet names a data set copied above.
                    // ldNode exists here, since any name in the list came with an FCDA.
                    queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN0/ReportControl[@datSet='" + ds + "']";
                    selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);



                    foreach (XmlNode node in selectedNodes)
                    {

                        ldNode.AppendChild(outDoc.ImportNode(node, true));

                    }

                }



                // Add related DOIs

                queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN0/DOI";

                // DOI and SettingControl children of LN0 are copied whole. If no FCDA has created
                // ldNode yet, it is created from their LN0 parent.
                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);



                foreach (XmlNode node in selectedNodes)
                {

                    if (ldNode == null)
                    {

                        ldeviceNode.AppendChild(outDoc.ImportNode(node.ParentNode, false));

                        ldNode = ldeviceNode.LastChild;

                    }

                    ldNode.AppendChild(outDoc.ImportNode(node, true));

                }

                queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN0/SettingControl";

                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);

                foreach (XmlNode node in selectedNodes)
                {

                    if (ldNode == null)
                    {

                        ldeviceNode.AppendChild(outDoc.ImportNode(node.ParentNode, false));

                        ldNode = ldeviceNode.LastChild;

                    }

                    ldNode.AppendChild(outDoc.ImportNode(node, true));

                }



                // Add LN nodes

                queryStr = GetXPathQueryForFB(nso, ((ICDSTypeDescriptor)Function.GetTypeDescriptor()).InternalTypeName, xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) = '");

                // LN shells come from FunctionSCL, while their children come from the LN with the
                // same prefix, lnClass and inst in the type-data document. An LN without a prefix
                // is matched on lnClass and inst only.
                selectedNodes = XMLHandler.GetXPathNodes(functionDoc, queryStr);



                currParent = ldeviceNode;

                foreach (XmlNode node in selectedNodes)
                {

                    currParent.AppendChild(outDoc.ImportNode(node, false));

                    currParent = currParent.LastChild;



                    if (currParent.Attributes["prefix"] != null)
                    {

                        queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN[concat(@prefix, @lnClass, @inst) ='" + currParent.Attributes["prefix"].Value + currParent.Attributes["lnClass"].Value + currParent.Attributes["inst"].Value + "']";



                    }

                    else
                    {

                        queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/LN[concat(@lnClass, @inst) ='" + currParent.Attributes["lnClass"].Value + currParent.Attributes["inst"].Value + "']";

                    }

                    XmlNodeList contentNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr + "/*");

                    // Add the LN's content

                    foreach (XmlNode cNode in contentNodes)
                    {

                        currParent.AppendChild(outDoc.ImportNode(cNode, true));

                    }

                    // Returning to ldeviceNode after each LN keeps all copied LNs as siblings
                    // under the device.
                    currParent = currParent.ParentNode;

                }

                #endregion Get IED node



                #region DataTypeTemplates

                // Childless DataTypeTemplates copies go under the root, and the last one receives
                // the types.
                queryStr = "/SCL/DataTypeTemplates";

                selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, queryStr);



                XmlNode datatypeTemplatesNode = null;

                foreach (XmlNode node in selectedNodes)
                {

                    currNode.AppendChild(outDoc.ImportNode(node, false));

                    datatypeTemplatesNode = currNode.LastChild;

                }



                // Now iterate over the LDevice node, add in LnodeTypes and DOTypes and DATypes

                List<string> l_doTypes = new List<string>();

                // The three lists are shared by every GetLNodeType call below, so a DOType, DAType
                // or EnumType used by several LNs is copied only once.
                List<string> l_daTypes = new List<string>();

                List<string> l_enumTypes = new List<string>();



                // Every element under the LDevice in FunctionSCL that has an lnType, LN0 included,
                // adds its LNodeType and the types it reaches.
                queryStr = xPathQueryToGetIED + "/LDevice[@inst = '" + separators[0] + "']/*";

                selectedNodes = XMLHandler.GetXPathNodes(functionDoc, queryStr);

                foreach (XmlNode node in selectedNodes)
                {

                    if (node.Attributes["lnType"] != null)
                    {

                        string lnType = node.Attributes["lnType"].Value.ToString();

                        GetLNodeType(lnType, "/SCL/DataTypeTemplates", ref ad_doc_type_data, ref outDoc, ref datatypeTemplatesNode,

                                    ref l_doTypes, ref l_daTypes, ref l_enumTypes);

                    }

                }

                #endregion DataTypeTemplates



                selectedNodes = null;

                ldNode = null;

                queryStr = null;

                l_doTypes = null;

                l_daTypes = null;

                l_enumTypes = null;

                datatypeTemplatesNode = null;

            }

            else
            {

                // When no LDevice is found, nothing is written and the input FunctionSCL file is
                // returned unchanged.
                OutFile = FunctionSCL.FullName;

                PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("missingLDevice"), Category.Error);

                pcmExc = null;

                return FunctionSCL;

            }



            // Write out the result
            selectedNodes = null;

            // The extract is written in UTF-8 to the cache path, so the next call for the same
            // block and IED returns this file directly.
            XmlTextWriter sclWriter = new XmlTextWriter(OutFile, System.Text.Encoding.UTF8);

            outDoc.WriteContentTo(sclWriter);

            sclWriter.Flush();

            sclWriter.Close();



            functionDoc = null;

            outDoc = null;

            sclWriter = null;

            dsAlreadyAdded = null;

            queryStr = null;

            separators = null;

            xPathQueryToGetSubstation = null;

            xPathQueryToGetIED = null;

            return new FileInfo(OutFile);

        }



    /// <summary>
    /// Writes an SCL file with the LNodeType of the given id and every DOType, DAType and EnumType
    /// it reaches, under childless copies of SCL and DataTypeTemplates, and returns it. The file is
    /// cached per parent IED and type id. Returns null, with no file written, when the folder
    /// lookup fails or no LNodeType with that id exists.
    /// </summary>
    public FileInfo GetLNTypeSCL(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,

                                        string LNType)

    {

        // SCL templates name

        string OutFile;



        // Look if we have it in cache
        try

        {

            OutFile = Path.Combine(CreateTempDirectory(GetParentIEDNso(nso)), "GetLNTypeSCL." + LNType + ".xml");



            if (File.Exists(OutFile))

            {

                return new FileInfo(OutFile);

            }

        }

        catch (Exception x)

        {

            PCMToolMessage pcmExc = new PCMToolMessage(string.Format("GetLNTypeSCL : {0}", x.Message), Category.Error);

            pcmExc = null;

            return null;

        }



        // variables

        string xPathToGetDataTypeTemplates = "/SCL/DataTypeTemplates";



        // our output document

        XmlDocument outDoc = new XmlDocument();

        outDoc.PreserveWhitespace = true;



        // used variables

        string xPath;

        xPath = xPathToGetDataTypeTemplates + "/LNodeType[@id='" + LNType + "']";

        XmlNodeList selectedNodes = XMLHandler.GetXPathNodes(ad_doc_type_data, xPath);



        XmlNode datatypeTemplatesNode = null;



        // Get DataTypeTemplates and all its ancestors
        if (selectedNodes.Count > 0)

        {

            XmlElement msgNode = (XmlElement)selectedNodes[0];



            // Rebuilds the ancestors, SCL and DataTypeTemplates, as childless copies.
            // datatypeTemplatesNode is the copy that GetLNodeType fills.
            selectedNodes = msgNode.SelectNodes("ancestor::*");



            XmlNode currNode = null;

            foreach (XmlNode node in selectedNodes)
            {

                if (currNode == null)
                {

                    outDoc.AppendChild(outDoc.CreateNode(XmlNodeType.XmlDeclaration, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));

                    outDoc.AppendChild(outDoc.ImportNode(node, false));

                    currNode = outDoc.LastChild;

                }

                else
                {

                    currNode.AppendChild(outDoc.ImportNode(node, false));

                    currNode = currNode.LastChild;

                    if (currNode.Name == "DataTypeTemplates")

                        datatypeTemplatesNode = currNode;

                }

            }

        }



        // Also stays null when an LNodeType with that id exists but not under a DataTypeTemplates
        // element.
        if (datatypeTemplatesNode == null)
        {

            PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("dateTypeTemplatesMissing"), Category.Error);

            pcmExc = null;

            return null;

        }



        List<string> l_doTypes, l_daTypes, l_enumTypes;



        l_doTypes = new List<string>();

        l_daTypes = new List<string>();

        l_enumTypes = new List<string>();

        // Fresh lists per call: this file holds only the types reached from one LNodeType.
        GetLNodeType(LNType, xPathToGetDataTypeTemplates, ref ad_doc_type_data, ref outDoc, ref datatypeTemplatesNode,

                        ref l_doTypes, ref l_daTypes, ref l_enumTypes);



        // Write out the result

        XmlTextWriter sclWriter = new XmlTextWriter(OutFile, System.Text.Encoding.UTF8);

        outDoc.WriteContentTo(sclWriter);

        sclWriter.Flush();

        sclWriter.Close();



        xPath = null;

        xPathToGetDataTypeTemplates = null;

        outDoc = null;

        sclWriter = null;

        l_doTypes = null;

        l_daTypes = null;

        l_enumTypes = null;

        selectedNodes = null;

        datatypeTemplatesNode = null;



        return new FileInfo(OutFile);

    }



    /// <summary>

    /// Get Signal by its internal address

    /// </summary>

    /// <param name="nso"></param>

    /// <param name="IntAddr"></param>

    /// <param name="application"></param>

    /// <returns></returns>

    public ISignal GetSignal(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso,

                                   string IntAddr,

                                   DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData.IApplication application)

    {

        //Initiate the variables

        string[] intAddrParts = IntAddr.Split(new char[] { ',' });



        // IntAddr must have exactly eight comma-separated fields, the layout GetInternalAddress
        // builds. Any other count returns null.
        if (!(intAddrParts.GetUpperBound(0) == 7))

        {

            PCMToolMessage pcmExc = new PCMToolMessage("Invalid intAddr parameter (" + IntAddr + ") to GetSignal", Category.Error);

            pcmExc = null;

            return null;

        }



        // The fourth field holds the signal's internal type name. Example:
        // "a,b,c,S1,d,0,OR,Dynamic" searches for S1.
        string internalTypeName = intAddrParts[3];



        // Now search in our application for our Signal

        foreach (ITask currTask in application.Tasks)

        {

            foreach (IProgramOrganizationalUnit currProgram in currTask.POUs)

            {

                // The POU named POU_MAGIC_NUMBER is skipped. All other POUs of all tasks are
                // searched, and the first OUT signal with the name is returned.
                if (((ICDSObject)currProgram).Name == POU_MAGIC_NUMBER)

                    continue; // this is not the POU you're looking for 



                foreach (IFunctionBlock currfblock in currProgram.FunctionBlocks)

                {

                    foreach (ISignal currOutput in currfblock.GetSignals(Direction.OUT))

                    {

                        if (internalTypeName == ((ICDSTypeDescriptor)currOutput.GetTypeDescriptor()).InternalTypeName)

                        {

                            return currOutput;

                        }

                    }

                }

            }

        }



        // Without a match, a name without a dot is reported as ambiguous. Either way null is
        // returned.
        if (!internalTypeName.Contains("."))
        {

            PCMToolMessage pcmExc = new PCMToolMessage("Signal " + internalTypeName + " in intAddr parameter ambiguous", Category.Error);

            pcmExc = null;

            return null;

        }

        return null;

    }



    #endregion SCL
    #endregion Public Methods



    #region Protected Fields

    /// <summary>
    /// Source of the error message texts, read from the named resource set in this assembly.
    /// </summary>
    protected static ResourceManager resourceManager

        = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.RIO.SCLDispatcher.Dyn_FIObjectTypeCommon", Assembly.GetExecutingAssembly());

    /// <summary>
    /// Compared with POU names in GetSignal; the POU with this name is left out of the signal
    /// search.
    /// </summary>
    protected const string POU_MAGIC_NUMBER = "{21aa82fc-e737-4e55-9221-b3abbd8f3659}";



    protected IPCMNavigatorStructureObject Nso;

    /// <summary>
    /// Static, so shared by all instances and replaced by each constructor. UpdateSclCache replaces
    /// ad_doc_type_data alone, and every XPath lookup in this class reads that document.
    /// </summary>
    protected static XmlDocument ad_doc;
    protected static XmlDocument ad_doc_type_data;
    /// <summary>
    /// Shared list of temp folders. AddFolderToEraseList adds each per-object folder once.
    /// </summary>
    protected static List<string> l_SclDispTempFolders;

    /// <summary>
    /// Internal type names of conversion blocks, read by the constructor. GetInternalAddress passes
    /// it by ref to ResolveTargetSignal.
    /// </summary>
    protected List<string> conversionFunctions;
    #endregion Protected Fields



    #region Private Methods
    #region IEC61850-6

    /// <summary>
    /// Returns the folder PCMDataLocation/FIConPackImportedCID/SclTemp/&lt;object Guid&gt;,
    /// creating missing levels. On a creation failure it returns an empty string. A null object
    /// throws, which every caller in this class catches.
    /// </summary>
    private string CreateTempDirectory(IPCMNavigatorStructureObject nso)

    {

        string sclTempRoot = Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), "SclTemp");



        if (!Directory.Exists(sclTempRoot))

        {

            try

            {

                Directory.CreateDirectory(sclTempRoot);

            }

            catch (Exception x)

            {

                PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackImportedCID\\SclTemp" + x.Message, Category.Error);

                pcmExc = null;

                return "";

            }

        }



        sclTempRoot = Path.Combine(sclTempRoot, nso.GuidValue.ToString());



        // Registered before creation, so a folder is listed even when creating it fails.
        AddFolderToEraseList(sclTempRoot);



        if (!Directory.Exists(sclTempRoot))

        {

            try

            {

                Directory.CreateDirectory(sclTempRoot);

            }

            catch (Exception x)
            {

                PCMToolMessage pcmExc = new PCMToolMessage(resourceManager.GetString("cantCreateDirectory") + " FIConPackImportedCID\\SclTemp\\" + nso.GuidValue.ToString() + ". " + x.Message, Category.Error);

                pcmExc = null;

                return "";

            }

        }



        return sclTempRoot;

    }



    /// <summary>
    /// Adds a folder only if it is not already listed, so repeated calls for one object keep a
    /// single entry.
    /// </summary>
    private void AddFolderToEraseList(string tempFolder)
    {

        if (!(l_SclDispTempFolders.Contains(tempFolder)))

        {

            l_SclDispTempFolders.Add(tempFolder);

        }

    }



    /// <summary>
    /// Walks up from the given object to the nearest IED, returning the object itself when it
    /// already is one. Returns null when the walk passes the root or reaches a TOPLEVEL_IED, and
    /// when any step throws, as on a null argument.
    /// </summary>
    private static IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
    {

        IPCMNavigatorStructureObject retNso = selectedNso;

        try

        {

            // The TOPLEVEL_IED check runs only on parents, after each step up.
            while (retNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
            {

                retNso = retNso.GetParent();

                if (retNso == null || retNso.Dso.DataStructureObjectType == DataStructureObjectType.TOPLEVEL_IED)

                {

                    retNso = null;

                    break;

                }

            }

        }

        catch (Exception x)

        {

            PCMToolMessage pcmExc = new PCMToolMessage(string.Format("GetParentIEDNso : {0}", x.Message), Category.Error);

            pcmExc = null;

            retNso = null;

        }



        return retNso;

    }



    /// <summary>
    /// Copies the LNodeType with the given id from ad_doc into xn_DataTypeTemplates of res_doc,
    /// unless res_doc already holds one with that id. It then hands the LNodeType's children to
    /// GetDOs, so their DOTypes and every type below follow. The parameter ad_doc hides the static
    /// field of the same name.
    /// </summary>
    private void GetLNodeType(string LNType, string xp_root, ref System.Xml.XmlDocument ad_doc, ref System.Xml.XmlDocument res_doc,

                                ref System.Xml.XmlNode xn_DataTypeTemplates, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)

    {



        string xPath = xp_root + "/LNodeType[@id='" + LNType + "']";



        XmlNodeList selNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

        foreach (XmlNode node in selNodes)
        {

            // The LNodeType is copied only if the output does not hold it yet, so two LNs of one
            // type give one template.
            if (XMLHandler.GetXPathNodes(res_doc, xPath).Count == 0)

                xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(node, true));



        }

        selNodes = null;



        xPath = xp_root + "/LNodeType[@id='" + LNType + "']/*";

        GetDOs(ref ad_doc, xp_root, xPath, ref res_doc, ref xn_DataTypeTemplates, ref l_doTypes, ref l_daTypes, ref l_enumTypes);

    }



    /// <summary>
    /// For each child with a type attribute, copies the DOType of that id unless l_doTypes already
    /// lists it, records the id, and walks the DOType's children through GetDAs. The children are
    /// walked even for a DOType seen before; the lists keep anything from being copied twice.
    /// </summary>
    private void GetDOs(ref System.Xml.XmlDocument ad_doc, string xp_root, string xPath, ref System.Xml.XmlDocument res_doc,

                            ref System.Xml.XmlNode xn_DataTypeTemplates, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)

    {

        XmlNode node;

        XmlNodeList selNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

        foreach (XmlNode selNode in selNodes)
        {

            if (selNode.Attributes["type"] != null)
            {

                string t_type = selNode.Attributes["type"].Value.ToString();



                xPath = xp_root + "/DOType[@id='" + t_type + "']";



                XmlNodeList nodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                foreach (XmlNode sNode in nodes)
                {

                    if (!(l_doTypes.Contains(t_type)))
                    {

                        node = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(sNode, true));

                    }

                }

                

                // Recorded after the copy loop, so the id is listed even when no DOType with it
                // exists.
                l_doTypes.Add(t_type);



                xPath = xp_root + "/DOType[@id='" + t_type + "']/*";

                GetDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, xPath, ref l_doTypes, ref l_daTypes, ref l_enumTypes);

            }



        }

        selNodes = null;

    }



    /// <summary>
    /// Handles the children of a DOType. A child with both bType and type brings its EnumType when
    /// bType is Enum, else its DAType, and GetBDAs then follows that DAType's members. A child with
    /// only type is treated as a nested DOType: copied once and walked recursively.
    /// </summary>
    private void GetDAs(ref System.Xml.XmlDocument ad_doc, string xp_root, ref System.Xml.XmlDocument res_doc,

                            ref System.Xml.XmlNode xn_DataTypeTemplates, string xPath, ref List<string> l_doTypes, ref List<string> l_daTypes, ref List<string> l_enumTypes)

    {

        XmlNode node;

        XmlNodeList selNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

        foreach (XmlNode selNode in selNodes)
        {

            if (selNode.Attributes["bType"] != null && selNode.Attributes["type"] != null)
            {

                string b_type = selNode.Attributes["bType"].Value.ToString();

                string t_type = selNode.Attributes["type"].Value.ToString();

                if (b_type == "Enum")
                {

                    xPath = xp_root + "/EnumType[@id='" + t_type + "']";

                }

                else
                {

                    xPath = xp_root + "/DAType[@id='" + t_type + "']";

                }



                XmlNodeList nodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                foreach (XmlNode sNode in nodes)
                {

                    // Copied only if the id is not yet in the list for its kind, so an EnumType
                    // and a DAType with the same id are tracked separately.
                    if (((b_type == "Enum" && !(l_enumTypes.Contains(t_type))) || (b_type != "Enum" && !(l_daTypes.Contains(t_type)))))

                        node = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(sNode, true));

                }

                if (b_type == "Enum")
                {

                    if (!(l_enumTypes.Contains(t_type)))
                    {

                        l_enumTypes.Add(t_type);

                    }

                }

                else if (!(l_daTypes.Contains(t_type)))
                {

                    l_daTypes.Add(t_type);

                }



                // GetBDAs is called even when the type was already recorded. Its own lists stop it
                // from copying anything twice.
                GetBDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, t_type, ref l_daTypes, ref l_enumTypes);

            }

            else if (selNode.Attributes["type"] != null)
            {

                string t_type = selNode.Attributes["type"].Value.ToString();



                xPath = xp_root + "/DOType[@id='" + t_type + "']";



                XmlNodeList nodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                foreach (XmlNode sNode in nodes)
                {

                    // In this branch the id is recorded only when a DOType was actually copied.
                    if (!(l_doTypes.Contains(t_type)))
                    {

                        node = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(sNode, true));

                        l_doTypes.Add(t_type);

                    }

                }



                xPath = xp_root + "/DOType[@id='" + t_type + "']/*";

                GetDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, xPath, ref l_doTypes, ref l_daTypes, ref l_enumTypes);

            }

        }

        selNodes = null;

    }



    /// <summary>
    /// Walks the members of DAType t_type and copies each EnumType or DAType they reference that is
    /// not yet recorded. It recurses only into a DAType seen for the first time, so nesting is
    /// followed to any depth. A type that refers back to one already recorded stops the recursion.
    /// </summary>
    private void GetBDAs(ref System.Xml.XmlDocument ad_doc, string xp_root, ref System.Xml.XmlDocument res_doc,

                            ref System.Xml.XmlNode xn_DataTypeTemplates, string t_type, ref List<string> l_daTypes, ref List<string> l_enumTypes)

    {

        XmlNode node;

        // The query is fixed here, before t_type is reused for each member's type.
        string xPath = xp_root + "/DAType[@id='" + t_type + "']/*";



        XmlNodeList selNodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

        foreach (XmlNode selNode in selNodes)
        {

            if (selNode.Attributes["bType"] != null && selNode.Attributes["type"] != null)
            {

                string b_type = selNode.Attributes["bType"].Value.ToString();

                t_type = selNode.Attributes["type"].Value.ToString();

                if (b_type == "Enum")
                {

                    xPath = xp_root + "/EnumType[@id='" + t_type + "']";

                }

                else
                {

                    xPath = xp_root + "/DAType[@id='" + t_type + "']";

                }



                XmlNodeList nodes = XMLHandler.GetXPathNodes(ad_doc, xPath);

                foreach (XmlNode sNode in nodes)
                {

                    if (((b_type == "Enum" && !(l_enumTypes.Contains(t_type))) || (b_type != "Enum" && !(l_daTypes.Contains(t_type)))))

                        node = xn_DataTypeTemplates.AppendChild(res_doc.ImportNode(sNode, true));

                }

                nodes = null;



                if (b_type == "Enum")
                {

                    if (!(l_enumTypes.Contains(t_type)))
                    {

                        l_enumTypes.Add(t_type);

                    }

                }

                else if (!(l_daTypes.Contains(t_type)))
                {

                    l_daTypes.Add(t_type);

                    GetBDAs(ref ad_doc, xp_root, ref res_doc, ref xn_DataTypeTemplates, t_type, ref l_daTypes, ref l_enumTypes);

                }

            }

        }

        selNodes = null;

    }



    /// <summary>
    /// Completes an XPath prefix that ends inside an opened quote into a union with one branch per
    /// LN name mapped to the block. Mappings pair an SCL reference with a block internal name, and
    /// each reference whose value equals FBInternalName contributes its part after the first dot.
    /// Without a mapping, the block name after its first dot is used, or the whole name when it has
    /// no dot.
    /// </summary>
    private string GetXPathQueryForFB(IPCMNavigatorStructureObject nso, string FBInternalName, string xPath)
    {

        string xPathLastPart = "']";

        string sep = " | ";



        string retXPathQuery = string.Empty;



        List<string> connectedLNodes = new List<string>();

        Dictionary<string, string> mappings = new Dictionary<string, string>();



        // Case-sensitive match on the block name; references mapped to other blocks are ignored.
        mappings = ConPackUtilitiesRIO.GetLNFDMappingsFromPDS(nso);



        if (mappings.Count > 0)

        {

            foreach (KeyValuePair<string, string> sclRef in mappings)
            {

                if (sclRef.Value.Equals(FBInternalName))
                {

                    connectedLNodes.Add(sclRef.Key);

                }

            }

        }



        if (connectedLNodes.Count > 0)
        {

            for (int i = 0; i < connectedLNodes.Count; i++)
            {

                // Example: with prefix P, references LD1.AB1 and LD1.CD2 give P + AB1'] | P +
                // CD2']. Only the second dot part is used, so A.B.C contributes B.
                retXPathQuery += xPath + connectedLNodes[i].Split('.')[1] + xPathLastPart + sep;

            }

        }

        else
        {

            if (FBInternalName.Split('.').Length > 1)
            {

                retXPathQuery = xPath + FBInternalName.Split('.')[1] + xPathLastPart + sep;

            }

            else
            {

                retXPathQuery = xPath + FBInternalName + xPathLastPart + sep;

            }

        }



        // Drops the last two characters, the pipe and the space of the final separator. The one
        // trailing space left is ignored by XPath.
        return retXPathQuery.Substring(0, retXPathQuery.ToString().Length - 2);

    }

    #endregion IEC61850-6

    /// <summary>
    /// Reloads the type-data document from the parent IED's file into the static field, so all
    /// instances see the new content. Cached SCL files in the temp folders are not changed. A load
    /// failure keeps the previous document.
    /// </summary>
    public static void UpdateSclCache(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
    {

        try

        {

            string adFilePath = ConPackUtilitiesRIO.GetADFilePath(GetParentIEDNso(nso));

            XmlDocument adDoc = new XmlDocument();

            adDoc.PreserveWhitespace = false;



            // The static field is replaced only after Load succeeds.
            adDoc.Load(adFilePath);

            ad_doc_type_data = adDoc;

        }

        catch (Exception x)

        {

            PCMToolMessage pcmExc = new PCMToolMessage(string.Format("{0} {1}", resourceManager.GetString("ErrorInUpdatingSclCache"), x.Message), Category.Warning);

            pcmExc = null;

        }

    }

    #endregion Private Methods

}

}
