using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>The files of an option-set configuration.</summary>
    public interface IOptionSetConfiguration
    {
        string ConfigFile { get; }
        string ModulesFile { get; }
    }

    public partial class OptionSetConfiguration : IOptionSetConfiguration
    {
        /// <summary>
        /// The configuration of an order code for the IED (OrderNumber.GetConfiguration_of_OrderCode); null when
        /// no configuration of the product type matches the code.
        /// </summary>
        public static IOptionSetConfiguration Get(IPCMNavigatorStructureObject nso, string orderCode)
        {
            return new OrderNumber().GetConfiguration_of_OrderCode(nso, orderCode);
        }
    }
}
