/*
 * Contract for generating a configuration from order information and an IED type, marked default,
 * empty or online.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LUTDispatcherTiger.Interfaces
{
    interface IFunctionGeneration
    {
        void GenerateConfiguration(IOrderInfo orderInformation, string iedType, bool isDefaultConfig, bool isEmptyConfig, bool isOnlineConfig);
    }
}
