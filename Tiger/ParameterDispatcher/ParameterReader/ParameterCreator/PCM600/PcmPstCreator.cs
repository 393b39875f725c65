/*
 * Builds PCM600 parameter typedata and parameter menus for a navigator object by looking up
 * parameter metadata in a cache that is reached through the IED object's type. The constructor
 * rejects other products, resolves the resource manager and the cache from the IED's
 * PCMObjectType, and fills the cache from a metadata provider if it is not yet initialized. Each
 * public create method resolves a function id, preferring one given by typedata fixes, and fetches
 * the matching metadata. It applies the fixes to that metadata and passes it to a new creator
 * built for that call. Exceptions raised during creation get a PstCreator entry in their Data and
 * are rethrown.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using ParameterDispatcher.ParameterReader.Exceptions;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.MetadataProvider.PCM600;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCreator.Common;
using ParameterDispatcher.ParameterReader.TypedataFixes;
using ParameterDispatcher.ParameterReader.Utilities;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.Common.Translation.Typedata;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.PCM600
{
    /// <summary>
    /// PCM600 implementation of parameter structure creation.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.ParameterCreator.IPstCreator" />
    /// <seealso cref="ParameterDispatcher.ParameterReader.ParameterCreator.Common.TypedataFixesHandler" />
    internal class PcmPstCreator : TypedataFixesHandler, IPstCreator
    {
        /// <summary>
        /// Taken from the IED's PCMObjectType and handed to every parameter and menu creator built
        /// by this instance.
        /// </summary>
        private readonly IResourceManagerProvider _resourcesProvider;
        /// <summary>
        /// Cache obtained from the IED's object type broker; its metadata is keyed by function NSO
        /// id.
        /// </summary>
        private readonly IParameterCache _parameterCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="PcmPstCreator"/> class.
        /// </summary>
        /// <param name="nso">The NSO from which to create parameter structure information.</param>
        public PcmPstCreator(IPCMNavigatorStructureObject nso)
            : base(nso)
        {
            Utils.ThrowIfRunningUnsupportedProduct(nso, "PCM600");
            _resourcesProvider = InitializeResourceManagerProvider();
            // The cache must be assigned before the fill step, because that step reads it; the
            // product check runs first so no lookups happen for other products.
            _parameterCache = GetParameterCacheInstance();
            InitilizeMetadataCacheIfNeeded();
        }

        private IParameterCache GetParameterCacheInstance()
        {
            // The as-cast yields null rather than throwing when the type lacks the broker
            // interface, and the null test below turns that into a plain Exception.
            var parameterCacheProvider = this.IedNso.PCMObjectType as IParameterCacheBroker;
            if (parameterCacheProvider == null)
            {
                throw new Exception("PCMObjectType does not implement IParameterCache interface.");
            }

            return parameterCacheProvider.GetParameterCache(this.IedNso);
        }

        private void InitilizeMetadataCacheIfNeeded()
        {
            // Once the cache reports itself initialized, the provider is not created and the
            // existing contents are reused.
            if (_parameterCache.IsInitialized)
                return;
            
            var provider = new PcmParameterMetadataProvider(this.IedNso);
            ICollection<IParameterMetadata> metadataCollection = provider.CreatePstMetadataModels(this.IedNso);

            foreach (IParameterMetadata metadata in metadataCollection)
            {
                // Each entry is stored under its own function NSO id, the same key
                // GetMetadataModelFromCache uses for lookups.
                _parameterCache.AddMetadataToCache(metadata.FunctionNsoId, metadata);
            }
        }

        private IResourceManagerProvider InitializeResourceManagerProvider()
        {
            var resourcesProvider = this.IedNso.PCMObjectType as IResourceManagerProvider;

            if (resourcesProvider == null)
            {
                throw new Exception("Could not cast PCMObjectType to IResourceManagerProvider.");
            }

            return resourcesProvider;
        }

        /// <summary>
        /// Creates the parameter type data from the specified NSO.
        /// </summary>
        /// <param name="nso">The NSO from which to create parameter type data.</param>
        /// <param name="useLocalization">Not used by this implementation.</param>
        /// <returns>
        /// The parameter type data contained in the NSO.
        /// </returns>
        /// 
        /// <exception cref="System.ArgumentNullException">If <paramref name="nso" /> is null.</exception>
        public IParameterTypeData[] CreateParameterTypeData(IPCMNavigatorStructureObject nso, bool useLocalization = true)
        {
            if (nso == null)
            {
                throw new ArgumentNullException("nso");
            }

            try
            {
                IParameterMetadata metadata = GetMetadataModelFromCache(nso);
                var typedataCreator = new PcmParameterCreator(nso, _resourcesProvider);
                return typedataCreator.CreateParameterTypeData(metadata);
            }
            catch(Exception ex)
            {
                // The bare throw below rethrows the original exception with its stack trace
                // intact; only this Data entry is added.
                ex.Data.Add("PstCreator", "Parameter creator failed.");
                throw;
            }
        }

        private IParameterMetadata GetMetadataModelFromCache(IPCMNavigatorStructureObject nso)
        {
            string functionId;
            var typedataFixes = GetParameterTypedataFixes();
            // Fixes decide the id only when they carry metadata with a non-null, non-empty
            // function id; in every other case the id is derived from the NSO itself.
            if (typedataFixes == null || typedataFixes.ParameterMetadata == null || string.IsNullOrEmpty(typedataFixes.ParameterMetadata.FunctionNsoId))
            {
                functionId = Utils.GetFunctionIdFromNso(nso);
            }
            else
            {
                functionId = typedataFixes.ParameterMetadata.FunctionNsoId;
            }

            // A cache miss gives null, which is returned to the caller after a trace-category tool
            // message is constructed; it is not raised as an error here.
            IParameterMetadata metadata = _parameterCache.GetMetadataFromCache(functionId);
            if (metadata == null)
            {
                var toolMessage = new PCMToolMessage(
                    string.Format(
                        "Could not find parameter data for {0} (function id: {1}). This might be intentional or some additional typedata hacks are needed.",
                        nso.Caption,
                        functionId),
                    Category.TRACE);
            }

            // Patching needs both metadata and fixes, so fixes are applied even when their own
            // ParameterMetadata was null, since only the choice of function id depends on it.
            if (metadata != null && typedataFixes != null)
            {
                metadata.Patch(typedataFixes);
            }

            return metadata;
        }


        /// <summary>
        /// Creates the parameter menu from the specified NSO.
        /// </summary>
        /// <param name="nso">The NSO from which to create parameter menu.</param>
        /// <param name="useLocalization">Not used by this implementation.</param>
        /// <returns>The parameter menu contained in the NSO.</returns>
        /// 
        /// <exception cref="System.ArgumentNullException">If <paramref name="nso" /> is null.</exception>
        public IParameterMenu CreateParameterMenu(IPCMNavigatorStructureObject nso, bool useLocalization = true)
        {
            if (nso == null)
            {
                throw new ArgumentNullException("nso");
            }

            try
            {
                IParameterMetadata metadata = GetMetadataModelFromCache(nso);
                var menuCreator = new PcmMenuCreator(nso, _resourcesProvider);
                return menuCreator.CreateParameterMenu(metadata);
            }
            catch(Exception ex)
            {
                ex.Data.Add("PstCreator", "Menu creation failed");
                throw;
            }
        }
    }
}
