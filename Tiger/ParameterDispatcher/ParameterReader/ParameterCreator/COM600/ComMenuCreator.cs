/*
 * Builds the COM600 parameter menu tree for an IED out of cached parameter metadata. Under an
 * unnamed root there is one branch per function that has cached metadata. That branch is the
 * function's root menu, wrapped in a function group menu when the metadata names a group. Below
 * it, the metadata menu hierarchy is copied recursively, with captions and names localized through
 * the inherited CommonLocalizer lookups. Functions with no cached metadata are left out.
 */
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.Typedata;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.COM600
{
    internal class ComMenuCreator : Common.CommonMenuCreator
    {
        private readonly IParameterCache _parameterCache;

        /// <summary>
        /// This overload localizes captions. The other overload has no resource managers, so every
        /// caption and name keeps its raw id.
        /// </summary>
        public ComMenuCreator(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider, IParameterCache parameterCache)
            : base(nso, resourcesProvider)
        {
            Utilities.Utils.ThrowIfRunningUnsupportedProduct(nso, "COM600");
            if (parameterCache == null)
            {
                throw new System.ArgumentNullException("parameterCache");
            }
            _parameterCache = parameterCache;
        }

        public ComMenuCreator(IPCMNavigatorStructureObject nso, IParameterCache parameterCache)
            : base(nso)
        {
            if (parameterCache == null)
            {
                throw new System.ArgumentNullException("parameterCache");
            }
            _parameterCache = parameterCache;
        }
        
        public IParameterMenu CreateParameterMenu(IPCMNavigatorStructureObject nso)
        {
            var functionNames = Utilities.Utils.GetFunctionNames(nso);
            // The unnamed root exists only to hold the function menus; its own name and caption
            // stay empty.
            var rootMenu = new ParameterMenu(null) { Name = string.Empty, Caption = string.Empty };
            foreach (string functionName in functionNames)
            {
                var functionRootMenu = CreateFunctionMenus(functionName);
                if (functionRootMenu != null)
                {
                    rootMenu.AddChildMenu(functionRootMenu);
                }
            }
            return rootMenu;
        }

        private ParameterMenu CreateFunctionMenus(string functionName)
        {
            // A null result means no metadata is cached for the function, and the function then
            // gets no menu at all.
            var metadata = _parameterCache.GetMetadataFromCache(functionName);
            if (metadata == null)
            {
                return null;
            }
            // The group menu is created first, because it becomes the parent passed to the
            // function's root menu.
            ParameterMenu groupMenu = CreateRootMenuFromFunctionGroup(metadata);
            ParameterMenu rootMenu = CreateFunctionRootMenu(metadata.Menu, groupMenu);

            foreach (var outerMenu in metadata.Menu.ChildMenus)
            {
                // Top-level menus always take their caption from NameId, which throws if NameId is
                // null. Deeper levels use GetMenuCaption and fall back to Name instead.
                var subMenu = new ParameterMenu(null)
                    {Caption = GetLocalizedStringOrId(outerMenu.NameId), Name = GetLocalizedStringOrId(outerMenu.Name), LinkedParameter = outerMenu.Link };
                CreateSubMenusFromMetadata(outerMenu, subMenu);
                rootMenu.AddChildMenu(subMenu);
            }

            // A function without a group is attached directly under the unnamed root.
            if (groupMenu == null)
            {
                return rootMenu;
            }
            groupMenu.AddChildMenu(rootMenu);
            return groupMenu;
        }

        private ParameterMenu CreateFunctionRootMenu(IMetaMenu metaMenu, IParameterMenu rootMenu)
        {
            return new ParameterMenu(rootMenu)
            {
                Caption = GetLocalizedStringOrId(metaMenu.NameId),
                Name = GetLocalizedStringOrId(metaMenu.Name)
            };
        }
        
        /// <summary>
        /// Returns null when the metadata has no function group, and CreateFunctionMenus uses that
        /// to skip the extra wrapping level.
        /// </summary>
        private ParameterMenu CreateRootMenuFromFunctionGroup(Metadata.Interfaces.IParameterMetadata metadata)
        {
            Metadata.Interfaces.IMetaFunctionGroup functionGroup = metadata.FunctionGroup;
            if (functionGroup == null)
            {
                return null;
            }
            return new ParameterMenu(null)
                       {
                           Caption = GetLocalizedStringOrId(functionGroup.NameId),
                           Name = GetLocalizedStringOrId(functionGroup.Name)
                       };
        }

        /// <summary>
        /// Copies the menu hierarchy depth first: the subtree of each child is complete before the
        /// child is added to its parent, and the order of the metadata is kept.
        /// </summary>
        private void CreateSubMenusFromMetadata(IMetaMenu metaMenu, ParameterMenu parentMenu)
        {
            foreach (var childMenu in metaMenu.ChildMenus)
            {
                var subMenu = new ParameterMenu(parentMenu)
                {
                    Name = GetLocalizedStringOrId(childMenu.Name),
                    Caption = GetMenuCaption(childMenu),
                    LinkedParameter = childMenu.Link
                };

                CreateSubMenusFromMetadata(childMenu, subMenu);
                parentMenu.AddChildMenu(subMenu);
            }
        }
    }
}
