/*
 * Splits the data points of a device's function blocks into named DataSet elements, using
 * per-version rules from a DataSetRules.xml file. It then writes those DataSets into one IED of a
 * device configuration file and records their names on the navigator object. Both SplitDataSets
 * overloads take the same path: read rules through GetRules for CurrentIEDVersion, order or filter
 * the block list, match each block's FCDA entries from a type data file, fill or create DataSets,
 * store min/max timing defaults, replace the IED's DataSet elements and save the file.
 * CurrentIEDVersion therefore has to be set before either overload is called. The stored
 * GOOSEDataSets name list is what GetUserDefinedDatasets later uses to tell generated DataSets
 * from the rest, and GetDataSetCountFrmSCDFile counts the DataSets under the IED named by
 * SCLTechnicalKey.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Xml.Linq;
#endregion

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    /// <summary>
    /// Holds only the IED version used to pick rules; all other state is local to each call, so one
    /// instance can serve several devices as long as CurrentIEDVersion is updated between them.
    /// </summary>
    public class DataSetSplitter
    {
        /// <summary>
        /// Backing field for CurrentIEDVersion; GetRules compares it with the No attribute of each
        /// Version element in the rules file.
        /// </summary>
        string _iedVersion = string.Empty;
        /// <summary>
        /// Read only by the second SplitDataSets overload, where it seeds the counter that limits
        /// how many DataSets are inserted into the device file.
        /// </summary>
        private const Int32 MAX_DATASETS_ALLOWED = 7; //Not including Binarydataset. 

        /// <summary>
        /// Gets or sets the current IED version.
        /// </summary>
        /// <value>
        /// The current IED version.
        /// </value>
        public string CurrentIEDVersion
        {
            get { return _iedVersion; }
            set { _iedVersion = value; }
        }

        /// <summary>
        /// Loads the rules file at filePath and maps module types to their rule elements for the
        /// Version whose No attribute equals CurrentIEDVersion. Each child of a Modules element is
        /// one module entry: its type attribute becomes the key and its child elements are the
        /// rules for that type. Failures are reported through a PCMToolMessage with error category
        /// instead of being thrown, and the dictionary built up to the failure is returned, so
        /// callers may get an empty or partial map.
        /// </summary>
        private Dictionary<string, IEnumerable<XElement>> GetRules(string filePath, out XElement commonRules)
        {
            Dictionary<string, IEnumerable<XElement>> rules = new Dictionary<string, IEnumerable<XElement>>();
            XDocument rulesFD = null;
            commonRules = null;

            try
            {
                rulesFD = XDocument.Load(filePath);

                // The query is deferred and runs inside the foreach below, so a Version without a
                // No attribute or a module entry without a type attribute throws there and lands
                // in the catch.
                var mod = from modules1 in rulesFD.Root.Descendants("Version")
                          where modules1.Attribute("No").Value == CurrentIEDVersion
                          from module in modules1.Elements("Modules")
                          from submodule in module.Elements()
                          select new { sub = submodule };

                foreach (var item in mod)
                {
                    // Dictionary.Add throws on a repeated type attribute, which leaves only the
                    // entries added before it; each value is a lazy Elements() sequence over the
                    // loaded rules document.
                    rules.Add(item.sub.Attribute("type").Value, item.sub.Elements());
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Failed getting DataSet Split Rules" + e.Message, Category.error);
            }

            return rules;
        }

        /// <summary>
        /// Builds DataSets for every distinct block in blocks and writes them into the IED named
        /// iedName inside the file at deviceFileLocation. The keys of blocks are passed to
        /// GetPrefix to obtain LN prefixes; the values are block names ending in an instance
        /// number, and several keys may map to one block. Any exception, including a missing rules
        /// attribute or a failed load, is reported as an error message and the device file is then
        /// not saved, while properties already written to nso stay as set.
        /// </summary>
        public void SplitDataSets(IPCMNavigatorStructureObject nso, Dictionary<string, string> blocks, string typeDataFilePath, string deviceFileLocation, string iedName)
        {
            string configurationFile = string.Empty;
            string modulesVersion = string.Empty;
            Dictionary<string, IEnumerable<XElement>> rules = new Dictionary<string, IEnumerable<XElement>>();
            Dictionary<string, XElement> dataSets = new Dictionary<string, XElement>();
            IEnumerable<XElement> valuesSelected = null;
            XDocument typeDataDocument = null;
            XDocument deviceFileDocument = null;
            XNamespace xns = null;

            string typeDataDSName = string.Empty;
            int maxModulesPerDS = 0;
            string confDSName = string.Empty;
            bool allowOtherData = false;
            int suffixNumber = 1;
            XElement dataSetElement = null;
            string newDS = string.Empty;
            List<string> fbs = null;
            int blockInstNo = 0;
            string instLNClass = string.Empty;
            List<string> lnsOfFDprefix = new List<string>();
            string prefix = string.Empty;
            Dictionary<string, bool> xDSAllowOtherData = new Dictionary<string, bool>();
            Dictionary<string, int> xDSNoOfModules = new Dictionary<string, int>();
            IEnumerable<XElement> healthElements = null;
            const string RIOCONF = "RIO_CONF";

            try
            {
                // The rules file is looked up in the directory of the configuration file returned
                // for nso, under the fixed name DataSetRules.xml.
                configurationFile = Path.Combine(new FileInfo(ConPackUtilitiesRIO.GetConfigurationFilePath(nso)).DirectoryName, "DataSetRules.xml");

                if (nso.Dso.HasProperty("currentIEDVersion"))
                {
                    modulesVersion = nso.Dso.GetPropertyValue("currentIEDVersion").ToString();
                }

                // Rules come back keyed by LN class, which is matched below against the block name
                // stripped of its instance number.
                rules = GetRules(configurationFile, out dataSetElement);

                typeDataDocument = XDocument.Load(typeDataFilePath);
                // The type data file's root namespace is used for every element name, including
                // those looked up and created in the device file, so both files must share it.
                xns = typeDataDocument.Root.Name.NamespaceName;

                // Distinct collapses keys that point to the same block, so each block is processed
                // once however many keys map to it.
                fbs = new List<string>(blocks.Values.Distinct());

                // TD_ConPack module order is independent of order in which FBs are added. 
                // This step is essential to keep the data set sequence as it is in earlier versions
                // for projects v17 onwards. Note: IEDs are and will be updated to match the arrangement
                // of modules in new TD_ConPack(SCD file) before download.
                Dictionary<string, Int32> modulePosSeq = new Dictionary<string, Int32>();
                // Reordering happens only when the stored map names exactly the same blocks as
                // fbs; the blocks are then sorted by stored position, ascending. Example: stored
                // {"A1": 2, "B1": 1} with fbs [A1, B1] gives [B1, A1]. If any block is missing or
                // extra, the order from blocks.Values is kept.
                if (nso.Dso.HasProperty("ModulesPosInformation"))
                {
                    modulePosSeq = (Dictionary<string, Int32>)nso.Dso.GetPropertyValue("ModulesPosInformation");
                    var matchedFbs = modulePosSeq.Keys.Intersect(fbs);
                    if (modulePosSeq.Count == fbs.Count && modulePosSeq.Count()== matchedFbs.Count())
                    {
                        Dictionary<String, Int32> descModulePosSeq = modulePosSeq.OrderBy(v => v.Value)
                                                      .ToDictionary(x => x.Key, x => x.Value);
                        fbs = descModulePosSeq.Keys.ToList();
                    }
                }


                // Counts LD0.PWRRDIR blocks already handled so that at most two of them are
                // processed; the counter rises after each such block whether or not rules exist
                // for it.
                int ldConPwrCount = 0;//refer to JIRA-68683 for LD0.CONPWR alloc
                Dictionary<string, List<string>> fbMinMaxTimings = new Dictionary<string, List<string>>();
                // Blocks are handled in fbs order, and that order decides which block opens which
                // numbered DataSet.
                foreach (string block in fbs)
                {
                    blockInstNo = ConPackUtilitiesRIO.GetFbInstNo(block);
                    // Removes the instance number from the end of the block name by its digit
                    // count. Example: for an instance number of 12, Convert.ToString gives "12",
                    // so the last two characters are cut and the rest is the LN class.
                    instLNClass = block.Substring(0, block.Length - Convert.ToString(blockInstNo).Length);

                    // Once the counter reaches 2, any further LD0.PWRRDIR block is skipped
                    // entirely and contributes no FCDAs.
                    if (instLNClass.Equals("LD0.PWRRDIR") && ldConPwrCount == 2)
                        continue;

                    // Gathers the LN prefixes of every key mapped to this block, taking the
                    // segment after the first dot. Example: a prefix "X.Y" adds "Y", "X.Y.Z" also
                    // adds "Y", and "X." or a prefix without a dot adds nothing.
                    var blocksForGivenIED = (from fd in blocks where fd.Value.Equals(block) select fd.Key).Select(o => o);
                    lnsOfFDprefix = new List<string>();
                    prefix = string.Empty;
                    foreach (string fd in blocksForGivenIED)
                    {
                        prefix = ConPackUtilitiesRIO.GetPrefix(fd);
                        if (prefix.Contains('.'))
                        {
                            if (!String.IsNullOrEmpty(prefix.Split('.')[1])) lnsOfFDprefix.Add(prefix.Split('.')[1].ToString());
                        }
                    }
                    // A block whose LN class has no rule produces no DataSet entries, and its
                    // FCDAs are not copied anywhere.
                    if (rules.ContainsKey(instLNClass))
                    {
                        foreach (var rule in rules[instLNClass])
                        {
                            string defaultMinValue = string.Empty;
                            string defaultMaxValue = string.Empty;
                            // Each rule of the class is applied in turn, so one block can place
                            // FCDAs into several DataSets. The attributes go through XAttribute
                            // conversions or .Value: a missing MaxModulesPerDS, TypeDataDS,
                            // AllowOtherData or ConfigDS attribute throws and aborts the whole
                            // split through the outer catch, while MinTime and MaxTime are
                            // optional.
                            maxModulesPerDS = (int)rule.Attribute("MaxModulesPerDS");
                            typeDataDSName = rule.Attribute("TypeDataDS").Value;
                            allowOtherData = (bool)rule.Attribute("AllowOtherData");
                            confDSName = rule.Attribute("ConfigDS").Value;
                            if(rule.Attribute("MinTime")!= null) defaultMinValue = rule.Attribute("MinTime").Value;
                            if(rule.Attribute("MaxTime") != null) defaultMaxValue = rule.Attribute("MaxTime").Value;
                            //Check if a new dataset can be created
                            var datasets = from newDS1 in dataSets.Keys where newDS1.Contains(confDSName) select newDS1;
                            newDS = string.Empty;
                            // A new DataSet is numbered one past the count of existing names that
                            // contain ConfigDS as a substring. Example: with ConfigDS "DS_" and
                            // keys DS_1 and DS_2, suffixNumber is 3 and a new set would be DS_3.
                            suffixNumber = datasets.Count() + 1;

                            // Separate below line of code due to StyleCop error "Warning: Parenthesis should not be preceded by a space."
                            var selectDataSetKeys = from ds in xDSAllowOtherData
                                                    where ds.Key.Contains(confDSName) && ds.Value
                                                    select ds.Key;

                            // Looks for an open DataSet of this ConfigDS that was created by a
                            // rule allowing other data. The current rule must also allow other
                            // data, and the DataSet must hold fewer than MaxModulesPerDS modules
                            // unless that limit is Int32.MaxValue. The loop does not stop at a
                            // match, so every qualifying DataSet gets its module count raised and
                            // newDS ends as the last one.
                            foreach (string newDataSetName in selectDataSetKeys)
                            {
                                if (allowOtherData && xDSNoOfModules.ContainsKey(newDataSetName) && ((xDSNoOfModules[newDataSetName] < maxModulesPerDS) || (maxModulesPerDS == Int32.MaxValue)))
                                {
                                    newDS = newDataSetName;
                                    xDSNoOfModules[newDataSetName] = xDSNoOfModules[newDataSetName] + 1;
                                }
                            }

                            // With no shareable DataSet, a new name is made and its module count
                            // starts at one; sets from rules that disallow other data are flagged
                            // false and never picked for sharing. Example: with AllowOtherData
                            // true and MaxModulesPerDS 2, the first two modules share DS_1 and the
                            // third opens DS_2.
                            if (String.IsNullOrEmpty(newDS))
                            {
                                newDS = confDSName + Convert.ToString(suffixNumber);
                                if (allowOtherData) xDSAllowOtherData.Add(newDS, true);
                                else xDSAllowOtherData.Add(newDS, false);
                                xDSNoOfModules.Add(newDS, 1);
                            }

                            // The type data DataSet named by TypeDataDS supplies candidate FCDAs.
                            // valuesReq keeps those whose prefix is one of this block's prefixes
                            // and whose lnInst equals the block's instance number. Both queries
                            // are deferred, so an FCDA lacking prefix or lnInst throws only when
                            // they are enumerated below.
                            valuesSelected
                                = (from ds in typeDataDocument.Descendants(xns + "FCDA")
                                   where ds.Parent.Attribute("name").Value == typeDataDSName
                                   select ds);

                            var valuesReq = from fcda in valuesSelected
                                            where lnsOfFDprefix.Contains(fcda.Attribute("prefix").Value)
                                            && (int)fcda.Attribute("lnInst") == blockInstNo
                                            select fcda;

                            // An existing DataSet of this name gets the FCDAs appended; since they
                            // already have a parent in the type data document, XContainer.Add
                            // inserts copies and leaves that document unchanged.
                            if (dataSets.ContainsKey(newDS))
                            {
                                var ds1 = dataSets[newDS];							
                                foreach (var val1 in valuesReq)
                                {
                                    ds1.Add(val1);
                                }
                            }
                            else
                            {
                                dataSetElement = new XElement(xns + "DataSet", new XAttribute("name", newDS));

                                int bdsCount = (from x in dataSets where x.Key.Contains("BinaryDs_") select x).Count();
                                // Health FCDAs (lnClass LPHD or LLN0) are captured once, while the
                                // very first DataSet is being built, and only from the TypeDataDS
                                // of the rule building it.
                                if (dataSets.Count == 0 && healthElements == null)
                                {
                                    healthElements = (from fcdaEntry in valuesSelected
                                                     where fcdaEntry.Attribute("lnClass").Value.Equals("LPHD")
                                                     || fcdaEntry.Attribute("lnClass").Value.Equals("LLN0")
                                                     select fcdaEntry).ToList();
                                }

                                // Health entries go in only when the new name contains BinaryDs_
                                // and no earlier key does, and only if that name equals BinaryDs_1
                                // ignoring case.
                                if (newDS.Contains("BinaryDs_") && bdsCount == 0 && healthElements != null)
                                {
                                    if (newDS.Equals("BinaryDs_1", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        foreach (XElement healthElement in healthElements)
                                        {
                                            dataSetElement.Add(healthElement);
                                        }
                                    }
                                }

                                // The block's own FCDAs follow, so any health entries stay at the
                                // head of the DataSet.
                                foreach (var val in valuesReq)
                                {
                                    dataSetElement.Add(val);
                                }

                                dataSets.Add(newDS, dataSetElement);
                            }

                            // Timings are kept per DataSet, not per block: the first rule with a
                            // MinTime or MaxTime landing in a DataSet fixes its [min, max] pair,
                            // with an empty string for a value not given.
                            if (!String.IsNullOrEmpty(newDS))
                            {
                                if (!String.IsNullOrEmpty(defaultMinValue) || !String.IsNullOrEmpty(defaultMaxValue))
                                {
                                    if (!fbMinMaxTimings.ContainsKey(newDS)) fbMinMaxTimings.Add(newDS, new List<string> { defaultMinValue, defaultMaxValue });
                                }
                            }
                        }
                    }

                    if (instLNClass.Equals("LD0.PWRRDIR"))
                        ldConPwrCount++;
                }

                // If no rule created BinaryDs_1, it is made here and holds only the health FCDAs
                // captured above.
                if (!dataSets.Keys.Contains("BinaryDs_1"))
                {
                    dataSetElement = new XElement(xns + "DataSet", new XAttribute("name", "BinaryDs_1"));
                    foreach(var val in healthElements)
                    {
                        dataSetElement.Add(val); 
                    }
                    dataSets.Add("BinaryDs_1", dataSetElement);
                }

                deviceFileDocument = XDocument.Load(deviceFileLocation);
                // Default timings are stored on nso in the RIO_CONF partition, with the property
                // spec created on first use; when no rule gave a timing, any earlier stored value
                // is left as it is.
                if(fbMinMaxTimings != null && fbMinMaxTimings.Count > 0)
                {
                    string partitionId = RIOCONF;
                    if (!nso.Dso.HasProperty("DefaultDataSets", partitionId))
                    {
                        nso.Dso.CreatePropertySpec(new PropertySpec("DefaultDataSets", typeof(Dictionary<string, List<String>>)), partitionId);
                    }

                    nso.Dso.SetPropertyValue("DefaultDataSets", partitionId, fbMinMaxTimings);
                }

                // Only IEDs whose name attribute equals iedName are changed; if none matches,
                // nothing is removed or inserted but the file is still saved.
                IEnumerable<XElement> devices = (from ied in deviceFileDocument.Descendants(xns + "IED")
                                                 where ied.Attribute("name").Value.Equals(iedName)
                                                 select ied);

                var deviceDataSetElements = devices.Descendants(xns + "DataSet");
                // All existing DataSet elements of the matched IEDs are removed first, so DataSets
                // from earlier runs that are not regenerated here are gone after the save.
                deviceDataSetElements.Remove();
                // Health DOIs directly under an LN0 are the insertion points; ToArray takes the
                // DOIs before the tree is changed.
                var healthElementsInDevice = from elem in devices.Descendants(xns + "DOI").ToArray()
                                             where elem.Attribute("name").Value.Equals("Health") && elem.Parent.Name.Equals(xns + "LN0")
                                             select elem;
                // Every DataSet goes just before each such Health DOI, in dictionary order; with
                // more than one Health DOI the later insertions add copies, because LINQ to XML
                // clones content that already has a parent.
                foreach (var health in healthElementsInDevice)
                {
                    if (dataSets.Count > 0)
                    {
                        foreach (var datasetElem in dataSets.Values)
                        {
                            // Separate below line of code due to StyleCop error "Warning: Parenthesis should not be preceded by a space."
                            if (healthElementsInDevice.Contains(datasetElem)) continue;
                            health.AddBeforeSelf(datasetElem);
                        }
                    }                    
                }

                // The generated names, BinaryDs_1 included, are stored in GOOSEDataSets, which
                // GetUserDefinedDatasets uses to exclude these DataSets.
                if (!nso.Dso.HasProperty("GOOSEDataSets"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("GOOSEDataSets", typeof(List<String>)));
                }

                nso.Dso.SetPropertyValue("GOOSEDataSets", dataSets.Keys.ToList());

                // Overwrites the device file in place; reached only if every earlier step
                // succeeded.
                deviceFileDocument.Save(deviceFileLocation);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Failed splitting datasets" + e.Message, Category.error);
            }
            finally
            {
                typeDataDocument = null;
                deviceFileDocument = null;
            }
        }
        /// <summary>
        /// Variant of the method above that fills the caller's newDataSets dictionary in place, so
        /// DataSets already in it count toward naming and can receive more FCDAs. It does not
        /// reorder blocks by ModulesPosInformation; instead it may limit work to blocks absent from
        /// ModulesPrevPosInformation, adds BinaryDs_1 only when IsICMPerformed reads "false", and
        /// caps how many DataSets are inserted. newDataSets keeps whatever was added even if a
        /// later step throws.
        /// </summary>
        public void SplitDataSets(IPCMNavigatorStructureObject nso, Dictionary<string, string> blocks, string typeDataFilePath, string deviceFileLocation, string iedName, Dictionary<string, XElement> newDataSets) 
        {
            string configurationFile = string.Empty;
            string modulesVersion = string.Empty;
            Dictionary<string, IEnumerable<XElement>> rules = new Dictionary<string, IEnumerable<XElement>>();
            
            IEnumerable<XElement> valuesSelected = null;
            XDocument typeDataDocument = null;
            XDocument deviceFileDocument = null;
            XNamespace xns = null;

            string typeDataDSName = string.Empty;
            int maxModulesPerDS = 0;
            string confDSName = string.Empty;
            bool allowOtherData = false;
            int suffixNumber = 1;
            XElement dataSetElement = null;
            string newDS = string.Empty;
            List<string> fbs = null;
            int blockInstNo = 0;
            string instLNClass = string.Empty;
            List<string> lnsOfFDprefix = new List<string>();
            string prefix = string.Empty;
            Dictionary<string, bool> xDSAllowOtherData = new Dictionary<string, bool>();
            Dictionary<string, int> xDSNoOfModules = new Dictionary<string, int>();
            IEnumerable<XElement> healthElements = null;
            const string RIOCONF = "RIO_CONF";

            try
            {
                configurationFile = Path.Combine(new FileInfo(ConPackUtilitiesRIO.GetConfigurationFilePath(nso)).DirectoryName, "DataSetRules.xml");

                if (nso.Dso.HasProperty("currentIEDVersion"))
                {
                    modulesVersion = nso.Dso.GetPropertyValue("currentIEDVersion").ToString();
                }

                rules = GetRules(configurationFile, out dataSetElement);

                typeDataDocument = XDocument.Load(typeDataFilePath);
                xns = (XNamespace)typeDataDocument.Root.Name.NamespaceName;

                fbs = new List<string>(blocks.Values.Distinct());

                string isICMPerformed = string.Empty;
                // Filtering applies only when both properties exist, ICMConPackVersion parses to
                // exactly version 1.2, and IsICMPerformed's text is "true" (case-sensitive); a
                // string Version.Parse rejects throws and aborts the split through the outer
                // catch.
                if (nso.Dso.HasProperty("IsICMPerformed") && nso.Dso.HasProperty("ICMConPackVersion"))
                {
                    if (Version.Parse(nso.Dso.GetPropertyValue("ICMConPackVersion").ToString()) == new Version(1, 2))
                    {
                        isICMPerformed = nso.Dso.GetPropertyValue("IsICMPerformed").ToString();
                        if(isICMPerformed.Equals("true"))
                        {
                            if (nso.Dso.HasProperty("ModulesPrevPosInformation"))
                            {
                                Dictionary<string, Int32> modulePrevPosSeq = new Dictionary<string, Int32>();
                                modulePrevPosSeq = new Dictionary<string, Int32>((Dictionary<string, Int32>)nso.Dso.GetPropertyValue("ModulesPrevPosInformation"));
                                var matchedFbs = fbs.Intersect(modulePrevPosSeq.Keys);
                                var missingFbs = fbs.Except(matchedFbs);
                                // Keeps only blocks missing from ModulesPrevPosInformation.
                                // Example: fbs [A1, B1, C1] with stored keys A1 and B1 leaves
                                // [C1], so only C1 gets DataSets.
                                fbs = missingFbs.ToList();                         
                            }
                        }
                    }
                }

                int ldConPwrCount = 0;//refer to JIRA-68683 for LD0.CONPWR alloc
                Dictionary<string, List<string>> fbMinMaxTimings = new Dictionary<string, List<string>>();
                foreach (string block in fbs)
                {
                    blockInstNo = ConPackUtilitiesRIO.GetFbInstNo(block);
                    instLNClass = block.Substring(0, block.Length - Convert.ToString(blockInstNo).Length);

                    if (instLNClass.Equals("LD0.PWRRDIR") && ldConPwrCount == 2)
                        continue;

                    var blocksForGivenIED = (from fd in blocks where fd.Value.Equals(block) select fd.Key).Select(o => o);
                    lnsOfFDprefix = new List<string>();
                    prefix = string.Empty;
                    foreach (string fd in blocksForGivenIED)
                    {
                        prefix = ConPackUtilitiesRIO.GetPrefix(fd);
                        if (prefix.Contains('.'))
                        {
                            if (!String.IsNullOrEmpty(prefix.Split('.')[1])) lnsOfFDprefix.Add(prefix.Split('.')[1].ToString());
                        }
                    }
                    if (rules.ContainsKey(instLNClass))
                    {
                        foreach (var rule in rules[instLNClass])
                        {
                            string defaultMinValue = string.Empty;
                            string defaultMaxValue = string.Empty;
                            maxModulesPerDS = (int)rule.Attribute("MaxModulesPerDS");
                            typeDataDSName = rule.Attribute("TypeDataDS").Value;
                            allowOtherData = (bool)rule.Attribute("AllowOtherData");
                            confDSName = rule.Attribute("ConfigDS").Value;

                            if (rule.Attribute("MinTime") != null) defaultMinValue = rule.Attribute("MinTime").Value;
                            if (rule.Attribute("MaxTime") != null) defaultMaxValue = rule.Attribute("MaxTime").Value;



                            //Check if a new dataset can be created
                            var datasets = from newDS1 in newDataSets.Keys where newDS1.Contains(confDSName) select newDS1;
                            newDS = string.Empty;
                            // Naming counts keys already in newDataSets, including caller-supplied
                            // ones. Example: if the caller passes DS_1, the first new DataSet for
                            // ConfigDS "DS_" is DS_2. xDSAllowOtherData starts empty, so
                            // caller-supplied sets are never picked for sharing; they get FCDAs
                            // only when a generated name equals theirs.
                            suffixNumber = datasets.Count() + 1;

                            // Separate below line of code due to StyleCop error "Warning: Parenthesis should not be preceded by a space."
                            var selectDataSetKeys = from ds in xDSAllowOtherData
                                                    where ds.Key.Contains(confDSName) && ds.Value
                                                    select ds.Key;

                            foreach (string newDataSetName in selectDataSetKeys)
                            {
                                if (allowOtherData && xDSNoOfModules.ContainsKey(newDataSetName) && ((xDSNoOfModules[newDataSetName] < maxModulesPerDS) || (maxModulesPerDS == Int32.MaxValue)))
                                {
                                    newDS = newDataSetName;
                                    xDSNoOfModules[newDataSetName] = xDSNoOfModules[newDataSetName] + 1;
                                }
                            }

                            if (String.IsNullOrEmpty(newDS))
                            {
                                newDS = confDSName + Convert.ToString(suffixNumber);
                                if (allowOtherData) xDSAllowOtherData.Add(newDS, true);
                                else xDSAllowOtherData.Add(newDS, false);
                                xDSNoOfModules.Add(newDS, 1);
                            }

                            valuesSelected
                                = (from ds in typeDataDocument.Descendants(xns + "FCDA")
                                   where ds.Parent.Attribute("name").Value == typeDataDSName
                                   select ds);

                            var valuesReq = from fcda in valuesSelected
                                            where lnsOfFDprefix.Contains(fcda.Attribute("prefix").Value)
                                            && (int)fcda.Attribute("lnInst") == blockInstNo
                                            select fcda;

                            // A name already in newDataSets, whether made earlier in this loop or
                            // passed in, gets copies of the FCDAs appended.
                            if (newDataSets.ContainsKey(newDS))
                            {
                                var ds1 = newDataSets[newDS];
                                foreach (var val1 in valuesReq)
                                {
                                    ds1.Add(val1);
                                }
                            }
                            else
                            {
                                dataSetElement = new XElement(xns + "DataSet", new XAttribute("name", newDS));

                                int bdsCount = (from x in newDataSets where x.Key.Contains("BinaryDs_") select x).Count();
                                // Capture needs newDataSets to be empty at this point, so when the
                                // caller passes a non-empty dictionary no health FCDAs are
                                // captured.
                                if (newDataSets.Count == 0 && healthElements == null)
                                {
                                    healthElements = (from fcdaEntry in valuesSelected
                                                     where fcdaEntry.Attribute("lnClass").Value.Equals("LPHD")
                                                     || fcdaEntry.Attribute("lnClass").Value.Equals("LLN0")
                                                     select fcdaEntry).ToList();
                                }

                                if (newDS.Contains("BinaryDs_") && bdsCount == 0 && healthElements != null)
                                {
                                    if (newDS.Equals("BinaryDs_1", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        foreach (XElement healthElement in healthElements)
                                        {
                                            dataSetElement.Add(healthElement);
                                        }
                                    }
                                }

                                foreach (var val in valuesReq)
                                {
                                    dataSetElement.Add(val);
                                }

                                newDataSets.Add(newDS, dataSetElement);
                            }

                            if (!String.IsNullOrEmpty(newDS))
                            {
                                if (!String.IsNullOrEmpty(defaultMinValue) || !String.IsNullOrEmpty(defaultMaxValue))
                                {
                                    if(!fbMinMaxTimings.ContainsKey(newDS)) fbMinMaxTimings.Add(newDS, new List<string> { defaultMinValue, defaultMaxValue });
                                }
                            }
                        }
                    }

                    if (instLNClass.Equals("LD0.PWRRDIR"))
                        ldConPwrCount++;
                }

                // The BinaryDs_1 fallback runs only when IsICMPerformed was read and equals
                // "false"; if the property was missing, not read because the version differed, or
                // held other text, no fallback is added.
                if(isICMPerformed.Equals("false"))
                {
                    if (!newDataSets.Keys.Contains("BinaryDs_1"))
                    {
                		dataSetElement = new XElement(xns + "DataSet", new XAttribute("name", "BinaryDs_1"));
                		foreach(var val in healthElements)
                		{
                    		dataSetElement.Add(val); 
                		}
                		newDataSets.Add("BinaryDs_1", dataSetElement);
            		}
                }

                deviceFileDocument = XDocument.Load(deviceFileLocation);
                if(fbMinMaxTimings != null && fbMinMaxTimings.Count > 0)
                {
                    string partitionId = RIOCONF;
                    if (!nso.Dso.HasProperty("DefaultDataSets", partitionId))
                    {
                        nso.Dso.CreatePropertySpec(new PropertySpec("DefaultDataSets", typeof(Dictionary<string, List<String>>)), partitionId);
                    }

                    nso.Dso.SetPropertyValue("DefaultDataSets", partitionId, fbMinMaxTimings);
                }

                IEnumerable<XElement> devices = (from ied in deviceFileDocument.Descendants(xns + "IED")
                                                 where ied.Attribute("name").Value.Equals(iedName)
                                                 select ied);

                var deviceDataSetElements = devices.Descendants(xns + "DataSet");
                deviceDataSetElements.Remove();
                var healthElementsInDevice = from elem in devices.Descendants(xns + "DOI").ToArray()
                                             where elem.Attribute("name").Value.Equals("Health") && elem.Parent.Name.Equals(xns + "LN0")
                                             select elem;
                // One counter serves all Health DOIs and drops for each DataSet visited, whether
                // inserted or not. Example: with nine DataSets and one Health DOI, the first seven
                // in dictionary order are inserted and the last two are reported in a log message.
                // With several Health DOIs the remaining count carries over to the next one.
                int critDataSetsCount = MAX_DATASETS_ALLOWED;
                foreach (var health in healthElementsInDevice)
                {
                    if (newDataSets.Count > 0)
                    {
                        foreach (var datasetElem in newDataSets.Values)
                        {
                            //JIRA-71521 : To rearrange datasets so as to have the critical datasets at top
                            if (!healthElementsInDevice.Contains(datasetElem) && !(critDataSetsCount < 1)) health.AddBeforeSelf(datasetElem);
                            else new PCMToolMessage($"{Dyn_ConPackUtilities.UnableToAddDefaultDataset} "+"'"+ datasetElem.Attribute("name").Value + "'", Category.log);
                            critDataSetsCount--;
                        }
                    }
                }

                if (!nso.Dso.HasProperty("GOOSEDataSets"))
                {
                    nso.Dso.CreatePropertySpec(new PropertySpec("GOOSEDataSets", typeof(List<String>)));
                }

                // GOOSEDataSets gets every key in newDataSets, including caller-supplied names and
                // those logged instead of inserted.
                nso.Dso.SetPropertyValue("GOOSEDataSets", newDataSets.Keys.ToList());

                deviceFileDocument.Save(deviceFileLocation);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Failed splitting datasets" + e.Message, Category.error);
            }
            finally
            {
                typeDataDocument = null;
                deviceFileDocument = null;
            }
        }

        /// <summary>
        /// Counts DataSet elements under the IED named by the SCLTechnicalKey property in the SCD
        /// file; if several IEDs share that name their DataSets are summed. On failure the error is
        /// reported and 0 is returned.
        /// </summary>
        public int GetDataSetCountFrmSCDFile(IPCMNavigatorStructureObject nso, string scdFilePath)
        {
            XDocument scdFileDocument = null;
            XNamespace xns = null;
            string iedName = string.Empty;

            try
            {
                scdFileDocument = XDocument.Load(scdFilePath);
                xns = scdFileDocument.Root.Name.NamespaceName;
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    iedName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }

                var devices = (from ied in scdFileDocument.Descendants(xns + "IED")
                               where ied.Attribute("name").Value.Equals(iedName)
                               select ied);
                int dataSetCount = devices.Descendants(xns + "DataSet").Count();
                return dataSetCount;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Failed to get number of datasets in the configuration file. " + e.Message, Category.error);
            }
            finally
            {
                scdFileDocument = null;
                xns = null;
            }
            return 0;
        }
        /// <summary>
        /// Gets the user defined datasets.
        /// Skips the default datasets which are created by CPA.
        /// Returns the User Defined Datasets which are in the node as a element
        /// </summary>
        /// <param name="nso">The nso.</param>
        /// <param name="scdFilePath">The SCD File Path.</param>
        /// <returns></returns>
        public Dictionary<string, XElement> GetUserDefinedDatasets(IPCMNavigatorStructureObject nso, string scdFilePath)
        {
            // Returns the DataSets under the IED named by SCLTechnicalKey whose names are not in
            // the stored GOOSEDataSets list, keyed by name. Without a GOOSEDataSets property,
            // every DataSet counts as user-defined. On any failure, including a property holding
            // another type, it reports an error and returns null, so callers must handle null as
            // well as an empty result.
            XDocument scdFileDocument = null;
            XNamespace xns = null;
            string iedName = string.Empty;
            Dictionary<string, XElement> userDefinedDataSets = new Dictionary<string, XElement>();
            List<string> gooseDataSets = new List<string>();

            try
            {
                scdFileDocument = XDocument.Load(scdFilePath);
                xns = scdFileDocument.Root.Name.NamespaceName;
                if (nso.Dso.HasProperty("SCLTechnicalKey"))
                {
                    iedName = nso.Dso.GetPropertyValue("SCLTechnicalKey").ToString();
                }
                if (nso.Dso.HasProperty("GOOSEDataSets"))
                {
                    gooseDataSets = (List<string>)nso.Dso.GetPropertyValue("GOOSEDataSets");
                }

                // Separate below line of code due to StyleCop error "Warning: Parenthesis should not be preceded by a space."
                var devices = (from ied in scdFileDocument.Descendants(xns + "IED")
                               where ied.Attribute("name").Value.Equals(iedName)
                               select ied);

                var dataSetElements = devices.Descendants(xns + "DataSet");

                foreach (XElement dataSet in dataSetElements)
                {
                    if (!gooseDataSets.Contains(Convert.ToString(dataSet.Attribute("name").Value)))
                    {
                        // A repeated name keeps the first DataSet in document order; the returned
                        // elements stay attached to the loaded SCD document.
                        if (!userDefinedDataSets.ContainsKey(Convert.ToString(dataSet.Attribute("name").Value)))
                            userDefinedDataSets.Add(Convert.ToString(dataSet.Attribute("name").Value), dataSet);
                    }
                }

                return userDefinedDataSets;
            }
            catch (Exception e)
            {
                new PCMToolMessage($"Failed to get the user defined datasets from the configuration file. {e.Message}", Category.error);
            }
            finally
            {
                scdFileDocument = null;
                xns = null;
            }
            return null;
        }
    }
}
