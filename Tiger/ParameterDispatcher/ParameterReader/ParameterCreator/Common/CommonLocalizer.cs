/*
 * Base for classes that turn resource ids into display strings for an IED and its parts. It looks
 * ids up in two resource sources: the application design resources of the parent IED and the
 * shared Tiger object resources. Both are set only by the constructor that takes a resource
 * provider. With the other constructor both stay null, so every lookup returns no text and callers
 * fall back to the raw id.
 */
using System;
using System.Resources;
using ParameterDispatcher.ParameterReader.Utilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.Common
{
    internal abstract class CommonLocalizer
    {
        private readonly ResourceManager _resources;
        private readonly ResourceManager _tigerObjectResources;
        private readonly IPCMNavigatorStructureObject _nso;
        private readonly IPCMNavigatorStructureObject _iedNso;

        protected CommonLocalizer(IPCMNavigatorStructureObject nso)
        {
            if (nso == null)
            {
                throw new ArgumentNullException("nso");
            }

            _nso = nso;
            // The IED is found from the given NSO, so application design resources are those of
            // the IED that owns it.
            _iedNso = Utils.GetParentIed(nso);
        }

        protected CommonLocalizer(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider)
            : this(nso)
        {
            if (resourcesProvider == null)
            {
                throw new ArgumentNullException("resourcesProvider",
                    "If you do *not* want to use the localization, please use the the parameterless constructor instead.");
            }

            _resources = resourcesProvider.GetApplicationDesignResources(_iedNso);
            _tigerObjectResources = resourcesProvider.TigerObjectResources;
        }

        protected IPCMNavigatorStructureObject IedNso
        {
            get { return _iedNso; }
        }

        protected IPCMNavigatorStructureObject Nso
        {
            get { return _nso; }
        }

        protected string GetLocalizedStringOrId(string localizationId)
        {
            if (localizationId == null)
            {
                throw new ArgumentNullException("localizationId");
            }
            // Example: an id that neither resource set contains gives null here, so the id itself
            // is returned as the text.
            return (GetLocalizedStringOrDefault(localizationId)) ?? localizationId;
        }

        protected string GetLocalizedStringOrDefault(string localizationId)
        {
            if (localizationId == null)
            {
                throw new ArgumentNullException("localizationId");
            }
            // The application design resources take priority. The Tiger object resources are
            // consulted only when the first set is absent or ResourceManager.GetString returns
            // null for a missing key.
            if (_tigerObjectResources == null && _resources != null)
            {
                return _resources.GetString(localizationId);
            }
            if (_tigerObjectResources != null && _resources == null)
            {
                return _tigerObjectResources.GetString(localizationId);
            }
            if (_tigerObjectResources != null && _resources != null)
            {
                return _resources.GetString(localizationId) ?? _tigerObjectResources.GetString(localizationId);
            }
            // Both resource managers are null only when the single-argument constructor was used.
            return null;
        }
    }
}
