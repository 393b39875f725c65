/*
 * Builds the PCM600 parameter menu tree for one function from parameter metadata and the navigator
 * structure object. CreateParameterMenu first records which parameters pass MetaAccess.IsValid,
 * then copies the function's metadata menu into ParameterMenu nodes while dropping links to any
 * parameter not recorded. It then replaces each item linked to a setting-group parameter with one
 * copy per setting group. In DEBUG builds it finally checks every remaining link. The valid-name
 * set is an instance field that is added to and never cleared, so names from earlier calls on the
 * same instance stay in it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.Metadata;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCreator.Common;
using ParameterDispatcher.ParameterReader.Typedata;
using ParameterDispatcher.ParameterReader.Utilities;
using ConPackUtil = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.PCM600
{
    internal class PcmMenuCreator : CommonMenuCreator
    {
        #region Attributes
        /// <summary>
        /// Names of parameters judged valid by InitializeValidParameters; both
        /// CreateSubMenusFromMetadata and ValidateMenuTypedata read it.
        /// </summary>
        private readonly HashSet<string> _validParameters = new HashSet<string>();
        #endregion

        #region Ctor
        public PcmMenuCreator(IPCMNavigatorStructureObject nso, ConPackUtil.IResourceManagerProvider resourcesProvider)
            : base(nso, resourcesProvider)
        {
            // The product check runs before the instance is usable, so the rest of the class can
            // assume PCM600 rules, such as the "_SG_n" link suffix.
            Utils.ThrowIfRunningUnsupportedProduct(nso, "PCM600");
        }
        #endregion

        #region Methods
        public IParameterMenu CreateParameterMenu(IParameterMetadata metadata)
        {
            // Callers must handle a null result when the metadata has no menu or no function
            // group.
            if (metadata == null || metadata.Menu == null || metadata.FunctionGroup == null)
            {
                return null;
            }
            // The order matters: the valid set must be filled before building filters links, and
            // splitting into setting groups must come before validation, which strips the "_SG_"
            // suffix the split adds.
            InitializeValidParameters(metadata);
            var menu = CreateCompleteMenu(metadata);
            AddSettingGroupMenusIfNeeded(menu, metadata);
            ValidateMenuTypedata(menu);
            return menu;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed in release builds, so
        /// the exception can only surface in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateMenuTypedata(ParameterMenu menu)
        {
            var parameterMenus = menu.DescendantsAndSelf().Where(m => !String.IsNullOrEmpty(m.LinkedParameter));
            var notValidParameters = new List<string>();
            foreach (var parameterMenu in parameterMenus)
            {
                string parameterName;
                // Suffixed links are reduced to their base name before lookup, e.g. "Gain_SG_2"
                // has "_SG_" at index 4, and Remove(4) leaves "Gain".
                if (parameterMenu.LinkedParameter.Contains("_SG_"))
                {
                    var index = parameterMenu.LinkedParameter.IndexOf("_SG_", 0, StringComparison.InvariantCultureIgnoreCase);
                    parameterName = parameterMenu.LinkedParameter.Remove(index);
                }
                else
                {
                    parameterName = parameterMenu.LinkedParameter;
                }

                if (!_validParameters.Contains(parameterName))
                {
                    notValidParameters.Add(parameterName);
                }
            }

            if (notValidParameters.IsEmpty())
            {
                return;
            }

            // Joins the invalid names with commas and no trailing comma, e.g. ["A","B"] gives
            // "A,B".
            var stringBuilder = new System.Text.StringBuilder();
            for (var i = 0; i < notValidParameters.Count; i++)
            {
                var parameterName = notValidParameters[i];
                if (i < (notValidParameters.Count - 1))
                {
                    stringBuilder.Append(parameterName).Append(",");
                }
                else
                {
                    stringBuilder.Append(parameterName);
                }
            }
            throw new Exception(String.Format("ParameterMenu contains the following parameter links that are not valid for PCM600: {0}.", stringBuilder));
        }

        /// <summary>
        /// A parameter with its own accesses is valid only if every one passes MetaAccess.IsValid.
        /// Without them, every access of every case must pass, and a case with no accesses passes,
        /// because All on an empty sequence is true. A parameter with neither accesses nor cases is
        /// always valid.
        /// </summary>
        private void InitializeValidParameters(IParameterMetadata metadata)
        {
            foreach (var param in metadata.Parameters)
            {
                if (!param.Accesses.IsEmpty())
                {
                    if (param.Accesses.All(MetaAccess.IsValid))
                    {
                        _validParameters.Add(param.Name);
                    }
                }
                else if (!param.Cases.IsEmpty())
                {
                    if (param.Cases.All(c => c.Accesses.All(MetaAccess.IsValid)))
                    {
                        _validParameters.Add(param.Name);
                    }
                }
                else
                {
                    _validParameters.Add(param.Name);
                }
            }            
        }

        /// <summary>
        /// Create a ParameterMenu based on a the IParameterMetadatas menu and the NSO.
        /// </summary>
        private ParameterMenu CreateCompleteMenu(IParameterMetadata metadata)
        {
            var functionGroupMenu = FindFunctionGroupMenu(metadata);
            var functionMenu = FindFunctionMenu(functionGroupMenu, metadata.FunctionData.Name);
            // The root has no parent and mirrors the function menu. Its children come from the
            // function menu's children, possibly under an extra localized level.
            var parentParameterMenu = new ParameterMenu(null)
            {
                Name = functionMenu.Name,
                Caption = GetMenuCaption(functionMenu),
                LinkedParameter = functionMenu.Link
            };
            var specialLocalizedMenu = AddSpecialLocalizedMenu(parentParameterMenu, metadata);
            CreateSubMenusFromMetadata(functionMenu, specialLocalizedMenu);
            return parentParameterMenu;
        }

        /// <summary>
        /// Picks the last descendant (or the group menu itself) whose name equals the function name
        /// and that has no link, so only folder nodes match. If none match, the group menu is used.
        /// </summary>
        private static IMetaMenu FindFunctionMenu(IMetaMenu functionGroupMenu, string functionName)
        {
            return functionGroupMenu.DescendantsAndSelf().LastOrDefault(e => e.Name == functionName && String.IsNullOrEmpty(e.Link)) ?? functionGroupMenu;
        }

        private IMetaMenu FindFunctionGroupMenu(IParameterMetadata metadata)
        {
            // Uses the nearest FUNCTION_GROUP ancestor, or the NSO itself when there is none. Its
            // caption is matched against unlinked menu names, the last match wins, and the root
            // menu is the fallback.
            var functionGroupNso = Nso.GetParent(DataStructureObjectType.FUNCTION_GROUP) ?? Nso;
            var functionGroupMenu = metadata.Menu.DescendantsAndSelf().LastOrDefault(e => functionGroupNso != null && e.Name == functionGroupNso.Caption && String.IsNullOrEmpty(e.Link)) ?? metadata.Menu;
            return functionGroupMenu;
        }

        private ParameterMenu AddSpecialLocalizedMenu(ParameterMenu parent, IParameterMetadata metadata)
        {
            var functionData = metadata.FunctionData;
            // When the localized function name equals the NSO caption, no extra level is added and
            // children attach directly to the root.
            var localizedName = GetLocalizedStringOrDefault(functionData.NameId) ?? functionData.Name;
            if (localizedName == Nso.Caption)
            {
                return parent;
            }

            var result = new ParameterMenu(parent)
            {
                Name = GetLocalizedStringOrId(functionData.DecriptionId),
                Caption = localizedName
            };
            parent.AddChildMenu(result);
            return result;
        }

        private void CreateSubMenusFromMetadata(IMetaMenu metaMenu, ParameterMenu parentMenu)
        {
            foreach (var child in metaMenu.ChildMenus)
            {
                // A link to a parameter outside the valid set drops that item and its whole
                // subtree. Unlinked folders are kept even if all their children are dropped.
                if (!String.IsNullOrEmpty(child.Link) && !_validParameters.Contains(child.Link))
                {
                    continue;
                }

                var menu = new ParameterMenu(parentMenu)
                {
                    Name = GetLocalizedStringOrId(child.NameId),
                    Caption = GetMenuCaption(child),
                    LinkedParameter = child.Link
                };
                // The child's subtree is built fully before the child is attached, so the parent
                // receives finished nodes.
                CreateSubMenusFromMetadata(child, menu);
                parentMenu.AddChildMenu(menu);
            }
        }

        private void AddSettingGroupMenusIfNeeded(ParameterMenu menu, IParameterMetadata metadata)
        {
            var settingGroupParameters = CreateSettinGroupParameterMappings(metadata);
            // Descendants leaves out the root, so the root's own link is never split into setting
            // groups.
            var menusWithSettingGroupParameterLink = menu.Descendants().Where(e => !String.IsNullOrEmpty(e.LinkedParameter) && settingGroupParameters.Contains(e.LinkedParameter)).ToList();
            if (menusWithSettingGroupParameterLink.IsEmpty())
            {
                return;
            }

            // Distinct by parent, so each parent gets one set of setting-group folders however
            // many of its children are split.
            var allParents = menusWithSettingGroupParameterLink.DistinctBy(e => e.Parent).Select(e => e.Parent).Cast<ParameterMenu>();
            var numberOfSettingGroups = Utils.GetNumberOfSettingGroups(Nso);
            var newParentMenuToTopLevelSettingGroupMenusMapping = new Dictionary<ParameterMenu, IList<ParameterMenu>>();
            foreach (var parentMenu in allParents)
            {
                // Appends numberOfSettingGroups new folders to the end of this parent's children.
                var groupMenus = CreateTopLevelSettingGroupMenus(numberOfSettingGroups, parentMenu);
                // Parents are keyed by instance, so parents that share a name each get their own entry.
                newParentMenuToTopLevelSettingGroupMenusMapping.Add(parentMenu, groupMenus);
            }

            foreach (var menuWithSettingGroupParameterLink in menusWithSettingGroupParameterLink)
            {
                // Every parent in the list was added as a key above.
                if (!newParentMenuToTopLevelSettingGroupMenusMapping.ContainsKey((ParameterMenu)menuWithSettingGroupParameterLink.Parent))
                {
                    continue;
                }

                var settingGroupMenus = newParentMenuToTopLevelSettingGroupMenusMapping[(ParameterMenu)menuWithSettingGroupParameterLink.Parent];
                // With 3 setting groups, an item linked to "Gain" gets copies linked to
                // "Gain_SG_1", "Gain_SG_2" and "Gain_SG_3", one under each group folder of the
                // same parent.
                for (var i = 0; i < numberOfSettingGroups; i++)
                {
                    var settingGroupMenu = settingGroupMenus[i];
                    var newMenu = new ParameterMenu(settingGroupMenu)
                    {
                        Name = menuWithSettingGroupParameterLink.Name,
                        Caption = menuWithSettingGroupParameterLink.Caption,
                        LinkedParameter = String.Format("{0}_SG_{1}", menuWithSettingGroupParameterLink.LinkedParameter, i + 1)
                    };
                    settingGroupMenu.AddChildMenu(newMenu);
                }

                var parent = menuWithSettingGroupParameterLink.Parent as ParameterMenu;
                if (parent != null)
                {
                    // Removal goes through the parent rather than the list being enumerated, so
                    // the foreach is unaffected. The original item then exists only as its
                    // per-group copies.
                    parent.RemoveMenu(menuWithSettingGroupParameterLink);
                }
            }
        }

        private IList<ParameterMenu> CreateTopLevelSettingGroupMenus(int numberOfSettingGroups, ParameterMenu parent)
        {
            var menus = new List<ParameterMenu>(numberOfSettingGroups);
            for (var i = 0; i < numberOfSettingGroups; i++)
            {
                var menu = new ParameterMenu(parent)
                {
                    Name = String.Format("{0} {1}", GetLocalizedStringOrId("settingGroup"), i + 1),
                    Caption = String.Format("{0} {1}", GetLocalizedStringOrId("settingGroup"), i + 1)
                };
                parent.AddChildMenu(menu);
                menus.Add(menu);
            }
            return menus;
        }

        private static HashSet<String> CreateSettinGroupParameterMappings(IParameterMetadata metadata)
        {
            // A parameter counts as a setting-group parameter when its own values, or any case's
            // values, have the data category "settingGroup".
            var hash = CollectionExtensions.ToHashSet(metadata.Parameters.Where(e => (e.Values != null && e.Values.DataCategory == "settingGroup") || (!e.Cases.IsEmpty() && e.Cases.Any(c => c.Values.DataCategory == "settingGroup"))).Select(e => e.Name));
            return hash;
        }
    }
    #endregion
}
