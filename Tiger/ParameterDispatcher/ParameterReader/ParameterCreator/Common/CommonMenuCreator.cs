/*
 * Shared base for menu creators that adds caption selection on top of the localization lookups.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.Common
{
    internal abstract class CommonMenuCreator : CommonLocalizer
    {
        protected CommonMenuCreator(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider)
            : base(nso, resourcesProvider)
        {
        }

        protected CommonMenuCreator(IPCMNavigatorStructureObject nso)
            : base(nso)
        {
        }

        /// <summary>
        /// The caption comes from NameId unless it is null or empty, and then from Name. Either way
        /// the text is localized, with the raw id as fallback.
        /// </summary>
        protected string GetMenuCaption(IMetaMenu metaMenu)
        {
            if (string.IsNullOrEmpty(metaMenu.NameId))
            {
                return GetLocalizedStringOrId(metaMenu.Name);
            }
            return GetLocalizedStringOrId(metaMenu.NameId);
        }
    }
}
