/*
 * Creates function blocks in a target application and works out where an IED's AD file and its
 * folder are. CreateFBsToTargetApp adds one new instance of a named block type to a task and POU,
 * names it, links it to a worksheet and records it in the caller's dictionary.
 * CreateFBsToNewTargetApp copies source blocks that the target lacks (only when external
 * references are used) and returns the blocks keyed by type name and instance. GetADFilePath
 * resolves the AD file from IED properties, ConPack version and order-code info, deletes stale
 * cache files in the imported-CID folder and can generate a sub-type file when none exists.
 * GetADFileDirectory repeats the same resolution but only returns a folder, without touching
 * files.
 */
namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    using DRAVEVIO.PCM.PCMInterfaces;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
    using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
    using DRAVEVIO.PCM.Utility.Exceptions;
    using DRAVEVIO.PCM.Utility.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;

    public partial class ConPackUtilitiesRIO : ProgressReportingDispatcher, IDisposable
    {
        #region CreateFBsToTargetApp

        /// <summary>
        /// Creates a new instance of a function block in target app
        /// </summary>
        /// <paramref name="oldFBs">List and type of available functions</paramref>
        /// <paramref name="typeNameOfFunction">Typename of function to create</paramref>
        /// <paramref name="isGlueLogic">Create in the glue logic POU instead of the application logic POU</paramref>
        /// <returns>Created function</returns>
        private IFunctionBlock CreateFBsToTargetApp(ref Dictionary<string, IFunctionBlock> oldFBs, string typeNameOfFunction, bool isGlueLogic, int newInstance)
        {
            IFunctionBlock newFB = null;
            IFunctionBlockType newFBTypeDescriptor = null;
            IApplication newApp = null;
            IProgramOrganizationalUnit magicLogicPOU = null;
            ITask task = null;
            // A leading "!" is not part of the type name: "!ABC" gives type "ABC" and the new
            // block's comment becomes "!".
            string type = typeNameOfFunction;
            string comment = "";
            if (typeNameOfFunction.StartsWith("!"))
            {
                type = typeNameOfFunction.Substring(1);
                comment = "!";
            }
            IWorksheet newWorksheet = null;
            List<int> instanceList = new List<int>();
            // The application is taken from the first block in oldFBs, so the dictionary must hold
            // at least one block; otherwise newApp stays null when it is used below.
            foreach (IFunctionBlock fb in oldFBs.Values)
            {
                if (newApp == null)
                    newApp = fb.POU.Task.Application;
                // The match ignores case, and it collects the instance numbers already used by
                // blocks of this type so a free number can be picked.
                if (String.Compare(fb.GetTypeDescriptor().InternalTypeName, type, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (newFBTypeDescriptor == null)
                    {
                        newFBTypeDescriptor = fb.GetTypeDescriptor();
                    }
                    instanceList.Add(fb.InstanceNumber);
                }
            }
            // A requested instance is kept only if it is non-negative and unused; otherwise the
            // highest used number plus one is taken. Example: used instances 3 and 1 sort to [1,
            // 3], giving 4; with no blocks of the type the list becomes [0], giving 1.
            if (newInstance < 0 || instanceList.Contains(newInstance))
            {
                instanceList.Sort();
                if (instanceList.Count == 0) instanceList.Add(0);
                newInstance = instanceList[instanceList.Count - 1] + 1;
            }
            // Without an existing block to copy the descriptor from, the IED type data is searched
            // instead, and the first type whose name matches, ignoring case, is used.
            if (newFBTypeDescriptor == null)
            {
                var keyTypeDescriptors = (((ICDSTypeDescriptor)newApp.IED.GetTypeDescriptor()).TypeData).FunctionBlockTypes;

                foreach (IFunctionBlockType fbt in keyTypeDescriptors.Values)
                {

                    if (String.Compare(fbt.InternalTypeName, type, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        if (newFBTypeDescriptor == null)
                        {
                            
                            newFBTypeDescriptor = fbt;
                             
                            break;
                        }
                    }
                }
            }
            if (newFBTypeDescriptor != null)
            {
                // The block always goes into the first task; a "RIO600 task" is created only when
                // the application has none.
                if (newApp.Tasks.Length > 0)
                {
                    task = newApp.Tasks[0];
                }
                else
                {
                    task = newApp.CreateTask("RIO600 task");
                }
                if (task.POUs.Length != 0)
                {
                    // With glue logic and a defined logic type only the POU named
                    // MAGIC_LOGIC_POU_NUMBER can match, and the last such POU wins; in every other
                    // case only "RIO600 POU" can match, and the loop stops at the first one.
                    foreach (IProgramOrganizationalUnit pou in task.POUs)
                    {
                        //Select the POU according to the fb logic type
                        if ((newFBTypeDescriptor.LogicType != CDLogicType.Undefined &&
                            String.Compare(pou.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) == 0) && isGlueLogic)
                        {
                            magicLogicPOU = pou;
                        }
                        else if ((newFBTypeDescriptor.LogicType == CDLogicType.Undefined || !isGlueLogic) &&
                            String.Compare(pou.Name, "RIO600 POU", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            magicLogicPOU = pou;
                            break;
                        }
                    }
                }
                // The POU created here follows the same rule as the search above, so a later call
                // with the same inputs finds it instead of creating another.
                if (magicLogicPOU == null)
                {
                    //Create new POU according to the fb logic type
                    if (newFBTypeDescriptor.LogicType == CDLogicType.Undefined || !isGlueLogic)
                    {
                        magicLogicPOU = task.CreatePOU("RIO600 POU");
                    }
                    else
                    {
                        magicLogicPOU = task.CreatePOU(MAGIC_LOGIC_POU_NUMBER);
                    }
                }

                // A failed creation posts a warning about the AD resources and passes the
                // exception on to the caller, so nothing after this point runs.
                try
                {
                    newFB = magicLogicPOU.CreateFunctionBlock(newFBTypeDescriptor);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage("Ad.resources missmatch", Category.WARNING);
                    throw ex;
                }
                // The name joins the internal type name and the instance number, e.g. "ABC" and 4
                // give "ABC4"; the same name becomes the dictionary key at the end.
                newFB.Name = newFBTypeDescriptor.InternalTypeName + newInstance;
                newFB.InstanceNumber = newInstance;
                newFB.Comment = comment;
                //Create worksheets
                if (newApp.Worksheets != null && newApp.Worksheets.Length == 1)
                {
                    newWorksheet = newApp.Worksheets[0];
                }
                else if (newApp.Worksheets != null)
                {
                    foreach (IWorksheet ws in newApp.Worksheets)
                    {
                        if (String.Compare(ws.Name, "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            newWorksheet = ws;
                            break;
                        }
                    }
                }
                // A "Settings" worksheet is created only for non-system functions, because system
                // functions are never connected to a worksheet below.
                if (newWorksheet == null)
                {
                    if (!newFBTypeDescriptor.IsSystemFunction)
                    {
                        newWorksheet = newApp.CreateWorksheet("Settings");
                        newWorksheet.Description = "Settings";
                    }
                }
                if (!newFBTypeDescriptor.IsSystemFunction)
                {
                    ((IConnectableObject)newWorksheet).Connect((IConnectableObject)newFB);
                }
                // Adding to the ref dictionary lets the caller, and later calls, see the new block
                // and its instance number; Dictionary.Add throws if a block with this name is
                // already present.
                oldFBs.Add(newFB.Name, newFB);
            }
            else
                throw new Exception(localizationResourceManager.GetString("ConfMismatch") + typeNameOfFunction);
            return newFB;
        }

        #endregion CreateFBsToTargetApp

        /// <summary>
        /// Finds and creates all functions blocks from old application to new application.
        /// </summary>
        /// <paramref name="oldFBs">All functions in old application</paramref>
        /// <returns>Functions in target application keyed by their type names</returns>
        private Dictionary<string, IFunctionBlock> CreateFBsToNewTargetApp(Dictionary<string, IFunctionBlock> oldFBs, IApplication targetApp,
                                List<string> conversionFunctions, ref Dictionary<string, int> execOrder, bool useExtRefs)
        {
            // The returned map is keyed by type name, by "Type.Instance" or by type name plus
            // instance, as chosen at the end of each loop.
            Dictionary<string, IFunctionBlock> functionsToReturn = new Dictionary<string, IFunctionBlock>();
            IFunctionBlock newFB = null;
            IProgramOrganizationalUnit magicLogicPOU = null;
            ITask task = null;
            IWorksheet newWorksheet = null;
            List<string> existingFBInstances = new List<string>();
            
            // Only with external references are blocks created in the target; otherwise the source
            // blocks are just indexed.
            if (useExtRefs)
            {
                // Target blocks are recorded as "Name.InstanceNumber", which is the same key used
                // to test each source block, so blocks already in the target are not created
                // twice.
                if (targetApp != null && targetApp.Tasks != null)
                {
                    foreach (ITask taskLoc in targetApp.Tasks)
                    {
                        if (taskLoc.POUs != null)
                        {
                            foreach (IProgramOrganizationalUnit pou in taskLoc.POUs)
                            {
                                if (pou.FunctionBlocks != null)
                                {
                                    foreach (IFunctionBlock fb in pou.FunctionBlocks)
                                    {
                                        existingFBInstances.Add(fb.Name + "." + fb.InstanceNumber);
                                    }
                                }
                            }
                        }
                    }
                }
                foreach (IFunctionBlock fb in oldFBs.Values)
                {
                    magicLogicPOU = null;
                    newFB = null;
                    // A fresh block is built only for source blocks missing from the target; newFB
                    // and magicLogicPOU are reset first so a value left from the previous block is
                    // never reused.
                    if (!existingFBInstances.Contains(fb.Name + "." + fb.InstanceNumber))
                    {
                        // The first task is used, or a "RIO600 task" is created when the target
                        // has none.
                        if (targetApp.Tasks.Length > 0)
                        {
                            task = targetApp.Tasks[0];
                        }
                        else
                        {
                            task = targetApp.CreateTask("RIO600 task");
                        }
                        if (task.POUs.Length != 0)
                        {
                            foreach (IProgramOrganizationalUnit pou in task.POUs)
                            {
                                // With a known kernel version other than 2.0, the POU is chosen by
                                // logic type: defined types go to the POU named
                                // MAGIC_LOGIC_POU_NUMBER, undefined types to any other POU; with
                                // no break, the last matching POU wins.
                                if (_kernelVersion != null && (_kernelVersion.Major != 2 || _kernelVersion.Minor != 0))
                                {
                                    if ((fb.GetTypeDescriptor().LogicType != CDLogicType.Undefined &&
                                        String.Compare(pou.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) == 0))
                                    {
                                        magicLogicPOU = pou;
                                    }
                                    else if (fb.GetTypeDescriptor().LogicType == CDLogicType.Undefined &&
                                        String.Compare(pou.Name, MAGIC_LOGIC_POU_NUMBER, StringComparison.InvariantCultureIgnoreCase) != 0)
                                    {
                                        magicLogicPOU = pou;
                                    }
                                }
                                else
                                {
                                    //Select the POU by the name of the source POU
                                    if (String.Compare(fb.POU.Name, pou.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        magicLogicPOU = pou;
                                    }
                                }
                            }
                        }
                        // A missing POU is created under the name the selection above expected:
                        // "RIO600 POU" or MAGIC_LOGIC_POU_NUMBER by logic type, or the source
                        // POU's name for kernel 2.0 or no kernel version.
                        if (magicLogicPOU == null)
                        {
                            if (_kernelVersion != null && (_kernelVersion.Major != 2 || _kernelVersion.Minor != 0))
                            {
                                if (fb.GetTypeDescriptor().LogicType == CDLogicType.Undefined)
                                {
                                    magicLogicPOU = task.CreatePOU("RIO600 POU");
                                }
                                else
                                {
                                    magicLogicPOU = task.CreatePOU(MAGIC_LOGIC_POU_NUMBER);
                                }
                            }
                            else magicLogicPOU = task.CreatePOU(fb.POU.Name);
                        }
                        // The copy shares the source block's type descriptor, name and instance
                        // number, so its "Name.InstanceNumber" key matches the source one.
                        newFB = magicLogicPOU.CreateFunctionBlock(fb.GetTypeDescriptor());
                        newFB.Name = fb.Name;
                        newFB.InstanceNumber = fb.InstanceNumber;
                        // Source objects of the source block are treated as worksheets; each is
                        // matched by name in the target (the last match wins), created with the
                        // source description when missing, and connected to the new block unless
                        // it is a system function.
                        if (((IConnectableObject)fb).GetSourceObjects() != null)
                        {
                            foreach (IConnectableObject srcObj in ((IConnectableObject)fb).GetSourceObjects())
                            {
                                newWorksheet = null;
                                foreach (IWorksheet ws in targetApp.Worksheets)
                                {
                                    if (String.Compare(((IWorksheet)srcObj).Name, ws.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        newWorksheet = ws;
                                }
                                if (newWorksheet == null)
                                {
                                    newWorksheet = targetApp.CreateWorksheet(((IWorksheet)srcObj).Name);
                                    newWorksheet.Description = ((IWorksheet)srcObj).Description;
                                }
                                if (!fb.GetTypeDescriptor().IsSystemFunction) ((IConnectableObject)newWorksheet).Connect((IConnectableObject)newFB);
                            }
                        }
                    }
                    // When the block already exists in the target, the source block itself is
                    // placed in the returned map.
                    if (newFB == null) newFB = fb;
                    // Defined logic types and listed conversion functions are keyed
                    // "Type.Instance", and a repeated key is skipped. Other non-system blocks use
                    // the bare type name the first time and the type name plus instance without a
                    // dot after that, e.g. "XYZ" then "XYZ2". System functions are left out with a
                    // warning.
                    if (newFB.GetTypeDescriptor().LogicType != CDLogicType.Undefined || conversionFunctions.Contains(newFB.GetTypeDescriptor().InternalTypeName))
                    {
                        if (!functionsToReturn.ContainsKey(newFB.GetTypeDescriptor().InternalTypeName + "." + newFB.InstanceNumber))
                            functionsToReturn.Add(newFB.GetTypeDescriptor().InternalTypeName + "." + newFB.InstanceNumber, newFB);
                    }
                    else if (!newFB.GetTypeDescriptor().IsSystemFunction && !functionsToReturn.ContainsKey(newFB.GetTypeDescriptor().InternalTypeName))
                        functionsToReturn.Add(newFB.GetTypeDescriptor().InternalTypeName, newFB);
                    else if (!newFB.GetTypeDescriptor().IsSystemFunction)
                        functionsToReturn.Add(newFB.GetTypeDescriptor().InternalTypeName + newFB.InstanceNumber, newFB);
                    else new PCMToolMessage("Not adding connections to system function: " + newFB.Name + newFB.GetTypeDescriptor().CategoryName, Category.WARNING);
                }
            }
            else
            {
                // Without external references nothing is created in the target; the source blocks
                // are keyed by the same rules as above.
                foreach (KeyValuePair<string, IFunctionBlock> pair in oldFBs)
                {
                    if (pair.Value.GetTypeDescriptor().LogicType != CDLogicType.Undefined || conversionFunctions.Contains(pair.Value.GetTypeDescriptor().InternalTypeName))
                    {
                        if (!functionsToReturn.ContainsKey(pair.Value.GetTypeDescriptor().InternalTypeName + "." + pair.Value.InstanceNumber))
                            functionsToReturn.Add(pair.Value.GetTypeDescriptor().InternalTypeName + "." + pair.Value.InstanceNumber, pair.Value);
                    }
                    else if (!pair.Value.GetTypeDescriptor().IsSystemFunction && !functionsToReturn.ContainsKey(pair.Value.GetTypeDescriptor().InternalTypeName))
                        functionsToReturn.Add(pair.Value.GetTypeDescriptor().InternalTypeName, pair.Value);
                    else if (!pair.Value.GetTypeDescriptor().IsSystemFunction)
                        functionsToReturn.Add(pair.Value.GetTypeDescriptor().InternalTypeName + pair.Value.InstanceNumber, pair.Value);
                    else new PCMToolMessage("Not adding connections to system function: " + pair.Value.Name + pair.Value.GetTypeDescriptor().CategoryName, Category.WARNING);
                }
            }
            return functionsToReturn;
        }

        /// <summary>
        /// Calls the full overload with CreateSubTypeFile set to true and isCacheFile false, so a
        /// missing AD file may be generated.
        /// </summary>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso)
        {
            return GetADFilePath(nso, true);
        }

        /// <summary>
        /// The steps run in order: read the IED properties, pick a base path, move it into the
        /// order-code version folder, clean cached files, then generate a file if it is still
        /// missing. isCacheFile becomes true while IsCRWOngoing reports true.
        /// </summary>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso, bool CreateSubTypeFile, bool isCacheFile = false)
        
        {
            const string GROUP = RIO_CONF;
            string adFilePath = "";
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            string ied_type = DEFAULT_IED_NAME1;

            // Property lookups only post warnings when they fail, so the defaults above stay in
            // force.
            try
            {
                object value = null;
                if (ied.Dso.HasProperty("IEDType"))
                {
                    value = ied.Dso.GetPropertyValue("IEDType");
                    ied_type = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + ied.Caption, Category.WARNING);

            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting IEDType for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            // The revision starts at "1.0", is replaced by the IED's ConPackRevision property and
            // then by the order-code ConPack version; if the last step throws, a warning is posted
            // and the earlier value is kept.
            string ConPackRevision = "1.0";
            try
            {
                object value = null;
                if (ied.Dso.HasProperty("ConPackRevision"))
                {
                    value = ied.Dso.GetPropertyValue("ConPackRevision");
                    ConPackRevision = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + ied.Caption, Category.WARNING);
            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting ConnPack version for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }


            try
            {
                OrderCodeVersionInfo orderCodeVersionInfo = GetOrderCodeVersionInfo(ied);
                ConPackRevision = orderCodeVersionInfo.ConPack_Version;
            }
            catch (Exception ex1)
            {
                new PCMToolMessage(string.Format("GetADFilePath : {0}", ex1.Message), Category.WARNING);
            }

            // A location stored in the RIO_CONF table wins. Its second-to-last segment, the folder
            // holding the file, is compared with the revision, so the stored path needs at least
            // one directory separator. Example: "...\2.1\x.xml" with revision "2.2" becomes x.xml
            // in the description file directory.
            if (ied.Dso.HasPropertyTable(GROUP) && ied.Dso.HasProperty("ADFileLocation", GROUP) && ied.Dso.GetPropertyValue("ADFileLocation", GROUP) != null)
            {
                adFilePath = ied.Dso.GetPropertyValue("ADFileLocation", GROUP).ToString();

                char[] charSeparators = new char[] { Path.DirectorySeparatorChar };

                string[] result;

                result = adFilePath.Split(charSeparators);

                if (string.Compare(result[result.Length - 2], ConPackRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(adFilePath));
                }
            }
            else
            {
                // Without a stored location, the IED's ConfigFileName, or AD_FILE_PATH when that
                // is absent, is placed in the description file directory.
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", ref ConfigFileName))
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), AD_FILE_PATH);
            }

            // With order-code info for nso, the file name is moved into a subfolder named after
            // its ConPack version inside the description file directory.
            OrderCodeVersionInfo orderCodeVersionInfo2 = GetOrderCodeVersionInfo(nso);
            if (orderCodeVersionInfo2 != null)
            {
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", ref ConfigFileName) && Path.GetFileName(adFilePath).Equals(Convert.ToString(ConfigFileName)))
                    adFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));

                // When the versioned file does not exist and generation is allowed, the path
                // switches to the imported-CID tree under PCMDataLocation, in a folder named by
                // IEDType ("RI_600" if absent), then APPLICATION_DESIGNS_PATH and the version.
                if (CreateSubTypeFile && !File.Exists((adFilePath)))
                {
                    string ied_Name = "RI_600";
                    if (ied.Dso.HasProperty("IEDType"))
                        ied_Name = ied.Dso.GetPropertyValue("IEDType").ToString();
                    adFilePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), ied_Name), APPLICATION_DESIGNS_PATH), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));
                }
            }
            // The text before the first "_" of the file name is taken as nsoGuid; every file in
            // the same folder whose name contains it belongs to this IED's cache set.
            string orderCode = GetOrderCodePropertyValue(nso);
            string adfileName = Path.GetFileName(adFilePath);
            string nsoGuid = adfileName.Split(new char[] { '_' })[0].Trim();
            int preOrderCodeHash = 0;
            string cacheFileDirectory = System.IO.Directory.GetParent

                        (adFilePath).FullName;
            // The folder is created first so the file listing below has a folder to read.
            if (!System.IO.Directory.Exists(cacheFileDirectory))
            {
                System.IO.Directory.CreateDirectory(cacheFileDirectory);
            }
            List<string> dirFiles = Directory.GetFiles(cacheFileDirectory).ToList();
            List<string> FilesWithOrderCode =
            dirFiles.Where(e => Path.GetFileName(e).Contains(nsoGuid)).ToList();

            if (IsCRWOngoing(nso))
            {
                isCacheFile = true;
            }

            // Cache cleanup only happens for paths in the imported-CID tree and in cache mode; the
            // single "&" evaluates both operands.
            if (adFilePath.Contains("FIConPackImportedCID") & isCacheFile == true)
            {
                string[] adFileNameParts = adfileName.Split(new char[] { '_' });
                // A name such as "G_123_x.xml" splits into "G", "123" and "x.xml" and passes when
                // 123 parses and "G" equals the IED's GUID text. A name with no second part, a
                // part that does not parse, or a different prefix deletes the whole cache set.
                if (adFileNameParts.Length < 2 || !Int32.TryParse(adFileNameParts[1].Trim(), out preOrderCodeHash)
                        || !nsoGuid.Equals(ied.GuidValue.ToString()))
                {
                    foreach (var file in FilesWithOrderCode)
                    {
                        File.Delete(file);
                    }
                }
                else if (!FilesWithOrderCode.Any(e => Path.GetFileName(e).Contains(orderCode.GetHashCode().ToString())))
                {
                    foreach (var file in FilesWithOrderCode)
                    {
                        File.Delete(file);
                    }
                }
            }

            //Creates a load file for existing project if not found (e.g. upgrade Firmware)
            if (CreateSubTypeFile && !File.Exists((adFilePath)))
            {
                OrderNumber = new OrderNumber();
                OrderNumber.Init_OrderCodeData(nso);
                adFilePath = OrderNumber.CreateSubTypeConfFile_FromAd(nso);
                if (isCacheFile)
                {
                    SetADFilePath(ied, adFilePath);
                }
            }

            return adFilePath;
        }

        /// <summary>
        /// Uses the same property lookups and base-path choice as GetADFilePath but with defaults
        /// "RIO" and "3.0", and returns only a folder; it creates, deletes and generates no files.
        /// </summary>
        public static string GetADFileDirectory(IPCMNavigatorStructureObject nso)
        {
            const string GROUP = RIO_CONF;
            string adFilePath = "";
            IPCMNavigatorStructureObject ied = GetParentIEDNso(nso);
            string ied_type = "RIO";

            try
            {
                object value = null;
                if (ied.Dso.HasProperty("IEDType"))
                {
                    value = ied.Dso.GetPropertyValue("IEDType");
                    ied_type = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find IEDType for " + ied.Caption, Category.WARNING);

            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting IEDType for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            // The revision starts at "3.0" here and is replaced in the same order as in
            // GetADFilePath: the ConPackRevision property, then the order-code ConPack version.
            string ConPackRevision = "3.0";
            try
            {
                object value = null;
                if (ied.Dso.HasProperty("ConPackRevision"))
                {
                    value = ied.Dso.GetPropertyValue("ConPackRevision");
                    ConPackRevision = value.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + ied.Caption, Category.WARNING);
            }
            catch (Exception ex2)
            {
                new PCMToolMessage("Getting ConnPack version for " + ied.Caption + " failed. " + ex2.Message, Category.WARNING);
            }

            try
            {
                OrderCodeVersionInfo orderCodeVersionInfo = GetOrderCodeVersionInfo(ied);
                ConPackRevision = orderCodeVersionInfo.ConPack_Version;
            }
            catch (Exception ex1)
            {
                new PCMToolMessage(string.Format("GetADFileDirectory : {0}", ex1.Message), Category.WARNING);
            }

            // A stored location is moved to the description file directory when the folder holding
            // it does not match the revision, so the stored path needs at least one directory
            // separator.
            if (ied.Dso.HasPropertyTable(GROUP) && ied.Dso.HasProperty("ADFileLocation", GROUP) && ied.Dso.GetPropertyValue("ADFileLocation", GROUP) != null)
            {
                adFilePath = ied.Dso.GetPropertyValue("ADFileLocation", GROUP).ToString();

                char[] charSeparators = new char[] { Path.DirectorySeparatorChar };

                string[] result;

                result = adFilePath.Split(charSeparators);

                if (string.Compare(result[result.Length - 2], ConPackRevision, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Path.GetFileName(adFilePath));
                }
            }
            else
            {
                object ConfigFileName = null;
                if (ied.TryGetPropertyValue("ConfigFileName", ref ConfigFileName))
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), Convert.ToString(ConfigFileName));
                else
                    adFilePath = Path.Combine(GetDescriptionFileDirectory(nso), AD_FILE_PATH);
            }

            // Without order-code info for nso, the folder of the base path is returned as is.
            string adFileDirectory = Path.GetDirectoryName(adFilePath);
            OrderCodeVersionInfo orderCodeVersionInfo2 = GetOrderCodeVersionInfo(nso);
            if (orderCodeVersionInfo2 != null)
            {
                object ConfigFileName = null;
                // These assignments build a file path, not a folder. The existence check below
                // tests that path, and both of its branches replace the value.
                if (ied.TryGetPropertyValue("ConfigFileName", ref ConfigFileName) && Path.GetFileName(adFilePath).Equals(Convert.ToString(ConfigFileName)))
                    adFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Convert.ToString(ConfigFileName));
                else
                    adFileDirectory = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo2.ConPack_Version), Path.GetFileName(adFilePath));
                // When the versioned file exists, its own folder is returned; otherwise the result
                // is the imported-CID version folder under PCMDataLocation, named by IEDType or
                // "RE_615" when that is absent.
                if (!File.Exists((adFileDirectory)))
                {
                    string ied_Name = "RE_615";
                    if (ied.Dso.HasProperty("IEDType"))
                        ied_Name = ied.Dso.GetPropertyValue("IEDType").ToString();
                    adFileDirectory = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID"), ied_Name), APPLICATION_DESIGNS_PATH), orderCodeVersionInfo2.ConPack_Version));


                }
                else
                {
                    adFileDirectory = Path.GetDirectoryName(adFileDirectory);
                }

            }
            return adFileDirectory;
        }
    }
}
