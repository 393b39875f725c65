/*
 * Builds the Modbus report's module list from a type-data XML file and the device's module
 * positions, while concrete reports supply SaveReport to format and write it. GenerateModules
 * walks the positions in the given order and matches each one to Module elements. It takes the
 * register table from each element's parent, then filters its Signal elements by instance number,
 * device version, SCL edition, triplex position and hidden-module lists. GetInstanceNumber and
 * GetFunctionInstance decide which instNo values are read for a module. Any exception while
 * building stops the walk, and the modules gathered so far are returned.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.Extensions;
using System.Text.RegularExpressions;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    internal abstract class MBSReportBase : IMBSReport
    {
        public abstract bool SaveReport(IPCMNavigatorStructureObject nso, string fileName, string typeDataFile);

        /// <summary>
        /// Returns one MBSModule per matching Module element per position, so a position key that
        /// contains the names of several Module elements yields several entries under the same
        /// name.
        /// </summary>
        public List<IMBSModule> GenerateModules(IOrderedEnumerable<KeyValuePair<string, int>> sortedModulePositions, IPCMNavigatorStructureObject nso,
            string typeDataFile)
        {
            var modules = new List<IMBSModule>();
            var iedVersion = ConPackUtilitiesRIO.GetIEDVersion(nso);
            // Signals with an edition attribute are kept only when it equals this string, so the
            // attribute values must be spelled exactly ED1 or ED2.
            var iedEdetion = nso.IsSclEdition2(SclEdition.Of.IED) ? "ED2" : "ED1";

            try
            {
                var doc = XDocument.Load(typeDataFile);
                // Number of PSM positions; it is added to a signal's position attribute below to
                // find the slot that signal needs.
                int psmCount = sortedModulePositions.Count(module => module.Key.Contains("PSM"));

                // Stays null when the device has no such property; only PWRRDIR keys consult it,
                // and they fall back to the key itself when it holds no entry.
                Dictionary<string, Tuple<string, int>> dualDirModules = null;
                if (nso.Dso.HasProperty("SimModulesInformation"))
                {
                    dualDirModules = (Dictionary<string, Tuple<string, int>>)nso.Dso.GetPropertyValue("SimModulesInformation");
                }

                foreach (var item in sortedModulePositions)
                {
                    var position = item;
                    // A Module element matches when the position key contains its name attribute
                    // as a substring; elements without a name are ignored.
                    var filteredModules = from module in doc.Descendants("Module")
                                          let attribute = module.Attribute("name")
                                          where attribute != null && position.Key.Contains(attribute.Value)
                                          select module;
                    
                    foreach (var module in filteredModules)
                    {
                        var newitem = new MBSModule { Name = ConPackUtilitiesRIO.GetModifiedModuleName(position.Key, nso) };

                        var descAttribute = module.Attribute("desc");
                        newitem.Desc = descAttribute != null ? descAttribute.Value : string.Empty;

                        // Stays 0 without an AssociatedFD value; with the attribute present but
                        // empty, the loop below reads no instances and the module is added without
                        // mappings.
                        int fdCount = 0;

                        var associatedFDAttribute = module.Attribute("AssociatedFD");
                        if (associatedFDAttribute != null && !string.IsNullOrEmpty(associatedFDAttribute.Value))
                        {
                            fdCount = GetFunctionInstance(nso, associatedFDAttribute.Value);
                        }

                        // Any other parent element leaves RegisterType unassigned here, and
                        // SaveReport only prints the four listed tables.
                        switch (module.Parent.Name.LocalName)
                        {
                            case "MBS0xMappings":
                                newitem.RegisterType = MBSRegisters.MBS0X;
                                break;
                            case "MBS1xMappings":
                                newitem.RegisterType = MBSRegisters.MBS1X;
                                break;
                            case "MBS3xMappings":
                                newitem.RegisterType = MBSRegisters.MBS3X;
                                break;
                            case "MBS4xMappings":
                                newitem.RegisterType = MBSRegisters.MBS4X;
                                break;
                        }

                        // One-based rank of this position among modules sharing its three-letter
                        // type prefix; it selects the instNo of signals when no AssociatedFD
                        // attribute is given.
                        int instanceNo = GetInstanceNumber(sortedModulePositions, position.Key);
                        var signalInstances = new List<List<XElement>>();
                        if (associatedFDAttribute != null)
                        {
                            // With an associated function, every instance from 1 to the count of
                            // visible matching functions gets its own group, so signals are
                            // collected in instance order.
                            for (int instance = 1; instance <= fdCount; instance++)
                            {
                                // Every Signal needs an integer instNo attribute; a missing or
                                // non-numeric one throws and ends the whole generation through the
                                // outer catch.
                                signalInstances.Add(module.Descendants("Signal").Where(signal => int.Parse(signal.Attribute("instNo").Value) == instance).ToList());
                            }
                        }
                        else
                        {
                            signalInstances.Add(module.Descendants("Signal").Where(signal => int.Parse(signal.Attribute("instNo").Value) == instanceNo).ToList());
                        }
                        foreach (var signalInstanceGroup in signalInstances)
                        {
                            foreach (var signal in signalInstanceGroup)
                            {
                                var signalVersion = string.Empty;
                                var emptyModuleList = new List<string>();
                                var signalEdition = string.Empty;
                                var signalPosition = string.Empty;
                                if (signal.Attribute("edition") != null) { signalEdition = signal.Attribute("edition").Value; }
                                if (signal.Attribute("version") != null) { signalVersion = signal.Attribute("version").Value; }
                                if (signal.Attribute("hideForModules") != null) { emptyModuleList = signal.Attribute("hideForModules").Value.Split(',').ToList(); }
                                if (signal.Attribute("position") != null) { signalPosition = signal.Attribute("position").Value; }

                                // Signals carrying a minimum version are dropped when the device
                                // version is lower, e.g. device 2.1 against signal 2.3 is skipped;
                                // both strings must parse as System.Version.
                                if (!string.IsNullOrEmpty(signalVersion))
                                {
                                    Version deviceVersion = new Version(iedVersion);
                                    Version signalMinVersion = new Version(signalVersion);
                                    if (deviceVersion < signalMinVersion) continue;
                                }
                                //Filtering signals based on ED
                                if (!string.IsNullOrEmpty(signalEdition) && signalEdition != iedEdetion) continue;

                                //Filter the no signal triplex position
                                if (!string.IsNullOrEmpty(signalPosition) && sortedModulePositions.Count(x => x.Value.Equals(Convert.ToInt32(signalPosition) + psmCount + 1)) == 0) continue;

                                var moduleName = string.Empty;
                                // For PWRRDIR keys, the name registered in SimModulesInformation
                                // is split instead of the key, when one exists.
                                string[] module_names = (position.Key.Contains("PWRRDIR") ? (dualDirModules != null && dualDirModules.ContainsKey(position.Key) ? dualDirModules[position.Key].Item1.Split('.') : position.Key.Split('.')) : position.Key.Split('.'));
                                if (module_names.Count() > 1)
                                {
                                    // Trailing digits are removed from the second dot-separated
                                    // part, so a key such as R.DIM12 gives DIM for comparison with
                                    // hideForModules.
                                    moduleName = new string(module_names[1].Reverse().SkipWhile(e => Char.IsDigit(e)).Reverse().ToArray());
                                }
                                if (emptyModuleList.Count != 0 && emptyModuleList.Contains(moduleName)) continue;

                                // PWRRDIR modules can also be hidden by the first part of their
                                // split name.
                                if (emptyModuleList.Count != 0 && position.Key.Contains("PWRRDIR") && emptyModuleList.Contains(module_names[0])) continue;

                                // The address, access and desc attributes are required; a missing
                                // one throws into the outer catch.
                                var signalitem = new MBSSignal
                                {
                                    Position = ConPackUtilitiesRIO.GetActulaPositionNumber(sortedModulePositions, item.Value),
                                    Address = signal.Attribute("address").Value,
                                    Access = signal.Attribute("access").Value,
                                    Description = signal.Attribute("desc").Value
                                };
                                var useModuleName = signal.Attribute("useModuleName");
                                if (useModuleName != null)
                                {
                                    var nameAttribute = signal.Attribute("name");
                                    bool useModuleNameBool = false;
                                    bool moduleNameParsed = Boolean.TryParse(useModuleName.Value, out useModuleNameBool);
                                    // When useModuleName parses as true, the name is prefixed with
                                    // the full position key, e.g. key A.B and name X give A.B.X;
                                    // without a useModuleName attribute SignalName is not set
                                    // here.
                                    if (useModuleNameBool && moduleNameParsed)
                                    {
                                        signalitem.SignalName = string.Format("{0}.{1}", position.Key, signal.Attribute("name").Value);
                                    }
                                    else if (nameAttribute != null)
                                    {
                                        if (signal.Attribute("associatedFDInstance") != null && signal.Attribute("associatedFDInstance").Value.Equals("true"))
                                        {
                                            // Every run of digits 1 to 9 in the name is replaced
                                            // with the first number in the key's second part, e.g.
                                            // key R.AIM3 turns AI1_Value into AI3_Value. The
                                            // result is written back into the loaded document, so
                                            // later positions in the same call see the replaced
                                            // name.
                                            nameAttribute.Value = Regex.Replace(nameAttribute.Value, @"[1-9]{1,}", Regex.Match(item.Key.Split('.')[1], @"\d+").Value);
                                        }
                                        signalitem.SignalName = nameAttribute.Value;
                                    }
                                }
                                newitem.Mappings.Add(signalitem);
                            }
                        }
                        modules.Add(newitem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only printed to the console; the caller receives the modules built
                // before the failure, possibly none.
                Console.WriteLine(ex.Message);
            }
            return modules;
        }

        /// <summary>
        /// Counts from 1 through the positions whose key contains the first three letters of the
        /// second dot-separated part, and returns the count at which moduleName is met. For
        /// example, A.DIM1 and A.DIM2 give 2 for A.DIM2. A key without a dot uses an empty prefix,
        /// which matches every position, and a key not found returns 1.
        /// </summary>
        private static int GetInstanceNumber(IEnumerable<KeyValuePair<string, int>> sortedModulePositions, string moduleName)
        {
            string[] nameArray = moduleName.Split('.');

            string partialModuleName = string.Empty;
            int moduleInstanceNumber = 1;
            try
            {
                // A second part shorter than three characters makes Substring throw; the message
                // is logged and 1 is returned.
                if (nameArray.Count() > 1) partialModuleName = nameArray[1].Substring(0, 3);
                var ss = sortedModulePositions.Where(modulePostion => modulePostion.Key.Contains(partialModuleName))
                                                       .ToDictionary(modulePostion => modulePostion.Key, modulePostion => modulePostion.Value);
                int gg = 1;
                foreach (var kv in ss)
                {
                    if (kv.Key == moduleName) moduleInstanceNumber = gg;
                    gg++;
                }
            }
            catch (Exception ex)
            {
                new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Getting Instance Number  failed:" + ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Error);
            }
            return moduleInstanceNumber;
        }

        /// <summary>
        /// Counts the visible functions of the root IED's first application whose type internal
        /// name starts with associatedFD; this count is how many instNo groups a module reads.
        /// </summary>
        private int GetFunctionInstance(IPCMNavigatorStructureObject nso, string associatedFD)
        {
            IPCMConfigurationDataServer cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            var fbs = new List<IFunctionBlock>();
            var apps = cds.GetRootIEDObject(nso).Applications;
            var functions = cds.GetRootIEDObject(nso).GetFunctions(apps[0]);
            var filteredFunctions = functions.Where(x => ((ICDSTypeDescriptor)x.GetTypeDescriptor()).InternalTypeName.StartsWith(associatedFD)).ToList().Where(fun => (fun.Visibility & FunctionVisibility.Visible) == FunctionVisibility.Visible);
            fbs.AddRange(filteredFunctions);
            return fbs.Count;
        }
    }
}
