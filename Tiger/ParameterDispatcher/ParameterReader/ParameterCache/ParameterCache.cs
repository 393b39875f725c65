/*
 * Keeps one IED's function metadata in a dictionary and finds function objects by walking the
 * IED's navigator tree depth-first on each call; IsInitialized becomes true on the first add and
 * never reverts.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.ParameterCache
{
    /// <summary>
    /// In-memory parameter cache of one IED; function NSOs are found below the IED by their
    /// FunctionID property.
    /// </summary>
    public class ParameterCache : IParameterCache
    {
        private readonly IPCMNavigatorStructureObject _iedNso;
        private readonly Dictionary<string, IParameterMetadata> _metadata = new Dictionary<string, IParameterMetadata>();

        public ParameterCache(IPCMNavigatorStructureObject iedNso)
        {
            _iedNso = iedNso;
        }

        public bool IsInitialized { get; private set; }

        public void AddMetadataToCache(string key, IParameterMetadata metadata)
        {
            // A null key is stored under the empty string, and adding an existing key replaces its
            // metadata.
            _metadata[key ?? string.Empty] = metadata;
            IsInitialized = true;
        }

        public IParameterMetadata GetMetadataFromCache(string key)
        {
            IParameterMetadata metadata;
            // An unknown key yields null instead of throwing.
            return _metadata.TryGetValue(key ?? string.Empty, out metadata) ? metadata : null;
        }

        public IPCMNavigatorStructureObject GetFunctionNso(string functionId)
        {
            // Null when no descendant matches; the IED object itself is never tested.
            return Descendants(_iedNso).FirstOrDefault(nso => Utils.GetFunctionIdFromNso(nso) == functionId);
        }

        /// <summary>
        /// Lazy pre-order walk: FirstOrDefault stops pulling at the first match, so deeper branches
        /// are not visited after it.
        /// </summary>
        private static IEnumerable<IPCMNavigatorStructureObject> Descendants(IPCMNavigatorStructureObject nso)
        {
            foreach (var child in nso.GetAllNodesOnObject())
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }
    }
}
