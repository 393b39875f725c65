/*
 * Builds the hardware-module and IED type descriptors for a Tiger device from XML configuration.
 * GetHardWareBlocks reads the device configuration (SCL) file and indexes its logical nodes. It
 * then walks each FB entry under the tACT private section, resolves a module type and OID, builds
 * a HardwareModule with a creation rule, and calls CreateChannelType for each IN/OUT child;
 * CreateChannelType uses GetSignalName to match a signal against the logical node's DOI tree.
 * These methods share state through many instance fields (_funcOID, _fnBlockType, _name,
 * _signalDirection and others) that each call overwrites, so values left by one block or channel
 * can carry into the next. GetIEDTypeDescriptor separately looks up the IED type id in
 * DeviceTypes.xml.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
	public partial class CDSTypeDataDispatcher: IPCMCDSTypeData
	{
		#region methods
		/// <summary>Collects the data of the hardware module for a single one function block.
		/// Creation date:  (03-Jan-2008 16:03:34)
		/// </summary>
		private Hashtable GetHardWareBlocks( IPCMNavigatorStructureObject nso )
		{
			// Result map keyed by the hardware module OID (_funcOID); a later FB with the same OID
			// replaces the earlier entry after taking over its channels.
			Hashtable hwModules = new Hashtable();
            // Start time for the elapsed-milliseconds figure logged at the end.
            DateTime st = DateTime.Now;
            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Started to collect HW blocks.", DRAVEVIO.PCM.Utility.Logging.Category.Info, "CDSTypeDataDispatcherTiger", nso.Caption);
			try
			{
                #region Init
				string inputbitmapPath = string.Empty;
				string outputbitmapPath = string.Empty;
				string tapbitmapPath = string.Empty;
				string scbitmapPath = string.Empty;
                Guid lnHwOid = new Guid();

                // _typeDefPath is filled lazily by GetLocation, and both bitmap paths below are
                // resolved against its parent directory, so this must run first.
                if (string.IsNullOrEmpty(_typeDefPath))
                    GetLocation(nso);

                inputbitmapPath = Path.Combine(Directory.GetParent(_typeDefPath).FullName, BIBITMAP_PATH);
				
                // Tile image for the binary-outputs bitmap, taken from the same folder as the
                // inputs tile.
                outputbitmapPath = Path.Combine(Directory.GetParent(_typeDefPath).FullName, "BO.bmp");
                _fnBitMapFile = scbitmapPath;
                // initialize counter to count number of hardwaremodules
                int hwModuleCounter = 0;

				// path to the device configuration file / device config xml file
				string deviceConfFilePath = _deviceConfFilePath;

				// temporary internal variables for function block properties
				int startChannel = 0;
				int endChannel = 0;
				string hwModuleType = string.Empty;

				// temporary internal variables for io point properties
				int type = 0;
				// index and type are passed unchanged to every HardwareModule created below.
				int index = 1;
				string BlockName = string.Empty;

                ResourceManager rscMan = null;
                ResourceManager rscbi = null;
                ResourceManager rscbo = null;
                // When the IEC or ANSI resource file is missing, its path falls back to the
                // general resource file; any exception here is swallowed and leaves the managers
                // null.
                try
                {
                    rscMan = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath), null);
                    if(!File.Exists(_resourceFilePath_IEC))
                        _resourceFilePath_IEC = _resourceFilePath;
                    if (!File.Exists(_resourceFilePath_ANSI))
                        _resourceFilePath_ANSI = _resourceFilePath;
                    rscbi = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_ANSI), null);
                    rscbo = ResourceManager.CreateFileBasedResourceManager("ad", Path.GetDirectoryName(_resourceFilePath_IEC), null); 
                }
                catch
                { }
                // Starts empty so the later ContainsKey lookups still work when the mapping call
                // throws.
                Dictionary<string, Guid> functionMappings = new Dictionary<string, Guid>();
                try
                {
                    functionMappings = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetFunctionGuidToTypeNameMapping(nso);
                }
                catch { }
                #endregion

				#region read logical nodes
                // Each child of the tACT private element is a candidate function block; only those
                // named FB are processed below.
                string xPathIED = "/SCL/IED/Private[@type = 'tACT']/*";
                XmlNodeList actListXmlNodeList = XMLHandler.GetXPathNodes( deviceConfFilePath, xPathIED );
                XmlNodeList logDeviceXmlNodeList = XMLHandler.GetXPathNodes(deviceConfFilePath, "/SCL/IED/AccessPoint/Server/LDevice");

                // instList maps prefix+lnClass+inst of each LDevice child to that LDevice's inst
                // value; lnXmlNodeList maps "LDinst.prefix+lnClass+inst" to the LN node itself.
                Hashtable instList = new Hashtable();
                Hashtable  lnXmlNodeList = new Hashtable();
                
                string fb_prefix = string.Empty;
                string fb_lnclass = string.Empty;
                string fb_inst = string.Empty;

                // Children without attributes, such as text nodes, are skipped, and only the first
                // occurrence of each key is kept.
                foreach (XmlNode lNode in logDeviceXmlNodeList)
                {
                    foreach (XmlNode node in lNode.ChildNodes)
                    {
                        if (node.Attributes != null)
                        {
                            fb_prefix = string.Empty;
                            fb_lnclass = string.Empty;
                            fb_inst = string.Empty;

                            if (node.Attributes["prefix"] != null)
                                fb_prefix = node.Attributes["prefix"].Value;

                            if (node.Attributes["lnClass"] != null)
                                fb_lnclass = node.Attributes["lnClass"].Value;

                            if (node.Attributes["inst"] != null)
                                fb_inst = node.Attributes["inst"].Value;

                            // Example key: no prefix, lnClass "PTOC", inst "1" gives "PTOC1". The
                            // parent LDevice must carry an inst attribute or this throws.
                            if (!instList.Contains(fb_prefix + fb_lnclass + fb_inst))
                                instList.Add(fb_prefix + fb_lnclass + fb_inst, lNode.Attributes["inst"].Value);                            
                        }
                    }
                }
                XmlNodeList lnList = XMLHandler.GetXPathNodes(deviceConfFilePath, "/SCL/IED/AccessPoint/Server/LDevice/LN");

                string ln_fb_name = string.Empty;
                string ln_prefix = string.Empty;
                foreach (XmlNode lnNode in lnList)
                {
                    ln_prefix = string.Empty;

                    if (lnNode.Attributes["prefix"] != null)
                        ln_prefix = lnNode.Attributes["prefix"].Value;

                    // Key example: LDevice inst "LD0", no prefix, lnClass "PTOC", inst "1" gives
                    // "LD0.PTOC1". This is the same form as an FB's FunctionIdentifier value and
                    // the first two parts of a signal path, which is how FBs and signals find
                    // their LN. lnClass and inst are required; duplicates keep the first node.
                    ln_fb_name = lnNode.ParentNode.Attributes["inst"].Value + "." + ln_prefix + lnNode.Attributes["lnClass"].Value + lnNode.Attributes["inst"].Value;
                    if (!lnXmlNodeList.ContainsKey(ln_fb_name))
                        lnXmlNodeList.Add(ln_fb_name, lnNode);
                    
                }

                foreach (XmlNode xNode in actListXmlNodeList)
				{
                    // read version and guids of hw functions
                    
					if (string.Compare(xNode.LocalName, "FB", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						// phyIn records whether any IO child has view="PHY"; only such blocks are
						// added to the result.
						hwModuleType = string.Empty;
						bool phyIn = false;
                        // varible used to substitute function name
                        if (xNode.Attributes[FunctionIdentifier] != null)
                        {
                            // The FunctionIdentifier value, with dots turned into underscores and
                            // "_Information" appended, is looked up in _nameMappings, e.g.
                            // "LD0.PTOC1" becomes "LD0_PTOC1_Information"; when absent, the FB's
                            // Name attribute is used.
                            _fnBlockName = xNode.Attributes[FunctionIdentifier].Value;

                            if (_nameMappings.ContainsKey(_fnBlockName.Replace(".", "_") + "_Information"))
                                _fnBlockName = _nameMappings[_fnBlockName.Replace(".", "_") + "_Information"];
                            else
                                _fnBlockName = xNode.Attributes["Name"].Value;
                        }
                        else
                            _fnBlockName = xNode.Attributes["Name"].Value;

						// The description comes from the matching LN's desc attribute, which must
						// then exist; FBs with no identifier or no matching LN get "Logic
						// function".
						if(xNode.Attributes[FunctionIdentifier] != null && lnXmlNodeList[xNode.Attributes[FunctionIdentifier].Value] != null)
                            _fnBlockDescription = ((XmlNode)lnXmlNodeList[xNode.Attributes[FunctionIdentifier].Value]).Attributes["desc"].Value;
						else
							_fnBlockDescription = "Logic function";

                        // BlockName is the key for the type lookups, the OID mapping and the
                        // instance numbering below.
                        if (xNode.Attributes[FunctionIdentifier] != null)
                            BlockName = xNode.Attributes[FunctionIdentifier].Value;
                        else
                            BlockName = _fnBlockName;

                        // The revision defaults to "A" when fbRevision is absent.
                        _fbVersion = "A";
                        if (xNode.Attributes["fbRevision"] != null)
                        {
                            _fbVersion = xNode.Attributes["fbRevision"].Value;
                        }

                        // the second guid needed in the connection descriptor and the function block
                        try
                        {
                            if (xNode.Attributes["guid"] != null)
                            {
                                // With no guid attribute, _funcOID keeps the value it had from the
                                // previous FB or an earlier call.
                                _funcOID = new Guid(xNode.Attributes["guid"].Value);
                            }

                            // For major version 3 and up, an lnHWModuleMapping entry for BlockName
                            // overrides the OID, and the module type index is looked up by that
                            // OID. Older versions look the index up by BlockName and also fetch a
                            // type name from hwModuleTypeDic for the OID step below.
                            if (_connPackMajVersion >= 3)
                            {
                                if (lnHWModuleMapping.ContainsKey(BlockName))
                                {
                                    lnHwOid = lnHWModuleMapping[BlockName];
                                    _funcOID = lnHwOid;
                                }
                                else
                                {
                                    lnHwOid = _funcOID;
                                }

                                // get the module type
                                if (_hwModuleTypeEnums == null) _fnBlockType = GetHwModuleTypeEnums().GetIndex(lnHwOid);
                                else _fnBlockType = _hwModuleTypeEnums.GetIndex(lnHwOid);
                            }
                            else
                            {
                                
                                // get the module type
                                if (_hwModuleTypeEnums == null) _fnBlockType = GetHwModuleTypeEnums().GetIndex(BlockName);
                                else _fnBlockType = _hwModuleTypeEnums.GetIndex(BlockName);
                                
                                if (hwModuleTypeDic.ContainsKey(_fnBlockType)) hwModuleType = hwModuleTypeDic[_fnBlockType];
                            }
                        }
						catch (Exception ex)
						{
							// Any failure in the OID or type lookup, including a malformed guid
							// string, is logged as info and marks the block as unknown.
							new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Getting HW block type failed. " + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Info);
							_fnBlockType = -1;
						}
						

						// A type index of -1 means the block is not a known hardware module type,
						// so nothing is created for it. If the lookup throws, the exception is
						// logged as info and the block is skipped the same way.
						if(_fnBlockType == -1)
						{
							continue;
						}
						
						// funcOID = hwmodule oid
                        if (_connPackMajVersion < 3)
                        {
                            // Older versions take the OID from functionMappings by type name, else
                            // from StoreGuid keyed by that type name, or by BlockName when no type
                            // name was found. Versions 3 and up keep the OID set above.
                            if (!string.IsNullOrEmpty(hwModuleType))
                            {
                                if(functionMappings.ContainsKey(hwModuleType))
                                    _funcOID = functionMappings[hwModuleType];
                                else
                                    _funcOID = StoreGuid(xNode, hwModuleType, true);
                            }
                                
                            else
                                _funcOID = StoreGuid(xNode, BlockName, true);
                        }

                        // Resets the per-module fields so values from the previous FB don't leak
                        // into this one; only the version is looked up, by the OID's string form
                        // in _hwModuleFunctionTypes.
                        _hwModuleVersion = string.Empty;
                        _hwModuleFuncType = null;
                        _hwModuleGroup = HWModuleGroup.DI_DO;
                        _hwModuleVariant = "A";

                        if (_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                        {
                            _hwModuleVersion = _hwModuleFunctionTypes[_funcOID.ToString()].Version;
                        }

						// add new hardware module
						HardwareModule hwModule = new HardwareModule(
													_funcOID,
													_fnBlockName,
                                                    _fnBitMapFile,
													_fnBlockDescription,
													this,
													_fnBlockType,
													type,
													index,
                                                    _hwModuleVersion,
                                                    _hwModuleFuncType,
                                                    _hwModuleGroup,
                                                    _hwModuleVariant,
													BlockName,
                                                    true,
                                                    "",
                                                    "");
						//add backgroung execution if available
						_timeDriven = false;
						// The cycle time is 3, or 2.5 when IsACTAvailable reports true for iedNso;
						// _timeDriven is always false here.
						_cycleTime = 3;
                        if (DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.IsACTAvailable(iedNso))
                        {
                           _cycleTime = 2.5;
                        }

						// The Max attribute is required; Convert.ToInt32 throws on non-numeric
						// text.
						_maxNoInstances = Convert.ToInt32(xNode.Attributes["Max"].Value);

                        List<int> instanceIndexes = new List<int>();
                        // A Max above 1 gives instance indexes 0..Max-1 (Max 3 gives 0, 1, 2). A
                        // Max of 1 uses the instance number GetFbInstNo derives from BlockName.
                        // Zero or negative leaves the list empty.
                        if (_maxNoInstances > 1)
                        {
                            for (int i = 0; i < _maxNoInstances; i++)
                            {
                                instanceIndexes.Add(i);
                            }
						}
                        else if (_maxNoInstances > 0)
                        {
                            instanceIndexes.Add(DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetFbInstNo(BlockName));
                        }

                        // The execution order is fixed at 2 and handed to the creation rule as an
                        // int.
                        _executionOrders = "2";

                        CreationRule superCreationRule = new CreationRule(_cycleTime, _timeDriven, _maxNoInstances);

                        superCreationRule.AddPidFNInstance(instanceIndexes, Convert.ToInt32(_executionOrders), false);

						hwModule.AddCreationRule(superCreationRule);

						// startChannel counts IN children and endChannel counts OUT children of
						// this FB; both feed the bitmap widths below.
						startChannel = 0;
						endChannel = 0;

						foreach (XmlNode ioNode in xNode.ChildNodes)
						{
							// Comment nodes have no attributes, so they must be skipped before the
							// attribute reads below.
							if (ioNode.NodeType == XmlNodeType.Comment) continue;

							if (ioNode.Attributes["view"] != null)
							{
								if (string.Compare(ioNode.Attributes["view"].Value, "PHY", StringComparison.InvariantCultureIgnoreCase) == 0) phyIn = true;
							}
                            
							// The LN key for the signal is the FB identifier, replaced by the
							// first two dot parts of the IO text when that text is present, e.g.
							// "LD0.PTOC1.Op.general" gives "LD0.PTOC1". Non-empty text needs at
							// least two parts or string.Join throws.
							string ln_SignalName = string.Empty;

                            if (xNode.Attributes[FunctionIdentifier] != null)
                            {
                                ln_SignalName = xNode.Attributes[FunctionIdentifier].Value;
                            }
                            if(!ioNode.InnerText.Equals(string.Empty))
                            {
                                ln_SignalName = string.Join(".", ioNode.InnerText.Split('.'), 0, 2);
                            }

							// IN children go to CreateChannelType with type 0 and OUT children
							// with type 1. The LN node is passed only when the FB has an
							// identifier and the signal's LN exists; otherwise the null branch
							// builds a plain logic channel.
							if (string.Compare(ioNode.LocalName, "IN", StringComparison.InvariantCultureIgnoreCase) == 0)
							{
                                if (xNode.Attributes[FunctionIdentifier] != null && lnXmlNodeList[ln_SignalName] != null)
                                    CreateChannelType("Inputs", 0, ref hwModule, ioNode, (XmlNode)lnXmlNodeList[ln_SignalName], xNode.Attributes["Name"].Value);
                                else
                                    CreateChannelType("Inputs", 0, ref hwModule, ioNode, null, xNode.Attributes["Name"].Value);
								startChannel++;
							}
							else if (string.Compare(ioNode.LocalName, "OUT", StringComparison.InvariantCultureIgnoreCase) == 0)
							{
                                if (xNode.Attributes[FunctionIdentifier] != null && lnXmlNodeList[ln_SignalName] != null)
                                    CreateChannelType("Outputs", 1, ref hwModule, ioNode, (XmlNode)lnXmlNodeList[ln_SignalName], xNode.Attributes["Name"].Value);
 								else
                                    CreateChannelType("Outputs", 1, ref hwModule, ioNode, null, xNode.Attributes["Name"].Value);
								endChannel++;
							}
						}

						#region Bitmaps
						// with this boolean value we will check if the bitmap plotter will be called
						if (_fnBlockType > -1 && phyIn)
                        {
                            // The block with identifier LD0.LEDGGIO1 gets no bitmaps but is still
                            // registered below.
                            if (string.Compare(BlockName, "LD0.LEDGGIO1", StringComparison.InvariantCultureIgnoreCase) != 0)
                            {
                                if (endChannel > 0)
                                {
                                    // The inputs tile is drawn once per OUT child into 50 px
                                    // columns at the source height, so 3 OUT children give a 150
                                    // px wide strip, stored as the binary-inputs bitmap.
                                    Image binTempInputs = Image.FromFile(inputbitmapPath);
                                    Bitmap binInputs = new Bitmap(50 * endChannel, binTempInputs.Height);
                                    Graphics newBitmapInputs = Graphics.FromImage(binInputs);
                                    for (int i = 0; i < endChannel; i++)
                                    {
                                        newBitmapInputs.DrawImage(binTempInputs, (i * 50), 0, 50, binInputs.Height);
                                    }
                                    newBitmapInputs.Save();
                                    hwModule.HwModuleBitmapBinaryInputs = binInputs;
                                }
                                if (startChannel > 0)
                                {
                                    // BO.bmp is tiled the same way, once per IN child, and stored
                                    // as the binary-outputs bitmap.
                                    Image binTempOutputs = Image.FromFile(outputbitmapPath);
                                    Bitmap binOutputs = new Bitmap(50 * startChannel, binTempOutputs.Height);
                                    Graphics newBitmapOutputs = Graphics.FromImage(binOutputs);
                                    for (int i = 0; i < startChannel; i++)
                                    {
                                        newBitmapOutputs.DrawImage(binTempOutputs, (i * 50), 0, 50, binOutputs.Height);
                                    }
                                    newBitmapOutputs.Save();
                                    hwModule.HwModuleBitmapBinaryOutputs = binOutputs;
                                }
                            }

                            // Attaches the full function type when one is registered under this
                            // OID.
                            if (_hwModuleFunctionTypes.ContainsKey(_funcOID.ToString()))
                            {
                                hwModule.FunctionType = _hwModuleFunctionTypes[_funcOID.ToString()];
                            }

                            // The first module for an OID is stored as is; hwModuleCounter counts
                            // distinct OIDs.
                            if (!hwModules.Contains(_funcOID))
                            {
                                hwModules.Add(_funcOID, hwModule);
                                hwModuleCounter++;
                            }
                            else
                            {
                                // For a repeated OID, the earlier module's analog and binary input
                                // descriptors are added as inputs on the new module and its output
                                // descriptors as outputs. The new module then replaces the earlier
                                // entry, so channels accumulate across FBs that share an OID.
                                foreach (IChannelType chnType in ((IHardwareModuleType)hwModules[_funcOID]).AnalogInputChannelTypeDescriptors)
                                {
                                    IChannelType chnType1 = chnType;
                                    hwModule.AddInputChannel(chnType1);
                                }

                                foreach (IChannelType chnType in ((IHardwareModuleType)hwModules[_funcOID]).AnalogOutputChannelTypeDescriptors)
                                {
                                    IChannelType chnType1 = chnType;
                                    hwModule.AddOutputChannel(chnType1);
                                }

                                foreach (IChannelType chnType in ((IHardwareModuleType)hwModules[_funcOID]).BinaryInputChannelTypeDescriptors)
                                {
                                    IChannelType chnType1 = chnType;
                                    hwModule.AddInputChannel(chnType1);
                                }

                                foreach (IChannelType chnType in ((IHardwareModuleType)hwModules[_funcOID]).BinaryOutputChannelTypeDescriptors)
                                {
                                    IChannelType chnType1 = chnType;
                                    hwModule.AddOutputChannel(chnType1);
                                }

                                hwModules.Remove(_funcOID);
                                hwModules.Add(_funcOID, hwModule);
                            }
                        }

						#endregion
					}
				}//foreach (XmlNode xNode in actListXmlNodeList)
				#endregion
                
            }
            catch (Exception ex)
			{
                // Any failure propagates to the caller; the completion messages below are logged
                // only on success.
                throw ex;
            }

			new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Loaded all Hardware modules successfully", DRAVEVIO.PCM.Utility.Logging.Category.Info);
            long time = DateTime.Now.Ticks;

            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds: 25,000,000 ticks
            // give 2500 ms.
            time = (time - st.Ticks) / 10000;
            new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Finished collecting hardware blocks. Took time " + time + "ms.", DRAVEVIO.PCM.Utility.Logging.Category.Info, "CDSTypeDataDispatcherTiger", nso.Caption);
			
            // return the registered classes (hwModules)
			return hwModules;
		}

		//this function would find out the complete signal names by recursively traversing in order to get the complete signal from the xml.
		private bool GetSignalName(XmlNode parentNode, string signal, string lnSignal)
		{
			// signalName starts from the path built so far, e.g. "LD0.PTOC1.", and each recursion
			// level works on its own copy.
			StringBuilder signalName = new StringBuilder(lnSignal);
			try
			{
				// Reaching a "private" element ends that branch with no match.
				if (string.Compare(parentNode.Name, "private", StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					// A node with children that is not a DAI adds its name plus a dot and
					// recurses; the first child that matches ends the search with true.
					if (parentNode.HasChildNodes && String.Compare(parentNode.Name, "dai", StringComparison.InvariantCultureIgnoreCase) != 0)
					{
						signalName.Append(parentNode.Attributes["name"].Value);
						signalName.Append(".");
						foreach (XmlNode childNode in parentNode.ChildNodes)
						{
							if (GetSignalName(childNode, signal, signalName.ToString()))
							{
								return true;
							}
						}
						return false;
					}
					else
					{
						// A leaf or a DAI node completes the path, which must equal the wanted
						// signal ignoring case: "LD0.PTOC1." + "Op." + "general" matches
						// "ld0.ptoc1.op.general". Every visited node needs a name attribute.
						signalName.Append(parentNode.Attributes["name"].Value);
						if (string.Compare(signalName.ToString(), signal, StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							return true;
						}
						else return false;
					}

				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				// Errors, such as a missing name attribute, go to the caller.
				throw e;
			}
		}

		/// <summary>
		/// Fills the shared signal fields from one IN/OUT element and adds one Channel to hwBlock.
		/// Type 0 gives Direction.IN and type 1 gives Direction.OUT; channels with type 1 go
		/// through AddInputChannel and all others through AddOutputChannel. There are three cases:
		/// the LN has a DOI whose path matches the signal text, an LN is given but nothing matches,
		/// or no LN is given.
		/// </summary>
		private void CreateChannelType(string SignalTypes, int type, ref HardwareModule hwBlock, XmlNode sigNode, XmlNode lnNode, string actBlockName)
		{
            string dataType = string.Empty;
			string lnSignalName = string.Empty;
            
			if (lnNode != null)
			{
				StringBuilder sb = new StringBuilder();
				// Builds the prefix "LDinst.prefix+lnClass+inst." that GetSignalName extends, e.g.
				// "LD0.PTOC1.".
				sb.Append(lnNode.ParentNode.Attributes["inst"].Value);
				sb.Append(".");
				string fb_prefix = "";
                if (lnNode.Attributes["prefix"] != null && !string.IsNullOrEmpty(lnNode.Attributes["prefix"].Value))
                    fb_prefix = lnNode.Attributes["prefix"].Value;
				sb.Append(fb_prefix);
				sb.Append(lnNode.Attributes["lnClass"].Value);
				sb.Append(lnNode.Attributes["inst"].Value);
				sb.Append(".");

				XmlNode doType = null;
				XmlNode doiSignalNode = null;

				// The signal text must have at least three dot parts here or the indexing throws.
				string sigName = sigNode.InnerText.Split('.')[2];
				bool found = false;
				// Each DOI under the LN is searched in turn; the first match stops the loop,
				// leaving doType and doiSignalNode on the same DOI.
				foreach (XmlNode node in lnNode.ChildNodes)
				{
					if (String.Compare(node.Name, "DOI", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						doType = node;
						found = GetSignalName(node, sigNode.InnerText, sb.ToString());
						if (found)
						{
							doiSignalNode = node;
							break;
						}
					}
				}
				if (found)
				{
					// The name defaults to the Name attribute and the description to the signal
					// text; a non-empty entry in the detailed mappings, keyed by that text,
					// overrides each one.
					_name = sigNode.Attributes["Name"].Value;
                    if (detailedSignalNameMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalNameMappings[sigNode.InnerText]))
                        _name = detailedSignalNameMappings[sigNode.InnerText];

					_description = sigNode.InnerText;
                    if (detailedSignalDescMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalDescMappings[sigNode.InnerText]))
                        _description = detailedSignalDescMappings[sigNode.InnerText];

					lnSignalName = sigNode.InnerText;
					// Placeholder only; FetchSignalDetails overwrites _dataType below.
					_dataType = 1;

					// Counts every channel created, across all modules.
					signalTypeCounter++;

					// Pin is required and must be numeric; it sets the display order.
					_displayOrder = Convert.ToInt32(sigNode.Attributes["Pin"].Value);

					// The caption is "DOI desc, DOI name" when desc exists, else just the DOI
					// name.
					if (doType.Attributes["desc"] != null)
						_formatCaption = doType.Attributes["desc"].Value + ", " + doiSignalNode.Attributes["name"].Value;
					else
						_formatCaption = doiSignalNode.Attributes["name"].Value;
					//hardcoded as in CMT x1.1
					_unitType = 1;

					//hardcoded as in CMT x1.1
					_visibility = 1;

					_type = type;

					// The Default and Type attributes are required in this branch.
					_defaultValue = sigNode.Attributes["Default"].Value;

					dataType = sigNode.Attributes["Type"].Value;

					if (_type == 0)
					{
						_signalDirection = Direction.IN;
					}
					else
					{
						_signalDirection = Direction.OUT;
					}

					// Maps the Type text to the allowed data types, the data type and the
					// quantity.
					FetchSignalDetails(dataType, out _allowedDataTypes, out _dataType, out _signalQuantity);

					// The OID key combines the signal path, the direction and "HW", e.g.
					// "LD0.PTOC1.Op.general--INHW", so the same path gets different OIDs as input
					// and as output.
					_signalObjOid = StoreGuid(sigNode, lnSignalName + "--" + _signalDirection.ToString() + "HW", false);
					_transformerType = 1;

					IChannelType channelTmp = new Channel(_signalObjOid, _name, _description, this, _displayOrder, type, _transformerType, _type, _dataType, _unitType, _allowedDataTypes, _signalDirection, _signalQuantity, lnSignalName, false);

					if (type == 1) hwBlock.AddInputChannel(channelTmp);
					else hwBlock.AddOutputChannel(channelTmp);
				}
				// Unmatched signals still get a channel unless iedName is "REF" (any case) and the
				// connectivity package version is "1.0" or "1.1"; in that case nothing is added.
				if (!found && (string.Compare(iedName,"REF",StringComparison.InvariantCultureIgnoreCase) != 0 || ( string.Compare(_connpackVersion, "1.1", StringComparison.InvariantCultureIgnoreCase) != 0 &&  string.Compare(_connpackVersion, "1.0", StringComparison.InvariantCultureIgnoreCase) != 0)))
				{
					dataType = string.Empty;

					_name = sigNode.Attributes["Name"].Value;
                    if (detailedSignalNameMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalNameMappings[sigNode.InnerText]))
                        _name = detailedSignalNameMappings[sigNode.InnerText];

					_description = sigNode.InnerText;
                    if (detailedSignalDescMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalDescMappings[sigNode.InnerText]))
                        _description = detailedSignalDescMappings[sigNode.InnerText];

                    if (_description == null) _description = string.Empty;
					lnSignalName = sigNode.InnerText;
					_dataType = 1;

					signalTypeCounter++;

					_displayOrder = Convert.ToInt32(sigNode.Attributes["Pin"].Value);

					// Here the caption is the description itself.
					_formatCaption = _description;

					//hardcoded as in CMT x1.1
					_unitType = 1;

					//hardcoded as in CMT x1.1
					_visibility = 1;

					_type = type;

					_defaultValue = sigNode.Attributes["Default"].Value;

					_isConnectionMandatory = false;


					dataType = sigNode.Attributes["Type"].Value;

					if (_type == 0)
					{
						_signalDirection = Direction.IN;
					}
					else
					{
						_signalDirection = Direction.OUT;
					}

					FetchSignalDetails(dataType, out _allowedDataTypes, out _dataType, out _signalQuantity);

					_signalObjOid = StoreGuid(sigNode, lnSignalName + "--" + _signalDirection.ToString() + "HW", false);
					_transformerType = 1;
					// Apostrophes are removed from the name and description in this branch only.
					if (_name.Contains("'")) _name = _name.Replace("'", string.Empty);
					if (_description.Contains("'")) _description = _description.Replace("'", string.Empty);

                    IChannelType channelTmp = new Channel(_signalObjOid, _name, _description, this, _displayOrder, type, _transformerType, _type, _dataType, _unitType, _allowedDataTypes, _signalDirection, _signalQuantity, lnSignalName, false);

					if (type == 1) hwBlock.AddInputChannel(channelTmp);
					else hwBlock.AddOutputChannel(channelTmp);
				}
			}
			else
			{
				// With no LN, "!" in the name becomes "NOT" (e.g. "!BLOCK" becomes "NOTBLOCK")
				// unless a detailed name mapping overrides it.
				_name = sigNode.Attributes["Name"].Value;
				if (_name.Contains("!")) _name = _name.Replace("!", "NOT");

                if (detailedSignalNameMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalNameMappings[sigNode.InnerText]))
                    _name = detailedSignalNameMappings[sigNode.InnerText];
                
                // With empty signal text, the description falls back to "Name.Pin", e.g. "IN.3",
                // and the signal name below falls back to the Pin value.
                if (string.IsNullOrEmpty(sigNode.InnerText))
					_description = sigNode.Attributes["Name"].Value + "." + sigNode.Attributes["Pin"].Value;
				else _description = sigNode.InnerText;

                if (detailedSignalDescMappings.ContainsKey(sigNode.InnerText) && !string.IsNullOrEmpty(detailedSignalDescMappings[sigNode.InnerText]))
                    _description = detailedSignalDescMappings[sigNode.InnerText];

				if (string.IsNullOrEmpty(sigNode.InnerText))
					lnSignalName = sigNode.Attributes["Pin"].Value;
				else
					lnSignalName = sigNode.InnerText;

				_dataType = 1;

				signalTypeCounter++;

				_displayOrder = Convert.ToInt32(sigNode.Attributes["Pin"].Value);

				_formatCaption = "Logic Channel";
				//hardcoded as in CMT x1.1
				_unitType = 1;

				//hardcoded as in CMT x1.1
				_visibility = 1;

				_type = type;

				// The default falls back to "1" when the attribute is absent.
				if (sigNode.Attributes["Default"] != null)
					_defaultValue = sigNode.Attributes["Default"].Value;
				else _defaultValue = "1";

				// This key uses _signalDirection before it is assigned below, so it holds the
				// direction left by the previous channel; reordering these lines would change the
				// keys handed to StoreGuid.
				_signalObjOid = StoreGuid(sigNode, lnSignalName + "--" + _signalDirection.ToString() + "HW", false);

				dataType = sigNode.Attributes["Type"].Value;

                if (_type == 0)
				{
					_signalDirection = Direction.IN;
				}
				else
				{
					_signalDirection = Direction.OUT;
				}

				FetchSignalDetails(dataType, out _allowedDataTypes, out _dataType, out _signalQuantity);
			    _transformerType = 1;

				IChannelType channelTmp = new Channel( _signalObjOid, _name, _description, this, _displayOrder, type, _transformerType, _type, _dataType, _unitType, _allowedDataTypes, _signalDirection, _signalQuantity, lnSignalName, false );
				if ( type == 1 ) hwBlock.AddInputChannel( channelTmp );
				else hwBlock.AddOutputChannel( channelTmp );
			}
		}

        /// <summary>
        /// Always returns a new, empty table.
        /// </summary>
        private Hashtable GetVariableTypes()
        {

            Hashtable variableTypes = new Hashtable();

            return variableTypes;
        }

        /// <summary>
        /// Builds the IED type descriptor for nso's object type. The type id and index come from
        /// DeviceTypes.xml, matched on the Value attribute against the type name ignoring case; the
        /// loop doesn't stop, so the last matching node wins. Without a match, a random Guid is
        /// used and logged, and _type keeps whatever value it already had.
        /// </summary>
        private IIEDType GetIEDTypeDescriptor( IPCMNavigatorStructureObject nso ) {
			IEDType retVal;
			XmlNodeList deviceTypeList;

			string pathBitmap = string.Empty;
			Guid typeOid = System.Guid.NewGuid();
			bool typeFound = false;

            if (string.IsNullOrEmpty(_typeDefPath))
                GetLocation(nso);
			// The bitmap is taken from the parent of _typeDefPath, while DeviceTypes.xml below is
			// read from _typeDefPath itself.
			pathBitmap = Path.Combine(Directory.GetParent(_typeDefPath).FullName, IEDBITMAP_PATH);

			string DeviceTypesPath = Path.Combine(_typeDefPath, "DeviceTypes.xml");
            
			deviceTypeList = XMLHandler.GetXPathNodes(DeviceTypesPath, "/EnumDefinition/EnumNode");
			foreach (XmlNode dNode in deviceTypeList)
			{
				if (string.Compare(dNode.Attributes["Value"].Value, nso.PCMObjectType.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					typeOid = new Guid(dNode.Attributes["TypeId"].Value);
					// The Index attribute is parsed with the invariant culture, so it must be a
					// plain integer.
					_type = Convert.ToInt32(dNode.Attributes["Index"].Value, CultureInfo.InvariantCulture);
					typeFound = true;
				}
			}

			if (!typeFound)
			{
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not find type id for " + nso.PCMObjectType.Name + ".", DRAVEVIO.PCM.Utility.Logging.Category.Info);
				new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Created random Guid: " + typeOid.ToString(), DRAVEVIO.PCM.Utility.Logging.Category.Info);
			}

			_description = nso.PCMObjectType.Description;
			_name = nso.PCMObjectType.Name;

			// The name and description come from the object type; no second bitmap path is given.
			retVal = new IEDType( typeOid, _type, _name, _description, this, pathBitmap, string.Empty, false );

            // Set only after the descriptor has been built.
            _executionOrderCapability = 4;
			return retVal;
		}
		#endregion methods
	}
}
