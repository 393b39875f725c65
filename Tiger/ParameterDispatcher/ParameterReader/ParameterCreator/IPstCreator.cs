using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.ParameterCreator
{
    /// <summary>
    /// Builds the PST data for an IED: the parameter menu and the type data for each function. Both
    /// methods take the same navigator object and a localization flag, which defaults to true when
    /// omitted.
    /// </summary>
    internal interface IPstCreator
    {
        /// <summary>
        /// Creates parameter menus for each function for IED that is given.
        /// </summary>
        /// <param name="nso">IED.</param>
        /// <param name="useLocalization">Set to true or false depending on whether or not localization should be used (true by default).</param>
        /// <returns>IED containing all PST relevant data.</returns>
        IParameterMenu CreateParameterMenu( IPCMNavigatorStructureObject nso, bool useLocalization = true );

        /// <summary>
        /// Creates parameter type data objects for PST.
        /// </summary>
        /// <param name="nso">IED.</param>
        /// <param name="useLocalization">Set to true or false depending on whether or not localization should be used (true by default).</param>
        /// <returns>PST parameter data for all functions of specified IED.</returns>
        IParameterTypeData[] CreateParameterTypeData( IPCMNavigatorStructureObject nso, bool useLocalization = true );
    }
}
