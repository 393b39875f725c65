/*
 * Data holder for one report module: name, description, register table and signal mappings. The
 * mappings list starts empty so signals can be appended at once.
 */
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    internal class MBSModule : IMBSModule
    {
        public MBSModule()
        {
            Mappings = new List<IMBSSignal>();
        }

        public string Name { get; set; }
        public string Desc { get; set; }
        public List<IMBSSignal> Mappings { get; set; }
        public MBSRegisters RegisterType { get; set; }
    }
}
