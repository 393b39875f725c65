/*
 * Creates the parameter menu and the parameter type data for a COM600 block. The constructor takes
 * the parameter cache from the parent IED's object type. If that cache is not yet initialized, the
 * constructor fills it from ComParameterMetadataProvider, so the creators made later can read
 * metadata by function name. Each public method builds a new creator per call and uses the
 * localized constructor only when a resource provider was obtained. It adds context to any failure
 * before rethrowing it.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.MetadataProvider.COM600;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.ParameterCreator.Common;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.COM600
{
    class ComPstCreator : TypedataFixesHandler, IPstCreator
    {
        private readonly IResourceManagerProvider _resourcesProvider;
        private readonly IParameterCache _parameterCache;

        #region Constructors
        public ComPstCreator(IPCMNavigatorStructureObject nso, bool useLocalization = true) : base(nso)
        {
            Utils.ThrowIfRunningUnsupportedProduct(nso, "COM600");

            // The cache must exist before InitilizeMetadataModelIfNeeded runs, because that method
            // fills it. IedNso has already been set by the base constructor.
            _parameterCache = InitializeParameterCacheInstance();

            // Without localization, _resourcesProvider stays null, and the creators later use
            // their constructors that take no resources.
            if (useLocalization)
            {
                _resourcesProvider = InitializeResourceManagerProvider();
            }

            InitilizeMetadataModelIfNeeded();
        }

        #endregion // Constructors

        private IParameterCache InitializeParameterCacheInstance()
        {
            var broker = IedNso.PCMObjectType as IParameterCacheBroker;
            if (broker == null) throw new Exception("PCMObjectType does not implement IParameterCache interface.");
            return broker.GetParameterCache(IedNso);
        }

        private void InitilizeMetadataModelIfNeeded()
        {
            // Metadata models are built and added only when the cache is not already initialized.
            // Each model is stored under its FunctionName.
            if (_parameterCache.IsInitialized) return;

            ComParameterMetadataProvider comParameterMetadataProvider = new ComParameterMetadataProvider(IedNso);
            var parameterMetadataModels = comParameterMetadataProvider.CreatePstMetadataModels(IedNso);
            string functionName;
            foreach (IParameterMetadata pstMetadata in parameterMetadataModels)
            {
                functionName = pstMetadata.FunctionName;
                _parameterCache.AddMetadataToCache(functionName, pstMetadata);
            }
        }

        private IResourceManagerProvider InitializeResourceManagerProvider()
        {
            var resourcesProvider = IedNso.PCMObjectType as IResourceManagerProvider;
            if (resourcesProvider == null) throw new Exception("Could not cast PCMObjectType to IResourceManagerProvider.");
            return resourcesProvider;
        }

        #region Public Interface Methods

        public IParameterMenu CreateParameterMenu(IPCMNavigatorStructureObject nso, bool useLocalization = true)
        {
            IParameterMenu rootMenu;
            try
            {
                ComMenuCreator menuCreator = GetMenuCreator(nso, useLocalization);
                rootMenu = menuCreator.CreateParameterMenu(nso);
            }
            catch (Exception ex)
            {
                // Adds a context entry to the exception's Data and rethrows with a bare throw, so
                // the original stack trace is kept.
                ex.Data.Add("PstCreator", "Menu creation failed");
                throw;
            }

            return rootMenu;
        }

        public IParameterTypeData[] CreateParameterTypeData(IPCMNavigatorStructureObject nso, bool useLocalization = true)
        {
            try
            {
                // The nso passed here may differ from the constructor's nso. The creator still
                // reads metadata from the cache of the constructor's IED.
                ComParameterCreator typedataCreator = GetParameterCreator(nso, useLocalization);
                return typedataCreator.CreateParameterTypeData();
            }
            catch (Exception ex)
            {
                ex.Data.Add("PstCreator", "Parameter creator failed.");
                throw;
            }
        }

        /// <summary>
        /// _resourcesProvider is null only when the constructor ran with useLocalization false,
        /// because InitializeResourceManagerProvider throws instead of returning null. So passing
        /// true here to an instance built with false still gives an unlocalized creator.
        /// </summary>
        private ComParameterCreator GetParameterCreator(IPCMNavigatorStructureObject nso, bool useLocalization)
        {
            if (useLocalization)
            {
                if (_resourcesProvider != null) return new ComParameterCreator(nso, _resourcesProvider, _parameterCache);
            }
            return new ComParameterCreator(nso, _parameterCache);
        }

        private ComMenuCreator GetMenuCreator(IPCMNavigatorStructureObject nso, bool useLocalization)
        {
            if (useLocalization)
            {
                if (_resourcesProvider != null) return new ComMenuCreator(nso, _resourcesProvider, _parameterCache);
            }
            return new ComMenuCreator(nso, _parameterCache);
        }

        #endregion // Public Interface Methods
    }
}
