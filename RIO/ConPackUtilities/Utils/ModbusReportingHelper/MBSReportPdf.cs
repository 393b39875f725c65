/*
 * Builds a PDF Modbus point list for a navigator node and shows it through the reporting service.
 * SaveReport reads the node's module position map and orders it by position value. It turns that
 * ordering into module records with GenerateModules and the type data file. GenerateReport then
 * receives the records and the unordered map, and appends a position section followed by one
 * section each for 0X, 1X, 3X and 4X registers. Each section starts with a header table.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using Reporting.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    class MBSReportPdf : MBSReportBase
    {
        public override bool SaveReport(IPCMNavigatorStructureObject nso, string fileName, string typeDataFile)
        {
            // Starting from an empty map means a node without the ModulesPosInformation property
            // still gets a report, just with no position table.
            Dictionary<string, int> modulePositions = new Dictionary<string, int>();
            if (nso.Dso.HasProperty("ModulesPosInformation"))
                modulePositions = (Dictionary<string, int>)nso.Dso.GetPropertyValue("ModulesPosInformation");
            // Sorts ascending by value, so {"B":2,"A":1} yields A then B; the query is deferred
            // and only sorts when GenerateModules enumerates it.
            var sortedModulePositions = modulePositions.OrderBy(modulePosition => modulePosition.Value);
            var modules = GenerateModules(sortedModulePositions, nso, typeDataFile);
            CPdfReport report = new CPdfReport { Name = "RIO600 Modbus Point List" };
            // The unsorted dictionary is passed here, which is why GenerateReport sorts it again
            // itself.
            GenerateReport(report, modules, modulePositions, nso);
            
            // The service tool is looked up by name and must also implement IReportingService3,
            // whose Show takes the report and the node, with null as the third argument.
            IReportingService reportingService = nso.Kernel.GetServiceTool("ReportingServiceTool") as IReportingService;
            IReportingService3 reportingService3 = reportingService as IReportingService3;
            reportingService3.Show(report, nso, null);
            return true;
        }
        /// <summary>
        /// Each header DataTable gets columns but no rows, so only its column names and, for
        /// mapping sections, its TableName carry any text.
        /// </summary>
        private static void GenerateReport(CPdfReport report, List<IMBSModule> modules, Dictionary<string, int> modulePositions, IPCMNavigatorStructureObject nso)
        {
            //Positions Information
            DataTable modulesPos = new DataTable();
            // DataTable column names must be unique within a table, so the blank flanking columns
            // use one and three spaces; two columns with the same name would throw when added.
            modulesPos.Columns.Add(" ");
            modulesPos.Columns.Add("Available Modules List");
            modulesPos.Columns.Add("   ");
            report.AppendData(modulesPos);
            // Skipped when the map is empty, leaving only the header before the page break.
            if (modulePositions.Count > 0)
            {
                var sortedModulePositions = modulePositions.OrderBy(modulePosition => modulePosition.Value);
                DataTable modulesPosition = new DataTable();
                modulesPosition.Columns.Add(" ");
                modulesPosition.Columns.Add("Position");
                modulesPosition.Columns.Add("Module Name");
                modulesPosition.Columns.Add("   ");
                foreach (KeyValuePair<string, int> modulePosition in sortedModulePositions)
                {
                    // Only indexes 1 and 2 are filled, so the blank first and last columns stay
                    // empty in every position row.
                    DataRow modulePositionRow = modulesPosition.NewRow();
                    // The helper receives the whole sorted sequence plus this module's stored
                    // value; a negative result prints as a single space instead of a number.
                    int actualPosition = ConPackUtilitiesRIO.GetActulaPositionNumber(sortedModulePositions, modulePosition.Value);
                    modulePositionRow[1] = actualPosition >= 0 ? actualPosition.ToString() : " ";
                    // The dictionary key is not printed as is but passed with the node to
                    // GetModifiedModuleName.
                    modulePositionRow[2] = ConPackUtilitiesRIO.GetModifiedModuleName(modulePosition.Key, nso);
                    modulesPosition.Rows.Add(modulePositionRow);
                }

                report.AppendData(modulesPosition);
            }
            report.AppendPageBreak();

            //0x Mapping info
            DataTable zeroXHeader = new DataTable();
            zeroXHeader.Columns.Add(" ");
            zeroXHeader.Columns.Add("0X Mappings");
            zeroXHeader.Columns.Add("    ");
            zeroXHeader.TableName = "0X Mappings Information";
            report.AppendData(zeroXHeader);

            // These five columns must stay in the order the rows below fill them by index,
            // Position first and Description last.
            DataTable mbs0xTable = new DataTable();
            mbs0xTable.Columns.Add("Position");
            mbs0xTable.Columns.Add("Module Name");
            mbs0xTable.Columns.Add("Modbus Address");
            mbs0xTable.Columns.Add("Signal Name");
            mbs0xTable.Columns.Add("Description");

            // Each section filters the same module list by one RegisterType, so a module whose
            // type is none of MBS0X, MBS1X, MBS3X or MBS4X appears in no table.
            IEnumerable<IMBSModule> mbs0xModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS0X);
            foreach (IMBSModule hw in mbs0xModules)
            {
                // One empty row goes in before each module's signals, so every module of this
                // register type adds a blank row even when it has no mappings.
                DataRow moduleNameRow = mbs0xTable.NewRow();
                mbs0xTable.Rows.Add(moduleNameRow);

                foreach (IMBSSignal item in hw.Mappings)
                {
                    DataRow tableRow = mbs0xTable.NewRow();
                    // colIdex steps from 0 to 4 in column order; inserting a column above shifts
                    // every later value unless these assignments move with it.
                    int colIdex = 0;
                    // Negative positions print as a single space, so -1 gives " " while 3 gives
                    // "3".
                    tableRow[colIdex] = item.Position >= 0 ? item.Position.ToString() : " "; colIdex++;
                    tableRow[colIdex] = hw.Name; colIdex++;
                    tableRow[colIdex] = item.Address; colIdex++;
                    tableRow[colIdex] = item.SignalName; colIdex++;
                    tableRow[colIdex] = item.Description; colIdex++;
                    mbs0xTable.Rows.Add(tableRow);
                }
            }

            report.AppendData(mbs0xTable, mbs0xTable.Columns["Signal Name"]);
            report.AppendPageBreak();

            //1x Mapping info
            DataTable oneXHeader = new DataTable();
            oneXHeader.Columns.Add(" ");
            oneXHeader.Columns.Add("1X Mappings");
            oneXHeader.Columns.Add("    ");
            oneXHeader.TableName = "1X Mappings Information";
            report.AppendData(oneXHeader);

            // The 1X, 3X and 4X blocks repeat the 0X layout and differ only in register filter and
            // header text, so a column change has to be made in all four.
            DataTable mbs1xTable = new DataTable();
            mbs1xTable.Columns.Add("Position");
            mbs1xTable.Columns.Add("Module Name");
            mbs1xTable.Columns.Add("Modbus Address");
            mbs1xTable.Columns.Add("Signal Name");
            mbs1xTable.Columns.Add("Description");

            IEnumerable<IMBSModule> mbs1xModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS1X);
            foreach (IMBSModule hw in mbs1xModules)
            {
                DataRow moduleNameRow = mbs1xTable.NewRow();
                mbs1xTable.Rows.Add(moduleNameRow);

                foreach (IMBSSignal item in hw.Mappings)
                {
                    DataRow tableRow = mbs1xTable.NewRow();
                    int colIdex = 0;
                    tableRow[colIdex] = item.Position >= 0 ? item.Position.ToString() : " "; colIdex++;
                    tableRow[colIdex] = hw.Name; colIdex++;
                    tableRow[colIdex] = item.Address; colIdex++;
                    tableRow[colIdex] = item.SignalName; colIdex++;
                    tableRow[colIdex] = item.Description; colIdex++;
                    mbs1xTable.Rows.Add(tableRow);
                }
            }
            report.AppendData(mbs1xTable, mbs1xTable.Columns["Signal Name"]);
            report.AppendPageBreak();

            //3x & 4x Mappings
            DataTable threeXHeader = new DataTable();
            threeXHeader.Columns.Add(" ");
            threeXHeader.Columns.Add("3X Mappings");
            threeXHeader.Columns.Add("    ");
            threeXHeader.TableName = "3X Mappings Information";
            report.AppendData(threeXHeader);

            DataTable mbs3xTable = new DataTable();
            mbs3xTable.Columns.Add("Position");
            mbs3xTable.Columns.Add("Module Name");
            mbs3xTable.Columns.Add("Modbus Address");
            mbs3xTable.Columns.Add("Signal Name");
            mbs3xTable.Columns.Add("Description");

            IEnumerable<IMBSModule> mbs3xModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS3X);
            foreach (IMBSModule hw in mbs3xModules)
            {
                DataRow moduleNameRow = mbs3xTable.NewRow();
                mbs3xTable.Rows.Add(moduleNameRow);

                foreach (IMBSSignal item in hw.Mappings)
                {
                    DataRow tableRow = mbs3xTable.NewRow();
                    int colIdex = 0;
                    tableRow[colIdex] = item.Position >= 0 ? item.Position.ToString() : " "; colIdex++;
                    tableRow[colIdex] = hw.Name; colIdex++;
                    tableRow[colIdex] = item.Address; colIdex++;
                    tableRow[colIdex] = item.SignalName; colIdex++;
                    tableRow[colIdex] = item.Description; colIdex++;
                    mbs3xTable.Rows.Add(tableRow);
                }
            }

            report.AppendData(mbs3xTable, mbs3xTable.Columns["Signal Name"]);
            report.AppendPageBreak();

            DataTable fourXHeader = new DataTable();
            fourXHeader.Columns.Add(" ");
            fourXHeader.Columns.Add("4X Mappings");
            fourXHeader.Columns.Add("    ");
            fourXHeader.TableName = "4X Mappings Information";
            report.AppendData(fourXHeader);

            DataTable mbs4xTable = new DataTable();
            mbs4xTable.Columns.Add("Position");
            mbs4xTable.Columns.Add("Module Name");
            mbs4xTable.Columns.Add("Modbus Address");
            mbs4xTable.Columns.Add("Signal Name");
            mbs4xTable.Columns.Add("Description");

            IEnumerable<IMBSModule> mbs4xModules = modules.Where(module => module.RegisterType == MBSRegisters.MBS4X);
            foreach (IMBSModule hw in mbs4xModules)
            {
                DataRow moduleNameRow = mbs4xTable.NewRow();
                mbs4xTable.Rows.Add(moduleNameRow);

                foreach (IMBSSignal item in hw.Mappings)
                {
                    DataRow tableRow = mbs4xTable.NewRow();
                    int colIdex = 0;
                    tableRow[colIdex] = item.Position >= 0 ? item.Position.ToString() : " "; colIdex++;
                    tableRow[colIdex] = hw.Name; colIdex++;
                    tableRow[colIdex] = item.Address; colIdex++;
                    tableRow[colIdex] = item.SignalName; colIdex++;
                    tableRow[colIdex] = item.Description; colIdex++;
                    mbs4xTable.Rows.Add(tableRow);
                }
            }

            report.AppendData(mbs4xTable, mbs4xTable.Columns["Signal Name"]);
            report.AppendPageBreak();
        }
    }
}
