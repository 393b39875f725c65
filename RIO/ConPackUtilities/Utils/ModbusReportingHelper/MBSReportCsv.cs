/*
 * Writes the Modbus report as comma-separated text: a list of available modules with their
 * positions, then one section per register table (0x, 1x, 3x, 4x) listing each module's signal
 * mappings. Module positions come from the device's ModulesPosInformation property, sorted by
 * position value. The same sorted sequence is passed to GenerateModules, so instance numbers and
 * signal positions agree with the listed order. The whole text is built in memory and written in
 * one go at the end.
 */
using DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper;
using DRAVEVIO.PCM.PCMInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    internal class MBSReportCsv : MBSReportBase
    {
        public override bool SaveReport(IPCMNavigatorStructureObject nso, string fileName, string typeDataFile)
        {
            // Without the property the dictionary stays empty, so the report holds only headings
            // and no modules or signals.
            Dictionary<string, int> modulesDict = new Dictionary<string, int>();

            if (nso.Dso.HasProperty("ModulesPosInformation")) modulesDict = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");

            // A deferred OrderBy, enumerated again each time it is read, both in the module list
            // below and inside GenerateModules.
            var sortedModulePositions = modulesDict.OrderBy(modulePosition => modulePosition.Value);
            var modules = GenerateModules(sortedModulePositions, nso, typeDataFile);

            StringBuilder report = new StringBuilder();

            report.AppendLine("Available Modules List");
            report.AppendLine();
            report.AppendLine("Position, Module name");
            foreach (var module in sortedModulePositions)
            {
                // Negative positions from GetActulaPositionNumber are printed as a blank cell so
                // the row keeps two columns.
                var position = ConPackUtilitiesRIO.GetActulaPositionNumber(sortedModulePositions, module.Value);
                report.AppendLine(string.Format("{0}, {1}", position >= 0 ? position.ToString() : " ", ConPackUtilitiesRIO.GetModifiedModuleName(module.Key, nso)));
            }
            report.AppendLine();
            report.AppendLine("Ox Registers");
            report.AppendLine();
            // The seven values of each row below follow this header's order, joined with a comma
            // and a space.
            report.AppendLine("Module name, Module description, Modbus address, Signal name, Signal description, Position, Access ");
            // Modules keep the order GenerateModules produced, and a module without mappings adds
            // no rows to its section.
            var mbsOXModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS0X);
            foreach (var module in mbsOXModules)
            {
                foreach (var signal in module.Mappings)
                {
                    report.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                        module.Name,
                        module.Desc,
                        ConPackUtilitiesRIO.GetAdjustedModubusAddress(signal.Address),
                        signal.SignalName,
                        signal.Description,
                        GetPositionValue(signal.Position),
                        signal.Access));
                }
            }
            report.AppendLine();
            report.AppendLine("1x Registers");
            report.AppendLine();
            report.AppendLine("Module name, Module description, Modbus address, Signal name, Signal description, Position, Access ");
            var mbs1XModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS1X);
            foreach (var module in mbs1XModules)
            {
                foreach (var signal in module.Mappings)
                {
                    report.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                        module.Name,
                        module.Desc,
                        ConPackUtilitiesRIO.GetAdjustedModubusAddress(signal.Address),
                        signal.SignalName,
                        signal.Description,
                        GetPositionValue(signal.Position),
                        signal.Access));
                }
            }
            report.AppendLine();
            report.AppendLine("3x Registers");
            report.AppendLine();
            report.AppendLine("Module name, Module description, Modbus address, Signal name, Signal description, Position, Access ");
            var mbs3XModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS3X);
            foreach (var module in mbs3XModules)
            {
                foreach (var signal in module.Mappings)
                {
                    report.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                        module.Name,
                        module.Desc,
                        ConPackUtilitiesRIO.GetAdjustedModubusAddress(signal.Address),
                        signal.SignalName,
                        signal.Description,
                        GetPositionValue(signal.Position),
                        signal.Access));
                }
            }
            report.AppendLine();
            report.AppendLine("4x Registers");
            report.AppendLine();
            report.AppendLine("Module name, Module description, Modbus address, Signal name, Signal description, Position, Access ");
            var mbs4XModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS4X);
            foreach (var module in mbs4XModules)
            {
                foreach (var signal in module.Mappings)
                {
                    report.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                        module.Name,
                        module.Desc,
                        ConPackUtilitiesRIO.GetAdjustedModubusAddress(signal.Address),
                        signal.SignalName,
                        signal.Description,
                        GetPositionValue(signal.Position),
                        signal.Access));
                }
            }

            // StreamWriter creates or overwrites the file; write errors propagate to the caller,
            // so true is returned only after the text has been written.
            using (StreamWriter file = new StreamWriter(fileName))
            {
                file.Write(report.ToString());
            }

            return true;
        }

        /// <summary>
        /// A negative position means no slot number and is shown as a single space so the column
        /// count stays the same.
        /// </summary>
        private static string GetPositionValue(int item)
        {
            return item >= 0 ? item.ToString() : " ";
        }
    }
}
