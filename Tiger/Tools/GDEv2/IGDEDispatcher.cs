using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.Tools.GDEv2
{
   /// <summary>
    /// This interface defines the interface by which methods can be called
    /// to the GDE
   /// </summary>
    public interface IGDEv2Dispatcher
    {

        /// <summary>
        /// This method is called to update all the custom symbols
        /// </summary>
        /// <param name="sldType">The type data provder for symbols</param>
        /// <param name="rootObject">The root for which the symbols are to be updated</param>
        /// <returns>A boolean informing if there were any changes made to the type data</returns>
        bool UpDateCustomSymbolsTypeData(ISLDType sldType, IPCMNavigatorStructureObject rootObject);

        /// <summary>
        /// Updates the widget group type data for the given root, in the same way
        /// UpDateCustomSymbolsTypeData does for custom symbols. The bool result is read as whether
        /// anything changed, so callers can skip follow-up work when it is false.
        /// </summary>
        bool UpdateWidgetGroup(ILHMIWidgetGroupType widgetGrouptType, IPCMNavigatorStructureObject rootObject);
    }

    /// <summary>
    /// This interface is used to get the IGDEv2Dispatcher interface.
    /// </summary>
    public interface IGDEv2DispatcherBroker
    {
        /// <summary>
        /// To fetch the IGDEv2Dispatcher interface.
        /// </summary>
        /// <returns>IGDEv2Dispatcher interface</returns>
        IGDEv2Dispatcher GetGDEv2Dispatcher(IPCMNavigatorStructureObject rootObject);
    }
}
