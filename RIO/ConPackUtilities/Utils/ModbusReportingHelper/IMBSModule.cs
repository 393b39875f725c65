/*
 * Describes a module by name and description, its MBSRegisters register type and its list of
 * IMBSSignal mappings.
 */
using System.Collections.Generic;


namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities.Utils.ModbusReportingHelper
{
    public interface IMBSModule
    {
        string Name { get; }
        
        string Desc { get; }

        MBSRegisters RegisterType { get; }

        List<IMBSSignal> Mappings { get; }
        
    }
}
