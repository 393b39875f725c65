/*
 * Base class that keeps a block and its parent IED. When the IED's object type offers a typedata
 * fixes provider broker, the constructor obtains the provider once for later lookups per block.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using ParameterDispatcher.ParameterReader.TypedataFixes;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.Common
{
    abstract class TypedataFixesHandler
    {
        private readonly IParameterTypedataFixesProvider _typedataFixesProvider;
        private readonly IPCMNavigatorStructureObject _iedNso;
        private readonly IPCMNavigatorStructureObject _nso;

        protected TypedataFixesHandler(IPCMNavigatorStructureObject nso)
        {
            if (nso == null) throw new System.ArgumentNullException("nso");
            _nso = nso;
            _iedNso = Utils.GetParentIed(nso);

            // The broker is optional. When the object type does not implement it, the provider
            // stays null.
            var broker = _iedNso.PCMObjectType as IParameterTypedataFixesProviderBroker;
            if (broker != null)
            {
                _typedataFixesProvider = broker.GetParameterTypedataFixesProvider(_iedNso);
            }
        }

        /// <summary>
        /// Returns null when no provider was found, so callers must handle a missing fixes object.
        /// </summary>
        protected IParameterTypedataFixes GetParameterTypedataFixes()
        {
            if (_typedataFixesProvider == null) return null;
            return _typedataFixesProvider.GetParameterFixes(_nso);
        }

        protected IPCMNavigatorStructureObject IedNso { get { return _iedNso; } }

        protected IPCMNavigatorStructureObject Nso { get { return _nso; } }
    }
}
