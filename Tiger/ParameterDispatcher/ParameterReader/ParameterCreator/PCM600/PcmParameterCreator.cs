/*
 * Turns parameter metadata into parameter type data objects and collects them in one list, which
 * each call returns as an array. Each metadata parameter is first checked for valid access
 * entries, then built once if it is not a setting-group parameter, or once per setting group if it
 * is, with "_SG_{n}" appended to its native and IEC 61850 names. After the scalar properties are
 * set, access layers, value choices, conditions and default access layers are added in that order.
 * Conditions become typed cases added to each parameter's condition resolver; which case object,
 * controlling name and resolving policy are used depends on whether the controlling parameter and
 * the controlled parameter are group parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using ParameterDispatcher.ParameterReader.Metadata;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCreator.Common;
using CaseTypeData = ParameterDispatcher.ParameterReader.Typedata.CaseTypeData;
using ConditionExpression = ParameterDispatcher.ParameterReader.Typedata.ConditionExpression;
using ControllingParameter = ParameterDispatcher.ParameterReader.Typedata.ControllingParameter;
using Interfaces_ICaseTypeData = ParameterDispatcher.ParameterReader.Typedata.Interfaces.ICaseTypeData;
using EnumCase = ParameterDispatcher.ParameterReader.Typedata.EnumCase;
using EvaluationPriority = ParameterDispatcher.ParameterReader.Typedata.EvaluationPriority;
using Interfaces_IConditionExpression = ParameterDispatcher.ParameterReader.Typedata.Interfaces.IConditionExpression;
using NumericalCase = ParameterDispatcher.ParameterReader.Typedata.NumericalCase;
using ParameterTypeData = ParameterDispatcher.ParameterReader.Typedata.ParameterTypeData;
using Case = ParameterDispatcher.ParameterReader.Typedata.Case;
using PCMToolMessage = DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage;
using ParameterReaderUtils = ParameterDispatcher.ParameterReader.Utilities.Utils;
using ResourceManager = System.Resources.ResourceManager;
using ResolvingPolicy = ParameterDispatcher.ParameterReader.Typedata.ResolvingPolicy;
using StringCase = ParameterDispatcher.ParameterReader.Typedata.StringCase;


namespace ParameterDispatcher.ParameterReader.ParameterCreator.PCM600
{
    /// <summary>
    /// Builds on CommonParameterCreator, which provides the per-property getters, the access-layer
    /// and value-choice helpers, the category lookup and Nso.
    /// </summary>
    internal class PcmParameterCreator : CommonParameterCreator
    {
        #region Constructor
        public PcmParameterCreator(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider) : base(nso, resourcesProvider)
        {}
        #endregion

        #region Variables
        /// <summary>
        /// Accumulates results for the life of the instance and is never cleared, so a second
        /// CreateParameterTypeData call returns the earlier entries as well as the new ones.
        /// </summary>
        private readonly List<ParameterTypeData> _parameters = new List<ParameterTypeData>();
        #endregion

        #region Public methods
        /// <summary>
        /// Walks every metadata parameter, skips invalid ones, and dispatches on category so that a
        /// group parameter expands into one entry per setting group. The returned array holds
        /// everything in _parameters, not just this call's results.
        /// </summary>
        public IParameterTypeData[] CreateParameterTypeData(IParameterMetadata metadataModel)
        {
            // With no metadata nothing is added, so a fresh instance returns an empty array.
            if (metadataModel == null)
            {
                return _parameters.Cast<IParameterTypeData>().ToArray();
            }

            foreach (var param in metadataModel.Parameters)
            {
                // Invalid parameters are only reported through a warning message and skipped;
                // processing continues with the next parameter.
                if (IsValidParameter(param) == false)
                {
                    new PCMToolMessage(string.Format("Parameter reader: Ignoring parameter '{0}'. The parameter does not have valid visibility or access.", param.Name ?? "(no name)"), Category.Warning);
                    continue;
                }

                var parameterCategory = GetCategory(param);
                // Only ParameterFunction.Group takes the per-setting-group path; every other
                // category yields exactly one entry.
                if (parameterCategory == ParameterFunction.Group)  // i.e. SG_ represents every setting group
                {
                    CreateTypeDataForGroupParameter(param, parameterCategory);
                }
                else
                {
                    CreateTypeDataForNonGroupParameter(param, parameterCategory);
                }
            }

            return _parameters.Cast<IParameterTypeData>().ToArray();
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// A parameter is accepted only if it is not null and its access entries pass
        /// MetaAccess.IsValid. Without cases it needs at least one access entry, all valid. With
        /// cases every case's access entries must be valid, and a case with no access entries
        /// passes because All on an empty sequence is true.
        /// </summary>
        private static bool IsValidParameter(IMetaParameter metaParameter)
        {
            if (metaParameter == null)
            {
                return false;
            }
            if (metaParameter.Cases.IsEmpty())
            {
                return !metaParameter.Accesses.IsEmpty() && metaParameter.Accesses.All(MetaAccess.IsValid);
            }
            return metaParameter.Cases.All(c => c.Accesses.All(MetaAccess.IsValid));
        }

        /// <summary>
        /// With GetNumberOfSettingGroups returning 6 and a native name "X", this adds six entries
        /// "X_SG_1" to "X_SG_6", each with the same TypeId and OwnerSettingGroup "1" to "6".
        /// OwnerSettingGroup is later used to pick the matching controlling parameter for
        /// group-to-group conditions.
        /// </summary>
        private void CreateTypeDataForGroupParameter(IMetaParameter metaParameter, ParameterFunction parameterCategory)
        {
            var nor = ParameterReaderUtils.GetNumberOfSettingGroups(Nso);
            // The loop starts at 1 so the suffix and OwnerSettingGroup match setting group
            // numbers; a count of zero or less adds nothing.
            for(var i = 1; i <= nor; i++)
            {
                var parameterTypedata = new ParameterTypeData(Nso)
                {
                    TypeId = new Guid(metaParameter.Guid),
                    Lockable = IsLockable(metaParameter),
                    ParameterMultiplier = GetParameterMultiplier(metaParameter),
                    Category = parameterCategory,
                    SpaAddress = GetSpaAddess(metaParameter),
                    UnitConversion = GetUnitConversion(metaParameter),
                    OnlineHelpReference = GetOnlineHelpReference(metaParameter),
                    PassWordProtected = IsPasswordProtected(metaParameter),
                    OwnerSettingGroup = i.ToString(CultureInfo.InvariantCulture),
                    Step = GetStep(metaParameter),
                    Caption = GetCaption(metaParameter),
                    DefaultValue = GetDefaultValue(metaParameter),
                    Description = GetDesription(metaParameter),
                    Format = GetFormat(metaParameter),
                    IEC61850Name = string.Format("{0}_SG_{1}", GetIec61850Name(metaParameter), i),
                    MaximumValue = GetMaximumValue(metaParameter),
                    MinimumValue = GetMinimumValue(metaParameter),
                    NativeName = string.Format("{0}_SG_{1}", GetNativeName(metaParameter), i),
                    NativeReperesentation = GetNativeRepresentation(metaParameter),
                    Type = GetParameterType(metaParameter),
                    Unit = GetUnit(metaParameter)
                };

                // Access layers and value choices go in before conditions, and the
                // default-access-layer step runs last, after everything else on the entry is set.
                AddAccessLayers(parameterTypedata, metaParameter);
                AddValueChoices(parameterTypedata, metaParameter);
                AddConditions(parameterTypedata, metaParameter);
                AddDefaultAccessLayersIfTypedataIsBroken(parameterTypedata, metaParameter);
                _parameters.Add(parameterTypedata);
            }
        }

        /// <summary>
        /// Builds a single entry with an empty OwnerSettingGroup and unsuffixed names, then runs
        /// the same post-processing steps as the group path.
        /// </summary>
        private void CreateTypeDataForNonGroupParameter(IMetaParameter metaParameter, ParameterFunction parameterCategory)
        {
            var parameterTypedata = new ParameterTypeData(Nso)
            {
                TypeId = new Guid(metaParameter.Guid),
                Lockable = IsLockable(metaParameter),
                ParameterMultiplier = GetParameterMultiplier(metaParameter),
                Category = parameterCategory,
                SpaAddress = GetSpaAddess(metaParameter),
                UnitConversion = GetUnitConversion(metaParameter),
                OnlineHelpReference = GetOnlineHelpReference(metaParameter),
                PassWordProtected = IsPasswordProtected(metaParameter),
                OwnerSettingGroup = string.Empty,
                Step = GetStep(metaParameter),
                Caption = GetCaption(metaParameter),
                DefaultValue = GetDefaultValue(metaParameter),
                Description = GetDesription(metaParameter),
                Format = GetFormat(metaParameter),
                IEC61850Name = GetIec61850Name(metaParameter),
                MaximumValue = GetMaximumValue(metaParameter),
                MinimumValue = GetMinimumValue(metaParameter),
                NativeName = GetNativeName(metaParameter),
                NativeReperesentation = GetNativeRepresentation(metaParameter),
                Type = GetParameterType(metaParameter),
                Unit = GetUnit(metaParameter)
            };

            AddAccessLayers(parameterTypedata, metaParameter);
            AddValueChoices(parameterTypedata, metaParameter);
            AddConditions(parameterTypedata, metaParameter);
            AddDefaultAccessLayersIfTypedataIsBroken(parameterTypedata, metaParameter);
            // Runs before the entry is added, so when this is the active setting group parameter
            // the number-of-setting-groups entry lands in the list just ahead of it.
            CreateNumberOfSettingGroupsParameterIfNeeded(parameterTypedata);
            _parameters.Add(parameterTypedata);
        }

        /// <summary>
        /// Adds an extra numerical configuration parameter only when the entry's native name
        /// matches the active setting group name exactly; any other parameter returns straight
        /// away.
        /// </summary>
        private void CreateNumberOfSettingGroupsParameterIfNeeded(IParameterTypeData parameterTypedata)
        {
            const string actSgNativeName = "LD0.LLN0.SGCB.ActSG";
            if (parameterTypedata.NativeName != actSgNativeName)
            {
                return;
            }

            // The default comes from the current setting group count and is limited to the range 4
            // to 6 with whole-number format "#". It gets no access layers, value choices or
            // conditions.
            var numberOfSettingGroupsParameter = new ParameterTypeData(Nso)
            {
                Type = ParameterType.Numerical,
                NativeName = "LD0.LLN0.SGCB.NumOfSG",
                IEC61850Name = "LD0.LLN0.SGCB.NumOfSG",
                Caption = "Number of setting groups",
                Lockable = false,
                TypeId = new Guid("c27e013c-ffec-4775-9513-68a3c24a23c3"),
                DefaultValue = ParameterReaderUtils.GetNumberOfSettingGroups(Nso),
                MaximumValue = 6,
                MinimumValue = 4,
                Format = "#",
                Category = ParameterFunction.Configuration
            };

            _parameters.Add(numberOfSettingGroupsParameter);
        }
        #endregion Private methods

        #region Resolve parameter conditions

        /// <summary>
        /// Parameter-specific cases are added first, then the function on/off rule of the parent
        /// metadata model that owns this parameter.
        /// </summary>
        private void AddConditions(ParameterTypeData parameterTypedata, IMetaParameter metaParameter)
        {
            AddParameterConditions(parameterTypedata, metaParameter);
            AddFunctionOnOffRule(parameterTypedata, metaParameter.Parent);
        }

        /// <summary>
        /// Each metadata case becomes one or more typed cases depending on the group relationship
        /// between controller and controlled parameter. Only GroupControlsNonGroup adds several
        /// cases for one metadata case, one per setting group.
        /// </summary>
        private void AddParameterConditions(ParameterTypeData parameterTypedata, IMetaParameter metaParameter)
        {
            foreach (var metaCase in metaParameter.Cases)
            {
                // The comparison uses the entry's native name, which for group entries already
                // carries the "_SG_n" suffix.
                if (parameterTypedata.NativeName == metaCase.Condition.ControllingParameter.Name)
                {
                    // Skip "group condition" conditions because it does not make any sense to calculate .._SG_x parameters from .ActSG
                    continue;
                }

                var conditionType = GetConditionType(parameterTypedata, metaCase.Condition);
                switch (conditionType)
                {
                    case CaseType.Invalid:
                        // GetConditionType assigns one of the four real kinds for any pair of
                        // categories, so in practice this branch is not reached.
                        throw new Exception("ConditionType is invalid.");
                    case CaseType.GroupControlsGroup:
                        CreateGroupConditionForGroup(metaCase, conditionType, parameterTypedata);
                        break;
                    case CaseType.GroupControlsNonGroup:
                        CreateGroupConditionsForNonGroup(metaCase, conditionType, parameterTypedata);
                        break;
                    case CaseType.NonGroupControlsGroup:
                    case CaseType.NonGroupControlsNonGroup:
                        CreateNonGroupCondition(metaCase, conditionType, parameterTypedata);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The rule comes from the parent model and is applied to each of its parameters that it
        /// does not itself control. A missing rule adds nothing.
        /// </summary>
        private void AddFunctionOnOffRule(ParameterTypeData parameterTypedata, IParameterMetadata metadataModel)
        {
            if (metadataModel.FunctionOnOffRule == null)
            {
                return;
            }

            var functionRule = metadataModel.FunctionOnOffRule;
            // Without this skip the controlling parameter would be given a case that depends on
            // its own value.
            if (functionRule.Condition.ControllingParameter.Name == parameterTypedata.NativeName)
            {
                // Skip rule if controlling parameter is associated parameter itself
                return;
            }

            var conditionType = GetConditionType(parameterTypedata, functionRule.Condition);
            switch (conditionType)
            {
                case CaseType.Invalid:
                case CaseType.GroupControlsGroup:
                case CaseType.GroupControlsNonGroup:
                    // Function on/off rules only accept a non-group controlling parameter; a group
                    // controlling parameter stops parameter creation with an exception.
                    throw new Exception("ConditionType is invalid or unsupported.");
                case CaseType.NonGroupControlsGroup:
                case CaseType.NonGroupControlsNonGroup:
                    CreateFunctionOnOffRule(parameterTypedata, functionRule, conditionType);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The case is built from the rule's condition and its type data only sets
        /// IsParameterVisible to false, so it carries no caption, limits or access layers of its
        /// own.
        /// </summary>
        private static void CreateFunctionOnOffRule(ParameterTypeData parameterTypedata, IMetaFunctionRule functionRule, CaseType caseType)
        {
            var typedCase = CreateTypedCase(functionRule.Condition);
            typedCase.Policy = GetCaseResolvingPolicy(caseType);
            // Highest priority sets this case above the Normal priority used for ordinary
            // parameter cases.
            typedCase.Priority = EvaluationPriority.Highest;
            typedCase.ControllingParameter = new ControllingParameter
            {
                FunctionId = functionRule.Condition.ControllingParameter.Id,
                Name = functionRule.Condition.ControllingParameter.Name
            };
            typedCase.TypeData = new CaseTypeData
            {
                IsParameterVisible = false
            };
            parameterTypedata.ConditionResolver.AddCase(typedCase);
        }

        /// <summary>
        /// Compares the controlling parameter's category with the controlled entry's category. For
        /// example, a group controlling parameter and a non-group entry give GroupControlsNonGroup,
        /// and two non-group parameters give NonGroupControlsNonGroup.
        /// </summary>
        private static CaseType GetConditionType(IParameterTypeData_v11 parameterTypedata, IMetaCondition metaCondition)
        {
            var controllingParameterCategory = GetControllingParameterCategory(metaCondition);
            var conditionType = CaseType.Invalid;
            if (controllingParameterCategory == ParameterFunction.Group && parameterTypedata.Category == ParameterFunction.Group)
            {
                conditionType = CaseType.GroupControlsGroup;
            }
            else if (controllingParameterCategory == ParameterFunction.Group && parameterTypedata.Category != ParameterFunction.Group)
            {
                conditionType = CaseType.GroupControlsNonGroup;
            }
            else if (controllingParameterCategory != ParameterFunction.Group && parameterTypedata.Category == ParameterFunction.Group)
            {
                conditionType = CaseType.NonGroupControlsGroup;
            }
            else if (controllingParameterCategory != ParameterFunction.Group && parameterTypedata.Category != ParameterFunction.Group)
            {
                conditionType = CaseType.NonGroupControlsNonGroup;
            }
            else
            {
                throw new Exception("Unknown condition type");
            }
            return conditionType;
        }

        /// <summary>
        /// Used for both non-group controller kinds: the controlling name is taken as is, because a
        /// non-group parameter exists once under its plain name.
        /// </summary>
        private void CreateNonGroupCondition(IMetaCase metaCase, CaseType conditionType, ParameterTypeData parameterTypedata)
        {
            var typedCase = CreateCaseWithoutControllingParameter(metaCase, conditionType);
            typedCase.ControllingParameter = new ControllingParameter
            {
                FunctionId = metaCase.Condition.ControllingParameter.Id,
                Name = metaCase.Condition.ControllingParameter.Name
            };
            parameterTypedata.ConditionResolver.AddCase(typedCase);
        }

        /// <summary>
        /// A group controller exists once per setting group, so a non-group entry gets one case per
        /// group. With noss equal to 4 and controller "Y", cases for "Y_SG_1" to "Y_SG_4" are
        /// added, all with the SettingGroupDependent policy.
        /// </summary>
        private void CreateGroupConditionsForNonGroup(IMetaCase metaCase, CaseType conditionType, ParameterTypeData parameterTypedata)
        {
            var noss = ParameterReaderUtils.GetNumberOfSettingGroups(Nso);
            for (var i = 1; i <= noss; i++)
            {
                var typedCase = CreateCaseWithoutControllingParameter(metaCase, conditionType);
                typedCase.ControllingParameter = new ControllingParameter
                {
                    FunctionId = metaCase.Condition.ControllingParameter.Id,
                    Name = string.Format("{0}_SG_{1}", metaCase.Condition.ControllingParameter.Name, i)
                };
                parameterTypedata.ConditionResolver.AddCase(typedCase);
            }
        }

        /// <summary>
        /// Ties a group entry to the same setting group of the controller. An entry with
        /// OwnerSettingGroup "3" and controller "Y" is controlled by "Y_SG_3".
        /// </summary>
        private void CreateGroupConditionForGroup(IMetaCase metaCase, CaseType conditionType, ParameterTypeData parameterTypedata)
        {
            var typedCase = CreateCaseWithoutControllingParameter(metaCase, conditionType);
            typedCase.ControllingParameter = new ControllingParameter
            {
                FunctionId = metaCase.Condition.ControllingParameter.Id,
                Name = string.Format("{0}_SG_{1}", metaCase.Condition.ControllingParameter.Name, parameterTypedata.OwnerSettingGroup)
            };
            parameterTypedata.ConditionResolver.AddCase(typedCase);
        }

        /// <summary>
        /// Shared by all ordinary parameter conditions; callers must set ControllingParameter
        /// before adding the case, since it is left unset here.
        /// </summary>
        private Case CreateCaseWithoutControllingParameter(IMetaCase metaCase, CaseType type)
        {
            var typedCase = CreateTypedCase(metaCase.Condition);
            typedCase.TypeData = CreateCaseTypeData(metaCase);
            typedCase.Policy = GetCaseResolvingPolicy(type);
            // Normal priority ranks parameter cases below the Highest-priority function on/off
            // rule.
            typedCase.Priority = EvaluationPriority.Normal;
            return typedCase;
        }

        /// <summary>
        /// Only GroupControlsNonGroup yields SettingGroupDependent, matching the
        /// one-case-per-setting-group expansion. Invalid falls out of the switch and returns
        /// ResolvingPolicy.Invalid, and a value outside the enum throws.
        /// </summary>
        private static ResolvingPolicy GetCaseResolvingPolicy(CaseType type)
        {
            switch (type)
            {
                case CaseType.Invalid:
                    break;
                case CaseType.GroupControlsGroup:
                case CaseType.NonGroupControlsGroup:
                case CaseType.NonGroupControlsNonGroup:
                    return Typedata.ResolvingPolicy.Standalone;
                case CaseType.GroupControlsNonGroup:
                    return Typedata.ResolvingPolicy.SettingGroupDependent;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
            return Typedata.ResolvingPolicy.Invalid;
        }

        /// <summary>
        /// The case class follows the controlling parameter's data type, not the controlled
        /// parameter's type. Enum and MultiChoice share EnumCase, and every caller keeps the
        /// default invertCondition of false.
        /// </summary>
        private static Case CreateTypedCase(IMetaCondition metaCondition, bool invertCondition = false)
        {
            var parameterType = GetParameterType(metaCondition.ControllingParameter.DataType);
            var condition = CreateConditionExpression(metaCondition);
            Case typedCase;
            switch (parameterType)
            {
                case ParameterType.Numerical:
                    typedCase = new NumericalCase(condition, invertCondition);
                    break;
                case ParameterType.Enum:
                case ParameterType.MultiChoice:
                    typedCase = new EnumCase(condition, invertCondition);
                    break;
                case ParameterType.String:
                    typedCase = new StringCase(condition, invertCondition);
                    break;
                case ParameterType.BitMask:
                    // Bit-mask controlling parameters cannot be used in conditions and stop
                    // parameter creation with an exception.
                    throw new ArgumentException(string.Format("Unsupported parameter type \"{0}\"", parameterType));
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return typedCase;
        }

        /// <summary>
        /// Passes the metadata operator and value through unchanged; interpreting them is left to
        /// the case classes.
        /// </summary>
        private static Interfaces_IConditionExpression CreateConditionExpression(IMetaCondition metaCondition)
        {
            return new ConditionExpression(metaCondition.Operator, metaCondition.Value);
        }

        /// <summary>
        /// Builds the type data a case carries, using the same getters as the parameter itself but
        /// reading them from the case metadata, then adds the case's own access layers and value
        /// choices.
        /// </summary>
        private Interfaces_ICaseTypeData CreateCaseTypeData(IMetaParameterType metaCase)
        {
            var caseTypedata = new CaseTypeData
            {
                Caption = GetCaption(metaCase),
                Description = GetDesription(metaCase),
                Format = GetFormat(metaCase),
                MaximumValue = GetMaximumValue(metaCase),
                MinimumValue = GetMinimumValue(metaCase),
                Unit = GetUnit(metaCase),
                Step = GetStep(metaCase),
                Type = GetParameterType(metaCase),
                IsLockable = IsLockable(metaCase),
                IsParameterVisible = IsFunctionVisible(metaCase),
                IsPasswordProtected = IsPasswordProtected(metaCase)
            };
            AddAccessLayers(caseTypedata, metaCase);
            AddValueChoices(caseTypedata, metaCase);
            return caseTypedata;
        }

        /// <summary>
        /// The controlling parameter's DataCategory is mapped with the same function lookup used
        /// for parameters, so both sides of GetConditionType compare ParameterFunction values.
        /// </summary>
        private static ParameterFunction GetControllingParameterCategory(IMetaCondition metaCondition)
        {
            var category = metaCondition.ControllingParameter.DataCategory;
            return GetParameterFunctionEnum(category);
        }

        /// <summary>
        /// With no access entries the case counts as visible. Otherwise visibility comes from the
        /// first access entry, where a missing Visible value also counts as visible.
        /// </summary>
        private static bool IsFunctionVisible(IMetaParameterType metaParameterType)
        {
            if (metaParameterType.Accesses.IsEmpty())
            {
                return true;
            }

            VerifyCaseVisibilities(metaParameterType);

            // Base visibility for all access layers is taken from the first item
            var firstAccess = metaParameterType.Accesses.First();
            return firstAccess.Visible.HasValue == false || firstAccess.Visible.Value;
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without DEBUG
        /// defined, so the all-entries-share-the-same-visibility check only throws in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void VerifyCaseVisibilities(IMetaParameterType metaParameterType)
        {
            var allAreEqual = metaParameterType.Accesses.AllEqual(a => a.Visible);
            if (allAreEqual == false)
            {
                throw new Exception("Visibility is not same in access elements!");
            }
        }

        /// <summary>
        /// The four real values name which side of a condition is a setting-group parameter:
        /// controller first, then the controlled parameter. Invalid is zero, the default value of
        /// the enum.
        /// </summary>
        private enum CaseType
        {
            Invalid = 0,
            GroupControlsGroup = 1,
            NonGroupControlsGroup = 2,
            GroupControlsNonGroup = 3,
            NonGroupControlsNonGroup = 4
        }
        #endregion Resolve parameter conditions
    }
}
