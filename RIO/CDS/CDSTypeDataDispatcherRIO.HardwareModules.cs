/*
 * Builds hardware module type descriptions for an IED from its device configuration XML.
 * GetHardWareBlocks walks every FB element in the tACT private section and turns each one into a
 * HardwareModule with a creation rule and input/output channels, keyed by its object id.
 * CreateChannelType builds one ChannelV2 per IN/OUT child, with GetSignalName locating the
 * matching DOI under the logical node. AddSystemHWModuleParameters adds a module for each enum
 * entry whose type index is not yet in the table it is given. The methods use instance fields such
 * as _fnBlockName, _funcOID, _fnBlockType, _name and _signalDirection as working state, so each
 * module or channel is finished before the next one overwrites them.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Exceptions;
using System.Xml;
using System.IO;
using System.Collections;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities;
using System.Diagnostics;
using System.Linq;
using DRAVEVIO.PCM.Utility.Logging;
using System.Drawing;
using System.Resources;
using System.Text;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.CDS
{
    public partial class CDSTypeDataDispatcherRIO : ProgressReportingDispatcher, IPCMCDSTypeData
    {
        /// <summary>
        /// Returns a Hashtable from object id (Guid) to HardwareModule. Only FB nodes that end with
        /// a type index above -1 and count as physical are kept, either through a PHY-view child or
        /// through a guid listed in mappings. Any exception is caught at the end and rethrown. The
        /// completion message and timing are only logged on success.
        /// </summary>
        private Hashtable GetHardWareBlocks(IPCMNavigatorStructureObject nso)
        {
            Hashtable hwBlocks = new Hashtable();
            // Wall-clock start, used at the end to log the elapsed milliseconds.
            DateTime startTime = DateTime.Now;

            PCMToolMessage objToolMsg = new PCMToolMessage("Started to collect HW blocks.", Category.Debug, "CDSTypeDataDispatcherTiger", nso.Caption);

            // Declared outside the loop, so it keeps the last assigned value from one FB to the
            // next.
            Guid hwModuleGUID = new Guid();
            try
            {

                String bitMapFileName = string.Empty;

                string biBitMapFile = string.Empty;
                string boBitmapFile = string.Empty;

                // GetLocation is only called when _typeDefPath is null or empty.
                // Directory.GetParent in the next lines is then applied to _typeDefPath to place
                // the BI and BO bitmaps beside the type definition file.
                if (string.IsNullOrEmpty(this._typeDefPath))
                {
                    GetLocation(nso);
                }

                biBitMapFile = Path.Combine(Directory.GetParent(_typeDefPath).FullName, BIBITMAP_PATH);
                boBitmapFile = Path.Combine(Directory.GetParent(_typeDefPath).FullName, "BO.bmp");

                // bitMapFileName is never changed after its initialization, so every
                // HardwareModule built here receives that same value through _fnBitMapFile.
                _fnBitMapFile = bitMapFileName;
                int instanceCount = 0;

                // All XPath queries below read this one device configuration file.
                String contextFilePath = _deviceConfFilePath;

                XmlNodeList nodesFunctions;

                Hashtable hwBlockLNS = new Hashtable();

                // Maps "LDeviceInst.prefix+lnClass+inst" (for example "LD0.LEDGGIO1") to its LN
                // XmlNode. These keys are the same shape as the FunctionIdentifier values and the
                // first two dot parts of a signal path.
                Hashtable hardwareBlockByPath = new Hashtable();
                // Per-FB counts of visible OUT and IN children. They are reset for each FB and
                // used to size its bitmaps.
                int pinnumberBO = 0;
                int pinnumberBI = 0;

                string name = "";

                int boxPosition = 0;
                int bayNo = 1;

                string bayName = "";
                bool physicalPage = false;

                Dictionary<string, string> translationByFunction = new Dictionary<string, string>();
                Dictionary<string, string> translationByData = new Dictionary<string, string>();

                Dictionary<string, string> iecFuncTranslationByData = new Dictionary<string, string>();
                Dictionary<string, string> iecDataTranslation = new Dictionary<string, string>();

                Dictionary<string, string> ansiFuncTranslationByData = new Dictionary<string, string>();
                Dictionary<string, string> ansiDataTranslation = new Dictionary<string, string>();

                //fetching the signal details
                XmlNodeList nodesACT;
                XmlNodeList nodesIED;
                XmlNodeList nodesLN;

                ResourceManager rm = null;
                ResourceManager rm_IEC = null;
                ResourceManager rm_ANSI = null;

                Dictionary<string, Guid> dictFuncGuidToType = new Dictionary<string, Guid>();

                int instanceNumber = 0;
                // Each resource manager uses base name "ad" in the directory of its path. A
                // failure here is only logged, so rm, rm_IEC or rm_ANSI can stay null when passed
                // to GetFunctionCategories.
                try
                {
                    rm = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath), null);
                    // A missing IEC or ANSI resource file makes that field fall back to the main
                    // resource path. Because the field itself is overwritten, the fallback
                    // persists for later calls.
                    if (!File.Exists(_resourceFilePath_IEC))
                        _resourceFilePath_IEC = _resourceFilePath;
                    if (!File.Exists(_resourceFilePath_ANSI))
                        _resourceFilePath_ANSI = _resourceFilePath;
                    rm_ANSI = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_ANSI), null);
                    rm_IEC = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_IEC), null);
                }
                catch (Exception ex)
                {
                    PCMToolMessage user = new PCMToolMessage(string.Format("{0} : {1}", "GetHardwareBlocks", ex.Message), Category.Debug);
                }

                // A failure to read the function-guid mapping is only logged, and the method
                // continues with the empty dictionary created above.
                try
                {
                    dictFuncGuidToType = ConPackUtilitiesRIO.GetFunctionGuidToTypeNameMapping(nso);
                }
                catch (Exception ex)
                {
                    PCMToolMessage user = new PCMToolMessage(string.Format("{0} : {1}", "GetHardwareBlocks", ex.Message), Category.Debug);
                }

                // This query uses the "local" and "commonSA" namespace prefixes, while the later
                // queries use plain element names.
                nodesFunctions = XMLHandler.GetXPathNodes(contextFilePath, "/local:SCL/local:IED/local:Private[@type = 'DRAVEVIO_CommonSA_FBDescription']/commonSA:SAObjects/commonSA:Object[@type = 'Function']/commonSA:Menu");
                // translationByData is filled as an out value here. Below it maps
                // "Ident_with_underscores_Information" keys to display names for FB blocks.
                translationByFunction = GetFunctionCategories(nodesFunctions, contextFilePath, rm, out translationByData, out iecFuncTranslationByData, out ansiFuncTranslationByData, rm_IEC, rm_ANSI, out iecDataTranslation, out ansiDataTranslation);
                string xpathActNode = @"/SCL/IED/Private[@type = 'tACT']/*";

                nodesACT = XMLHandler.GetXPathNodes(contextFilePath, xpathActNode);
                nodesIED = XMLHandler.GetXPathNodes(contextFilePath, "/SCL/IED/AccessPoint/Server/LDevice");

                string prefix = "";
                string lnClass = "";
                string inst = "";
                foreach (XmlNode nodeLD in nodesIED)
                {
                    foreach (XmlNode nodeLN in nodeLD.ChildNodes)
                    {
                        if (nodeLN.Attributes != null)
                        {
                            prefix = "";
                            lnClass = "";
                            inst = "";

                            if (nodeLN.Attributes["prefix"] != null)
                            {
                                prefix = nodeLN.Attributes["prefix"].Value;
                            }
                            if (nodeLN.Attributes["lnClass"] != null)
                            {
                                lnClass = nodeLN.Attributes["lnClass"].Value;
                            }
                            if (nodeLN.Attributes["inst"] != null)
                            {
                                inst = nodeLN.Attributes["inst"].Value;
                            }
                            if (!hwBlockLNS.Contains(prefix + lnClass + inst))
                            {
                                hwBlockLNS.Add(prefix + lnClass + inst, nodeLD.Attributes["inst"].Value);
                            }
                        }
                    }
                }
                // Only the first LN seen for a given path is stored. Later duplicates are ignored.
                nodesLN = XMLHandler.GetXPathNodes(contextFilePath, "/SCL/IED/AccessPoint/Server/LDevice/LN");
                string strCombination = "";
                string prefixValue = "";
                foreach (XmlNode node in nodesLN)
                {
                    prefixValue = "";
                    if (node.Attributes["prefix"] != null)
                    {
                        prefixValue = node.Attributes["prefix"].Value;
                    }
                    // Builds keys such as "LD0." + "" + "LEDGGIO" + "1" = "LD0.LEDGGIO1". The
                    // parent LDevice inst, the lnClass and the inst attributes must all exist, or
                    // a NullReferenceException reaches the outer catch.
                    strCombination = node.ParentNode.Attributes["inst"].Value + "." + prefixValue + node.Attributes["lnClass"].Value + node.Attributes["inst"].Value;
                    if (!hardwareBlockByPath.ContainsKey(strCombination))
                    {
                        hardwareBlockByPath.Add(strCombination, node);
                    }
                }

                // Only children named FB (case-insensitive) are processed. Every other element
                // under the tACT private section is skipped.
                foreach (XmlNode nodeResource in nodesACT)
                {
                    //getting the names of all the HWModule
                    if (String.Compare(nodeResource.LocalName, "FB", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        name = "";
                        physicalPage = false;
                        // Display name lookup. With FunctionIdentifier "LD0.LEDGGIO1", the key is
                        // "LD0_LEDGGIO1_Information". If that key is absent, or the attribute is
                        // missing, the FB's Name attribute is used instead.
                        if (nodeResource.Attributes[this.FunctionIdentifier] != null)
                        {
                            _fnBlockName = nodeResource.Attributes[FunctionIdentifier].Value;
                            if (translationByData.ContainsKey(_fnBlockName.Replace(".", "_") + "_Information"))
                            {
                                _fnBlockName = translationByData[_fnBlockName.Replace(".", "_") + "_Information"];
                            }
                            else
                            {
                                _fnBlockName = nodeResource.Attributes["Name"].Value;
                            }
                        }
                        else
                        {
                            _fnBlockName = nodeResource.Attributes["Name"].Value;
                        }

                        // The description comes from the matching LN's desc attribute, and that
                        // attribute must exist once the LN is found. Without a FunctionIdentifier
                        // or a matching LN, the fixed text "Logic function" is used.
                        if (nodeResource.Attributes[FunctionIdentifier] != null && hardwareBlockByPath[nodeResource.Attributes[FunctionIdentifier].Value] != null)
                        {
                            _fnBlockDescription = ((XmlNode)hardwareBlockByPath[nodeResource.Attributes[FunctionIdentifier].Value]).Attributes["desc"].Value;
                        }
                        else
                        {
                            _fnBlockDescription = "Logic function";
                        }

                        // name is the lookup key for lnHWModuleMapping and the enum index. It
                        // prefers the raw FunctionIdentifier value and falls back to the resolved
                        // block name.
                        if (nodeResource.Attributes[FunctionIdentifier] != null)
                        {
                            name = nodeResource.Attributes[FunctionIdentifier].Value;
                        }
                        else
                        {
                            name = _fnBlockName;
                        }
                        _fbVersion = "A";
                        if (nodeResource.Attributes["fbRevision"] != null)
                        {
                            _fbVersion = nodeResource.Attributes["fbRevision"].Value;
                        }

                        _hwModuleVersion = "";
                        try
                        {
                            // An FB with a guid attribute that _hwModuleFunctionTypes does not
                            // contain is skipped entirely. The continue leaves the try and moves
                            // on to the next FB.
                            if (nodeResource.Attributes["guid"] != null)
                            {
                                _funcOID = new Guid(nodeResource.Attributes["guid"].Value);
                                if (!_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                                {
                                    continue;
                                }
                                if (_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                                {
                                    _hwModuleVersion = _hwModuleFunctionTypes[_funcOID.ToString()].Version;
                                }
                            }

                            // The guid attribute only gates the FB. The final _funcOID comes from
                            // lnHWModuleMapping when name is mapped, and otherwise from the enum
                            // element found by name.
                            if (lnHWModuleMapping.ContainsKey(name))
                            {
                                hwModuleGUID = lnHWModuleMapping[name];
                                _funcOID = hwModuleGUID;
                            }
                            else
                            {
                                if (_hwModuleTypeEnums == null)
                                {
                                    GetHwModuleTypeEnums();
                                }
                                _funcOID = _hwModuleTypeEnums.GetObjectId(_hwModuleTypeEnums.GetIndex(name));
                                hwModuleGUID = _funcOID;
                            }

                            // _fnBlockType becomes the enum index of that id. If any lookup in
                            // this block throws, the catch sets it to -1, which later keeps the FB
                            // out of the result table.
                            if (_hwModuleTypeEnums == null)
                            {
                                _fnBlockType = GetHwModuleTypeEnums().GetIndex(hwModuleGUID);
                            }
                            else
                            {
                                _fnBlockType = _hwModuleTypeEnums.GetIndex(hwModuleGUID);
                            }


                        }
                        catch (Exception ex)
                        {
                            PCMToolMessage objMsg = new PCMToolMessage("Getting HW block type failed. " + ex.Message, Category.Debug);
                            _fnBlockType = -1;
                        }

                        _hwModuleFuncType = null;
                        _hwModuleGroup = 0 /*NONE*/;


                        #region CDSR1.2 Changes Locaically
                        // For connectivity package revision 1.2 and later, the variant is the
                        // block name minus a trailing instance suffix. An instance number above 9
                        // drops the last 6 characters and 1 to 9 drops 5, so a 12-character name
                        // with instance 3 keeps its first 7. A result of DIM8 becomes DIM8H. From
                        // 1.6 on, the name is also passed through GetHWModuleVariantName. Older
                        // revisions always use "A".
                        if (_connPackRevision >= new Version("1.2"))
                        {
                            instanceNumber = ConPackUtilitiesRIO.GetFbInstNo(_fnBlockName);

                            _hwModuleVariant = instanceNumber > 9
                                ? _fnBlockName.Substring(0, _fnBlockName.Length - 6)
                                : instanceNumber > 0 ? _fnBlockName.Substring(0, _fnBlockName.Length - 5) : _fnBlockName;

                            if (_hwModuleVariant.Equals("DIM8",StringComparison.InvariantCultureIgnoreCase))
                            {
                                _hwModuleVariant = "DIM8H";
                            }

                            if (_connPackRevision >= new  Version("1.6"))
                            {
                                _hwModuleVariant = ConPackUtilitiesRIO.GetHWModuleVariantName(_hwModuleVariant);
                            }
                        }
                        else
                        {
                            _hwModuleVariant = "A";
                        }
                        #endregion

                        // The version is read again here because _funcOID may have been replaced
                        // by the mapping or enum lookup after the first read.
                        if (_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                        {
                            _hwModuleVersion = _hwModuleFunctionTypes[_funcOID.ToString()].Version;
                        }

                        // The last two arguments are empty strings here, whereas
                        // AddSystemHWModuleParameters passes the BI and BO bitmap paths in the
                        // same positions.
                        HardwareModule hwBlock = new CDS.HardwareModule(_funcOID, _fnBlockName, _fnBitMapFile, _fnBlockDescription, this, _fnBlockType, boxPosition,
                            bayNo, _hwModuleVersion, _hwModuleFuncType, _hwModuleGroup, _hwModuleVariant, name, true, "", "");

                        _timeDriven = false;
                        _cycleTime = 3;

                        // The cycle time defaults to 3. When ACT is available, an IED version of
                        // 1.6 or later sets it to 0 and an older one sets it to 2.5. Version.Parse
                        // throws on a malformed version string.
                        if (ConPackUtilitiesRIO.IsACTAvailable(this.iedNso))
                        {
                            if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(this.iedNso)) >= new Version(1, 6))
                            {
                                _cycleTime = 0;
                            }
                            else
                            {
                                _cycleTime = 2.5;
                            }
                        }

                        // Max is required and must be an integer. Max=4 yields instances
                        // [0,1,2,3]. Max=1 yields the single instance number parsed from name.
                        // Zero or a negative value leaves the list empty.
                        _maxNoInstances = int.Parse(nodeResource.Attributes["Max"].Value);

                        List<int> pidFnInstance = new List<int>();
                        if (_maxNoInstances > 1)
                        {
                            for (int count = 0; count < _maxNoInstances; count++)
                            {
                                pidFnInstance.Add(count);
                            }
                        }
                        else if (_maxNoInstances > 0)
                        {
                            pidFnInstance.Add(ConPackUtilitiesRIO.GetFbInstNo(name));
                        }

                        _executionOrders = "2";

                        CreationRule cRule = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                        cRule.AddPidFNInstance(pidFnInstance, int.Parse(_executionOrders), false);
                        hwBlock.AddCreationRule(cRule);

                        pinnumberBO = 0;
                        pinnumberBI = 0;

                        // Comment nodes are skipped because their Attributes collection is null. A
                        // PHY view marks the FB physical even when that child is hidden, because
                        // the view check runs before the Visible check.
                        foreach (XmlNode node in nodeResource.ChildNodes)
                        {
                            if (node.NodeType != XmlNodeType.Comment)
                            {
                                if (node.Attributes["view"] != null && String.Compare(node.Attributes["view"].Value, "PHY", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    physicalPage = true;
                                }
                                // Hidden children create no channel and are not counted toward the
                                // bitmap widths.
                                if (node.Attributes["Visible"] != null && String.Compare(node.Attributes["Visible"].Value, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    continue;
                                }
                                String hardWareblockPath = String.Empty;
                                if (nodeResource.Attributes[this.FunctionIdentifier] != null)
                                {
                                    hardWareblockPath = nodeResource.Attributes[this.FunctionIdentifier].Value;
                                }
                                // A non-empty signal path keeps its first two dot parts, so
                                // "LD0.LEDGGIO1.Ctl2" becomes "LD0.LEDGGIO1", matching a
                                // hardwareBlockByPath key. Text with no dot makes String.Join
                                // throw an ArgumentOutOfRangeException. An empty text keeps the
                                // FB's FunctionIdentifier value.
                                if (!node.InnerText.Equals(String.Empty))
                                    //Example for node innerText - RIO600SR1FiberLD02-P1/DRAVEVIO_IO04/HOREGGIO1.Ctl2 - LogicDevice_Name/Bay_Name/Hardware_Path.SignalName
                                    hardWareblockPath = String.Join(".", node.InnerText.Split('.'), 0, 2);

                                // The LN node is only passed to CreateChannelType when the FB has
                                // a FunctionIdentifier and the derived path matches a known LN.
                                // Otherwise null is passed, and the caption falls back to the
                                // signal name.
                                if (String.Compare(node.LocalName, "IN", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (nodeResource.Attributes[this.FunctionIdentifier] != null && hardwareBlockByPath[hardWareblockPath] != null)
                                        CreateChannelType("Inputs", /*Direction.Input*/0, ref hwBlock, node, (XmlNode)hardwareBlockByPath[hardWareblockPath], nodeResource.Attributes["Name"].Value);
                                    else
                                        CreateChannelType("Inputs", /*Direction.Input*/0, ref hwBlock, node, null, nodeResource.Attributes["Name"].Value);
                                    pinnumberBI++;
                                }
                                else if (String.Compare(node.LocalName, "OUT", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    if (nodeResource.Attributes[this.FunctionIdentifier] != null && hardwareBlockByPath[hardWareblockPath] != null)
                                        CreateChannelType("Outputs", /*Direction.Output*/1, ref hwBlock, node, (XmlNode)hardwareBlockByPath[hardWareblockPath], nodeResource.Attributes["Name"].Value);
                                    else
                                        CreateChannelType("Outputs", /*Direction.Output*/1, ref hwBlock, node, null, nodeResource.Attributes["Name"].Value);
                                    pinnumberBO++;
                                }
                            }
                        }

                        // A guid listed in mappings also marks the FB physical, even without any
                        // PHY-view child.
                        if (nodeResource.Attributes["guid"] != null && mappings.Keys.Contains(new Guid(nodeResource.Attributes["guid"].Value)))
                        {
                            physicalPage = true;
                        }

                        if (_fnBlockType > -1 & physicalPage)
                        {
                            // LD0.LEDGGIO1 is still added to the table but gets no bitmaps.
                            if (String.Compare(name, "LD0.LEDGGIO1", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                // Tiles the image horizontally at 50 px per counted pin. Three
                                // pins give a 150 px wide bitmap with copies at x = 0, 50 and 100,
                                // each stretched to 50 px by the full source height.
                                if (pinnumberBO > 0)
                                {
                                    Image Input = Image.FromFile(biBitMapFile);
                                    Bitmap hwModuleBitmapIn = new Bitmap(50 * pinnumberBO, Input.Height);
                                    Graphics g;
                                    g = Graphics.FromImage(hwModuleBitmapIn);
                                    for (int i = 0; i < pinnumberBO; i++)
                                        g.DrawImage(Input, i * 50, 0, 50, hwModuleBitmapIn.Height);
                                    g.Save();
                                    hwBlock.HwModuleBitmapBinaryInputs = hwModuleBitmapIn;
                                }

                                if (pinnumberBI > 0)
                                {
                                    Image Output = Image.FromFile(boBitmapFile);
                                    Bitmap hwModuleBitmapOut = new Bitmap(50 * pinnumberBI, Output.Height);
                                    Graphics g;
                                    g = Graphics.FromImage(hwModuleBitmapOut);
                                    for (int i = 0; i < pinnumberBI; i++)
                                        g.DrawImage(Output, i * 50, 0, 50, hwModuleBitmapOut.Height);
                                    g.Save();
                                    hwBlock.HwModuleBitmapBinaryOutputs = hwModuleBitmapOut;
                                }

                            }

                            // The function type from the guid attribute is applied first. It is
                            // then overridden by the one for the final _funcOID when that id is
                            // also present.
                            if (nodeResource.Attributes["guid"] != null)
                            {
                                Guid guid = new Guid(nodeResource.Attributes["guid"].Value);
                                if (_hwModuleFunctionTypes.ContainsKey(guid.ToString()))
                                {
                                    hwBlock.FunctionType = this._hwModuleFunctionTypes[guid.ToString()];
                                }
                            }

                            if (_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                            {
                                hwBlock.FunctionType = this._hwModuleFunctionTypes[_funcOID.ToString()];
                            }

                            // A repeated object id keeps the newest HardwareModule. Before the old
                            // entry is replaced, all four of its channel lists are copied into the
                            // new module. instanceCount only counts first insertions.
                            if (!hwBlocks.Contains(_funcOID))
                            {
                                hwBlocks.Add(_funcOID, hwBlock);
                                instanceCount++;
                            }
                            else
                            {
                                foreach (IChannelType signal in ((IHardwareModuleType)hwBlocks[_funcOID]).AnalogInputChannelTypeDescriptors)
                                {
                                    hwBlock.AddInputChannel(signal);
                                }
                                foreach (IChannelType signal in ((IHardwareModuleType)hwBlocks[_funcOID]).AnalogOutputChannelTypeDescriptors)
                                {
                                    hwBlock.AddOutputChannel(signal);
                                }
                                foreach (IChannelType signal in ((IHardwareModuleType)hwBlocks[_funcOID]).BinaryInputChannelTypeDescriptors)
                                {
                                    hwBlock.AddInputChannel(signal);
                                }
                                foreach (IChannelType signal in ((IHardwareModuleType)hwBlocks[_funcOID]).BinaryOutputChannelTypeDescriptors)
                                {
                                    hwBlock.AddOutputChannel(signal);
                                }
                                hwBlocks.Remove(_funcOID);
                                hwBlocks.Add(_funcOID, hwBlock);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            new PCMToolMessage("Loaded all Hardware modules successfully", Category.Debug);
            // Ticks are 100 ns units. A 25,000,000-tick difference divided by TicksPerMillisecond
            // (10,000) logs 2500 ms.
            long elapsedTicks = DateTime.Now.Ticks - startTime.Ticks;
            elapsedTicks = elapsedTicks / TimeSpan.TicksPerMillisecond;
            objToolMsg = new PCMToolMessage("Finished collecting hardware blocks. Took time " + elapsedTicks + "ms.", Category.Debug, "CDSTypeDataDispatcherTiger", nso.Caption);
            return hwBlocks;
        }

        /// <summary>
        /// Adds one module to hwModules for every _hwModuleTypeEnums element whose Index is not
        /// already the Type of a module in the table, provided _functionBlockTypes has an entry
        /// keyed by that element's Id string. Unlike GetHardWareBlocks, this method neither
        /// resolves _typeDefPath nor loads the enums. Both must already be set, or
        /// Directory.GetParent or the enum loop fails.
        /// </summary>
        private void AddSystemHWModuleParameters(ref Hashtable hwModules)
        {
            List<int> hwModuleAddedTypes = new List<int>();
            int boxPosition = 0;
            int bayNo = 1;

            string biBitMapFile = string.Empty;
            string boBitmapFile = string.Empty;

            biBitMapFile = Path.Combine(Directory.GetParent(_typeDefPath).FullName, BIBITMAP_PATH);
            boBitmapFile = Path.Combine(Directory.GetParent(_typeDefPath).FullName, "BO.bmp");

            // The set of existing type indices is taken once, before the loop. Modules added by
            // this method are not added to it.
            foreach (IHardwareModuleType hwBlockType in hwModules.Values)
            {
                hwModuleAddedTypes.Add(hwBlockType.Type);
            }

            foreach (EnumElement elem in _hwModuleTypeEnums.Enums)
            {
                if (!hwModuleAddedTypes.Contains(elem.Index))
                {
                    if (this._functionBlockTypes != null && this._functionBlockTypes.ContainsKey(elem.Id.ToString()))
                    {
                        // _IFunctionBlockType_v2 decides which interface the stored object is cast
                        // to. Each cast reads the same Name, Description, InternalTypeName and
                        // TypeObjectId members.
                        if (_IFunctionBlockType_v2)
                        {
                            this._fnBlockName = ((IFunctionBlockType_v2)this._functionBlockTypes[elem.Id.ToString()]).Name;
                            this._fnBlockDescription = ((IFunctionBlockType_v2)this._functionBlockTypes[elem.Id.ToString()]).Description;
                        }
                        else
                        {
                            this._fnBlockName = ((IFunctionBlockType)this._functionBlockTypes[elem.Id.ToString()]).Name;
                            this._fnBlockDescription = ((IFunctionBlockType)this._functionBlockTypes[elem.Id.ToString()]).Description;
                        }

                        _fbVersion = "A";

                        String functionTypeName = String.Empty;
                        if (_IFunctionBlockType_v2)
                        {
                            functionTypeName = ((IFunctionBlockType_v2)_functionBlockTypes[elem.Id.ToString()]).InternalTypeName;
                        }
                        else
                        {
                            functionTypeName = ((IFunctionBlockType)_functionBlockTypes[elem.Id.ToString()]).InternalTypeName;
                        }

                        _fnBlockType = elem.Index;

                        try
                        {
                            String hwModuleType = String.Empty;
                            _fnBlockType = elem.Index;

                            if (hwModuleTypeDic.ContainsKey(_fnBlockType))
                            {
                                hwModuleType = hwModuleTypeDic[_fnBlockType];
                            }
                        }
                        catch (Exception ex)
                        {
                            PCMToolMessage objMsg = new PCMToolMessage("Getting HW block type failed. " + ex.Message, Category.Debug);
                        }

                        if (_IFunctionBlockType_v2)
                        {
                            _funcOID = ((IFunctionBlockType_v2)_functionBlockTypes[elem.Id.ToString()]).TypeObjectId;
                        }
                        else
                        {
                            _funcOID = ((IFunctionBlockType)_functionBlockTypes[elem.Id.ToString()]).TypeObjectId;
                        }
                        _hwModuleVersion = "";
                        _hwModuleFuncType = null;
                        _hwModuleGroup = 0 /*NONE*/;
                        _hwModuleVariant = "A";

                        HardwareModule hwBlock = new HardwareModule(_funcOID, _fnBlockName, _fnBitMapFile, _fnBlockDescription, this, _fnBlockType, boxPosition,
                            bayNo, _hwModuleVersion, _hwModuleFuncType, _hwModuleGroup, _hwModuleVariant, functionTypeName, true, biBitMapFile, boBitmapFile);

                        _timeDriven = false;
                        _cycleTime = 3;

                        if (ConPackUtilitiesRIO.IsACTAvailable(this.iedNso))
                        {
                            if (System.Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(this.iedNso)) >= new Version(1, 6))
                            {
                                _cycleTime = 0;
                            }
                            else
                            {
                                _cycleTime = 2.5;
                            }
                        }
                        // System modules always get exactly one instance, whose number is parsed
                        // from functionTypeName.
                        _maxNoInstances = 1;

                        List<int> pidFnInstance = new List<int>();
                        if (_maxNoInstances > 1)
                        {
                            for (int count = 0; count < _maxNoInstances; count++)
                            {
                                pidFnInstance.Add(count);
                            }
                        }
                        else if (_maxNoInstances > 0)
                        {
                            pidFnInstance.Add(ConPackUtilitiesRIO.GetFbInstNo(functionTypeName));
                        }

                        _executionOrders = "2";

                        CreationRule cRule = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);
                        cRule.AddPidFNInstance(pidFnInstance, int.Parse(_executionOrders), false);
                        hwBlock.AddCreationRule(cRule);

                        // An object id already in the table is left untouched, so modules from
                        // GetHardWareBlocks take precedence.
                        if (!hwModules.ContainsKey(_funcOID))
                        {
                            hwModules.Add(_funcOID, hwBlock);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of an SCL data subtree for a dotted signal path, compared
        /// case-insensitively. Nodes named Private are never matched. A node with children that is
        /// not a DAI appends "name." and recurses into each child. A leaf or a DAI appends its name
        /// and compares the result. With lnSignal "LD0.LEDGGIO1.", a DOI "Ind1" and a DAI "stVal"
        /// build "LD0.LEDGGIO1.Ind1.stVal".
        /// </summary>
        private bool GetSignalName(XmlNode parentNode, string signal, String lnSignal)
        {
            // Each call starts its own builder from the prefix it was given, so text appended for
            // one child never leaks into a sibling's path.
            StringBuilder childNodeCombination = new StringBuilder(lnSignal);
            try
            {
                if (String.Compare(parentNode.Name, "private", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    if (parentNode.HasChildNodes && String.Compare(parentNode.Name, "dai", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {

                        // Every visited element must carry a name attribute, and a child without
                        // attributes, such as a text node, throws there. Any exception is rethrown
                        // to the caller.
                        childNodeCombination.Append(parentNode.Attributes["name"].Value);
                        childNodeCombination.Append(".");
                        foreach (XmlNode childNode in parentNode.ChildNodes)
                        {
                            if (this.GetSignalName(childNode, signal, childNodeCombination.ToString()))
                                return true;
                        }
                        return false;
                    }
                    else
                    {
                        childNodeCombination.Append(parentNode.Attributes["name"].Value);
                        if (String.Compare(childNodeCombination.ToString(), signal, StringComparison.InvariantCultureIgnoreCase) == 0)
                            return true;
                        return false;
                    }
                }
                return false;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds one ChannelV2 from an IN or OUT element and adds it to hwBlock. Name, Pin,
        /// Default and Type attributes are required on signalNode. When lnNode is given, the first
        /// DOI whose subtree matches the full signal path supplies the caption. The method writes
        /// several instance fields (_name, _description, _dataType, _signalDirection and others)
        /// before passing them to ChannelV2.
        /// </summary>
        private void CreateChannelType(string SignalTypes, int type, ref HardwareModule hwBlock, XmlNode signalNode, XmlNode lnNode, String actBlockName)
        {
            string str = "";
            string path = "";
            bool found = false;
            XmlNode desc = null;
            XmlNode signalDesc = null;
            string EasyGooseName = string.Empty;
            bool isEasyGooseEnabled = false;

            // lnPath is built in the same "LDeviceInst.prefix+lnClass+inst." form as the
            // hardwareBlockByPath keys, with a trailing dot so GetSignalName can append DOI and DA
            // names.
            if (lnNode != null)
            {
                StringBuilder lnPath = new StringBuilder();
                lnPath.Append(lnNode.ParentNode.Attributes["inst"].Value);
                lnPath.Append(".");
                String prefix1 = "";
                if (lnNode.Attributes["prefix"] != null && !String.IsNullOrEmpty(lnNode.Attributes["prefix"].Value))
                {
                    prefix1 = lnNode.Attributes["prefix"].Value;
                }
                lnPath.Append(prefix1);
                lnPath.Append(lnNode.Attributes["lnClass"].Value);
                lnPath.Append(lnNode.Attributes["inst"].Value);
                lnPath.Append(".");
                // Split('.')[2] needs at least three dot-separated parts in the signal text, or it
                // throws IndexOutOfRangeException.
                string signalNameHard = signalNode.InnerText.Split('.')[2];
                // desc is set to each DOI visited, and the loop stops at the first match. So
                // whenever found is true, desc and signalDesc are the same DOI.
                foreach (XmlNode childLNNode in lnNode.ChildNodes)
                {
                    if (childLNNode.Name.Equals("DOI", StringComparison.InvariantCultureIgnoreCase))
                    {
                        desc = childLNNode;
                        found = GetSignalName(childLNNode, signalNode.InnerText, lnPath.ToString());
                        if (found)
                        {
                            signalDesc = childLNNode;
                            break;
                        }
                    }
                }

            }

            this._name = signalNode.Attributes["Name"].Value;
            // Both mapping dictionaries are keyed by the full signal path. Without an entry, the
            // name stays the Name attribute and the description becomes the path itself.
            if(detailedSignalNameMappings.ContainsKey(signalNode.InnerText))
            {
               _name =  detailedSignalNameMappings[signalNode.InnerText];
            }

            _description = detailedSignalDescMappings.ContainsKey(signalNode.InnerText) ? detailedSignalDescMappings[signalNode.InnerText] : signalNode.InnerText;

            str = signalNode.InnerText;
            _dataType = 1/*Integer*/;
            // signalTypeCounter is an instance field shared across all channels and is incremented
            // once per channel built.
            signalTypeCounter++;
            this._displayOrder = int.Parse(signalNode.Attributes["Pin"].Value);

            // With a match, the caption is "DOI desc, DOI name", for example "Input 1, Ind1", or
            // just the name when the DOI has no desc. Without a match, the channel name is used.
            if (found)
            {
                if (desc.Attributes["desc"] != null)
                    _formatCaption = desc.Attributes["desc"].Value + ", " + signalDesc.Attributes["name"].Value;
                else
                    _formatCaption = signalDesc.Attributes["name"].Value;
            }
            else
            {
                _formatCaption = _name;
            }

            this._unitType = 1/*Unit_None*/;
            this._visibility = 1/*Visible*/;
            this._type = type;

            this._defaultValue = signalNode.Attributes["Default"].Value;
            path = signalNode.Attributes["Type"].Value;

            if (_type /*Input*/== 0)
            {
                this._signalDirection = Direction.In;
            }
            else
            {
                this._signalDirection = Direction.Out;
            }
            // The two helpers take their out values in different orders (allowed types and data
            // type are swapped), so each call's arguments must stay matched to its own helper.
            // Both calls overwrite the _dataType value set above.
            if (Version.Parse(ConPackUtilitiesRIO.GetIEDVersion(this.iedNso)) < new Version(1, 6))
            {
                FetchSignalDetails(signalNode, out _allowedDataTypes, out _dataType, out _signalQuantity);
            }
            else
            {
                FetchSigTypeDetails(signalNode, out _dataType, out _allowedDataTypes, out _signalQuantity);
            }

            // The id is stored under a key made of the signal path, the direction and "HW", for
            // example "LD0.LLN0.Health.stVal--InHW".
            _signalObjOid = StoreGuid(signalNode, str + "--" + this._signalDirection + "HW", false);

            // The Health signal gets a fixed id for connectivity package revisions below 1.2,
            // replacing the stored one.
            if (String.Equals(str,@"LD0.LLN0.Health.stVal",StringComparison.InvariantCultureIgnoreCase))
            {
                if (_connPackRevision< new Version("1.2"))
                {
                    _signalObjOid = GetLECMTestGUIDForOlderVersions(_connPackRevision.ToString());
                }
            }
           

            _transformerType = 1/*Self_Powered_Transformers*/;

            // EasyGoose is only enabled for output-direction channels that carry an EasyGooseName
            // attribute. The attribute's value itself is not read here.
            if (signalNode.Attributes["EasyGooseName"] != null && _signalDirection == Direction.Out)
            {
                isEasyGooseEnabled = true;
            }

            ChannelV2 chType = new ChannelV2(_signalObjOid, this._name, this._description, this, this._displayOrder, type,
                _transformerType, this._type, this._dataType, this._unitType, this._allowedDataTypes,
                this._signalDirection, this._signalQuantity, str,false,isEasyGooseEnabled);


            if (type == 1)
            {
                hwBlock.AddInputChannel(chType);
            }
            else
            {
                hwBlock.AddOutputChannel(chType);
            }
        }

        /// <summary>
        /// Matches the revision string exactly. Only "1.0" and "1.1" map to fixed ids, and any
        /// other string, such as "1.0.0", returns Guid.Empty.
        /// </summary>
        private Guid GetLECMTestGUIDForOlderVersions(string connPackRevision)
        {
            var guid = new Guid();
            switch (connPackRevision)
            {
                case "1.0":
                    guid = Guid.Parse("553d401e-7c6c-4965-868d-d1f29eb8fee9");
                    break;
                case "1.1":
                    guid = Guid.Parse("4627a6d2-4ef1-4e0c-ae1c-528b1c6066f6");
                    break;
                default:
                    break;
            }
            return guid;
        }

        /// <summary>
        /// Returns a new empty Hashtable on every call.
        /// </summary>
        private Hashtable GetVariableTypes()
        {
            Hashtable variableTypes = new Hashtable();
            return variableTypes;
        }
    }
}
