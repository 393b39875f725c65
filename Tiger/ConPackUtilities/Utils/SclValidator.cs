/*
 * Checks whether the IEC 61850 logical nodes that the PCM configuration ties to application
 * function blocks and hardware modules actually appear in the CID file exported for the IED.
 * SclMissingLnInstances exports the CID to a temporary file, passes it to CdsInSyncWithSclds on a
 * separate validator built from the same navigator object, and then deletes the file.
 * CdsInSyncWithSclds gathers block and hardware keys from the configuration data server and reads
 * the LN/FD mappings. It leaves out LNs whose data model edition differs from the configured one
 * and runs an XPath query for each remaining LN. Block names with unmatched LNs are collected into
 * one message, and a non-empty message means something is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    public class SclValidator
    {
        /// <summary>
        /// Default namespace of SCL documents; it is bound to the prefix "local" below so the XPath
        /// queries can address elements in it.
        /// </summary>
        private const string XmlNsNameSpace = "http://www.iec.ch/61850/2003/SCL";

        #region Private properties
        private readonly PCMInterfaces.IPCMNavigatorStructureObject _nso;
        private readonly PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer _cds;
        /// <summary>
        /// Static, so it is shared by every instance; it is null until CdsInSyncWithSclds rebuilds
        /// it, and FilterOutLn reads it.
        /// </summary>
        private static Dictionary<string, string> _lnDataModelFilter;
        #endregion

        /// <summary>
        /// Returns an empty string when every checked LN is found. Otherwise it returns a header
        /// text followed by one block name per missing LN, so a block with two missing LNs is
        /// listed twice. Failures inside the try are logged and rethrown.
        /// </summary>
        private string CdsInSyncWithSclds(string cidFile)
        {
            var ied = _cds.GetRootIEDObject(_nso);
            var result = String.Empty;
            try
            {
                // Load the cid file
                var xdoc = XDocument.Load(cidFile);
                if (xdoc.Root == null)
                    throw new Exception();

                // Create a namespace for the xpath search of LN items later
                // AddNamespace() will throw exception if the NameSpace does not have a NameTable object
                var xr = xdoc.CreateReader();
                // The reader's name table backs the namespace manager, so the "local" prefix
                // resolves in the queries below.
                if(xr.NameTable == null)
                    throw new Exception();

                var nsManager = new System.Xml.XmlNamespaceManager(xr.NameTable);

                // Typical created cid file
                // <?xml version="1.0" encoding="utf-8"?>
                // <SCL xmlns="http://www.iec.ch/61850/2003/SCL"
                nsManager.AddNamespace("local", XmlNsNameSpace);

                // Get the FunctionsBlocks
                var fbs = GetFunctionsAndHardwaresWith61850ProfileFromCds(ied);

                // Get the LN/FD mappings
                var lnFdMappings = ConPackUtilities.GetLNFDMappingsFromPDS(_nso);

                   // Filter lns based on the items seen in dataType="AD_modules.xml" for each ln in SCL
                   _lnDataModelFilter = CreateLnDataModelFilter(_nso);

                // For each function block being a function with hardwareWith61850Profile=true, check if any of 
                // the full LN names being associated with it, exist in the cid file
                foreach (var fb in fbs)
                {
                    // Get only the LNs
                    var lnNameFdKeyList = GetAssociatedLNsForFd(fb.Key, lnFdMappings);
                    // The list comes from ToList, so removing matched entries from lnFdMappings
                    // inside this loop does not disturb the iteration.
                    foreach (var lnNameAndFd in lnNameFdKeyList)
                    {
                        // Expected form is "LDevice.LNname", e.g. "LD0.abcLLLN1" gives inst "LD0"
                        // and LN "abcLLLN1". A name with no dot throws here and ends in the catch,
                        // and parts after the second are ignored.
                        var tokens = lnNameAndFd.Split('.');
                        var lDeviceInst = tokens[0];
                        var lnInst = tokens[1];

                        // Check for "standard" LN first
                        // /SCL/IED/AccessPoint/Server/LDevice[@inst = 'LDX']/LN[concat(@prefix,@lnClass,@inst) = 'abcLLLN1']
                        string xpathLn = "/local:SCL/local:IED/local:AccessPoint/local:Server/local:LDevice[@inst = '" +
                                         lDeviceInst + "']/local:LN[concat(@prefix,@lnClass,@inst) = '" + lnInst + "']";
                        // A full LN name is prefix+lnClass+inst, so prefix "abc", class "LLLN" and
                        // inst "1" match "abcLLLN1".
                        var ldevLn = xdoc.Root.XPathSelectElement(xpathLn, nsManager);
                        if (ldevLn != null)
                        {
                            lnFdMappings.Remove(lnNameAndFd);
                        }
                        else
                        {
                            // Check for LN/LN0
                            xpathLn = "/local:SCL/local:IED/local:AccessPoint/local:Server/local:LDevice[@inst = '" +
                                      lDeviceInst + "']/local:LN0[concat(@lnClass,@inst) = '" + lnInst + "']";
                            // Fallback for LN0 elements, where only lnClass and inst are
                            // concatenated.
                            var ldevLn0 = xdoc.Root.XPathSelectElement(xpathLn, nsManager);
                            if (ldevLn0 == null)
                            {
                                // missing LN 
                                result += String.IsNullOrEmpty(result)
                                    ? string.Format("{0}\n\n{1}",
                                        Dyn_ConPackUtilities.LnsMissing_Msg, fb.Value)
                                    : string.Format("\n{0}", fb.Value);
                            }
                            else
                                lnFdMappings.Remove(lnNameAndFd);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller sees the failure too.
                new PCMToolMessage(string.Format("SCL validation failed to check for missing LNs: {0}", e), Category.Error);
                throw;
            }

            return result;
        }

        // Returns every HW in the IED including FBs that are in
        // Housing but not in the IED application view e.g. AD_Module_0.REOS
        private static Dictionary<string, PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule> GetHWsFromHousing(PCMInterfaces.CDSInterfaces.InstanceData.IHousing house)
        {
            var result = new Dictionary<string, PCMInterfaces.CDSInterfaces.InstanceData.IHardwareModule>();

            // A null housing or a null module list is reported and yields an empty dictionary.
            if (house == null)
            {
                new PCMToolMessage("IED did not have housing!!", Category.Error);
            }
            else if (house.HardwareModules == null)
            {
                new PCMToolMessage("IED did not have hardware modules!!", Category.Error);
            }
            else
            {
                foreach (var hw in house.HardwareModules)
                {
                    // The first module of a type is keyed by its type name, and a second one by
                    // type name plus slot. For example, type "X" in slots "A" then "B" gives keys
                    // "X" and "XB". A module whose combined key is also taken is reported and
                    // skipped.
                    if (!result.ContainsKey(hw.GetTypeDescriptor().InternalTypeName))
                        result.Add(hw.GetTypeDescriptor().InternalTypeName, hw);
                    else if (!result.ContainsKey(hw.GetTypeDescriptor().InternalTypeName + hw.SlotIdentifier))
                        result.Add(hw.GetTypeDescriptor().InternalTypeName + hw.SlotIdentifier, hw);
                    else
                        new PCMToolMessage("Same HW was in housing twice!!", Category.Error);
                }
            }
            return result;
        }
        private static Dictionary<string, string> GetFunctionsAndHardwaresWith61850ProfileFromCds(
            PCMInterfaces.CDSInterfaces.InstanceData.IIED ied)
        {
            // Keys are matched against the FD values of the LN/FD mapping. The values are the
            // instance names that appear in the missing-LN message.
            var result =
                GetHWsFromHousing(ied.Housing)
                    .ToDictionary(hw => hw.Key, hw => hw.Value.Name);

            // Only the first application is scanned; an IED with no applications throws here.
            foreach (var task in ied.Applications[0].Tasks)
            {
                foreach (var pou in task.POUs)
                {
                    foreach (var fb in pou.FunctionBlocks)
                    {
                        // System functions and blocks whose logic type is not Application are
                        // never checked.
                        if (fb.GetTypeDescriptor().IsSystemFunction ||
                            fb.GetTypeDescriptor().LogicType != PCMInterfaces.CDSInterfaces.TypeData.LogicType.Application)
                        {
                            continue;
                        }

                        // _PROFILE_PARAMETER is gone. The decision is now
                        // based just on whether the type is qualified with a basetype path
                        if (fb.GetTypeDescriptor().InternalTypeName.Contains("."))
                        {
                            // The first block of each type name wins, and a hardware entry already
                            // holding that key keeps its hardware name.
                            if (!result.ContainsKey(fb.GetTypeDescriptor().InternalTypeName))
                                result.Add(fb.GetTypeDescriptor().InternalTypeName, fb.Name);
                        }
                    }
                }
            }
            return result;
        }
        private static List<string> GetAssociatedLNsForFd(string fbKey, Dictionary<string, string> lnFdMapping)
        {
            // Picks the mapping keys whose FD value equals fbKey and that the data model filter
            // does not exclude.
            return lnFdMapping.Where(lnFd => (lnFd.Value == fbKey) && (!FilterOutLn(lnFd.Key)))
                .Select(lnFd => lnFd.Key)
                .ToList();
        }
        private static bool FilterOutLn(string ln)
        {
            // Relies on CreateLnDataModelFilter having been assigned first; before that the field
            // is null.
            return _lnDataModelFilter.ContainsKey(ln);
        }
        private static Dictionary<string, string> CreateLnDataModelFilter(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            var result = new Dictionary<string, string>();
            // Edition 2 maps to "2007", any other edition to "2003", matching the dataModel
            // strings in the AD modules file.
            var sclEdition = SclEditionAsString(nso.GetSclEdition(SclEdition.Of.PCM));
            try
            {
                // Load the package
                var adFileName = ConPackUtilities.GetADModulesFilePath(nso);
                var xdoc = XDocument.Load(adFileName);

                // This throw lands in the catch below and yields an empty filter, so no LN is
                // excluded.
                if (xdoc.Root == null)
                    throw new Exception();

                // Get all the LN items
                var lnItems = from lnItem in xdoc.Root.Descendants("LN") select lnItem;

                // Filter for just name and dataModel then strip away the name and keep just the dataModel
                // and create the dictionary for later look-ups. Only add ln items which have different SCL edition that 
                // AD_modules file has to configured one.
                result = (from lnItem in lnItems
                          where (null != lnItem.Attribute("name"))
                          where (null != lnItem.Attribute("dataModel"))
                          where !sclEdition.Equals(lnItem.Attribute("dataModel").Value)
                          select new 
                                 {
                                     // For example, with Edition 2 configured ("2007"), an LN with
                                     // dataModel "2003" enters the filter and is not checked,
                                     // while a "2007" LN stays checked.
                                     ln = lnItem,
                                     name = lnItem.Attribute("name").Value
                                 }
                            into b
                            select new
                                   {
                                       b,
                                       dataModel = b.ln.Attribute("dataModel").Value
                                   }
                            into c
                            select new
                                   {
                                       // The chained projections reduce to name→dataModel pairs. A
                                       // repeated name makes ToDictionary throw, which lands in
                                       // the catch and leaves result empty.
                                       name = c.b.name, 
                                       dataModel = c.dataModel
                                   })
                                   .ToDictionary(ln => ln.name, ln => ln.dataModel);
            }
            catch (Exception e)
            {
                // Logged but not rethrown, so the check goes on without filtering.
                new PCMToolMessage(string.Format("CreateLnDataModelFilter failed: {0}", e), Category.Error);
            }
            return result;
        }
        private static String SclEditionAsString(SclEdition.Scl61850Editions sclEdition)
        {
            return sclEdition.Equals(SclEdition.Scl61850Editions.Edition2) ? "2007" : "2003";
        }
        public SclValidator(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            _nso = nso;
            // The `as` cast yields null if the service is not a configuration data server.
            // CdsInSyncWithSclds would then fail at its first line, which is outside its own try.
            _cds = _nso.Kernel.GetServiceTool("ConfigurationDataServer") as PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer;
        }
        /// <summary>
        /// Returns true when at least one LN is missing. It works on the nso argument rather than
        /// the instance's own fields.
        /// </summary>
        public bool SclMissingLnInstances(PCMInterfaces.IPCMNavigatorStructureObject nso, out string msgMissingLnInstances)
        {
            msgMissingLnInstances = String.Empty;
            try
            {
                // Export the cid file
                // This MUST be the cid-file, otherwise SCL validation only validates each ied instance in PCM and NOT
                // the generated SCL configuration
                var cidFile = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.GetADFilePath(nso) + ".cid";

                // The export goes to the AD file path with ".cid" appended, which is the file
                // checked and later deleted.
                DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities.ExportCIDFileFromPCM(nso, cidFile, false, false);

                // Load the cid file
                var xdoc = XDocument.Load(cidFile);
                // If the exported file has no root, no check runs, the message stays empty and the
                // result is false.
                if (xdoc.Root != null)
                {
                    var sv = new SclValidator(nso);
                    msgMissingLnInstances = sv.CdsInSyncWithSclds(cidFile);
                }
                // Removes the temporary CID file; this step is skipped when an exception occurs
                // above.
                if (System.IO.File.Exists(cidFile))
                {
                    System.IO.File.Delete(cidFile);
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown, so any out message set before the failure is not returned
                // as a result.
                new PCMToolMessage(string.Format("LnInstancesMissing check failed: {0}", e), Category.Error);
                throw;
            }

            return !string.IsNullOrEmpty(msgMissingLnInstances);
        }
    }
}
