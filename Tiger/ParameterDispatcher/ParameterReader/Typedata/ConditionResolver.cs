using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using ParameterDispatcher.ParameterReader.Exceptions;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Class decides wether new case has to be applied or not.
    /// </summary>
    /// <remarks>
    /// When case should be applied ValueChanging should be fired but if IsParameterVisible is false,
    /// ValueChanges_End should be fired. 
    /// If "DimmParamValue" is equal to "NonDimmParamValue" no case should be applied because nothing will change.
    /// </remarks>
    internal class ConditionResolver : IConditionResolver
    {
        /// <summary>
        /// Resolved on first use so that constructing a resolver needs neither service; a missing
        /// service throws only when a case is first resolved or restored.
        /// </summary>
        private readonly Lazy<IParameterDataServer> _parameterDataServer;
        private readonly Lazy<IParameterCacheBroker> _parameterCacheBroker;
        private readonly IPCMNavigatorStructureObject _iedNso;
        private readonly IPCMNavigatorStructureObject _functionNso;

        /// <summary>
        /// At most one highest priority case; a second one throws only in DEBUG builds, otherwise
        /// it silently replaces the first.
        /// </summary>
        private ICase _highestPriorityCase;
        /// <summary>
        /// Case chosen by the last resolution; null after the highest priority case stops matching,
        /// so normal cases are evaluated again.
        /// </summary>
        private ICase _activeCase; 

        /// <summary>
        /// Normal priority cases keyed by controlling parameter name, kept in insertion order
        /// within each list.
        /// </summary>
        private readonly Dictionary<string, List<ICase>> _cases = new Dictionary<string, List<ICase>>();
  
        /// <summary>
        /// Stores cases having IsParameterVisible equal to false, because these cases are needed to be known for cooperation of setting group dependent parameters.
        /// </summary>
        /// <remarks>If a controlling parameter of a Dimming Parameter falls into a new Dimming Case which has the same expression as already stored,
        /// this case will not be stored again, because ORs together one Dimming Case is enough.</remarks>
        private readonly List<ICase> _dimmingCases = new List<ICase>();

        /// <summary>
        /// Stores setting group parameters for setting group dependent parameters.
        /// </summary>
        private readonly Dictionary<string, List<IEditedParameter>> _groupParameters = new Dictionary<string, List<IEditedParameter>>();

        /// <summary>
        /// The static instance of <see cref="ICaseTypeData"/> which is used when none of the cases match.
        /// </summary>
        private static readonly ICaseTypeData _defaultTypeData = new CaseTypeData
        {
            IsParameterVisible = true
        };


        public ConditionResolver(IPCMNavigatorStructureObject functionNso, IPCMNavigatorStructureObject iedNso)
        {
            if (functionNso == null)
            {
                throw new ArgumentNullException("functionNso");
            }
            if (iedNso == null)
            {
                throw new ArgumentNullException("iedNso");
            }

            _functionNso = functionNso;
            _iedNso = iedNso;
            _parameterDataServer = new Lazy<IParameterDataServer>(() => GetParameterDataServer(_iedNso));
            _parameterCacheBroker = new Lazy<IParameterCacheBroker>(() => GetParameterCacheBroker(_iedNso));
        }

        private static IParameterCacheBroker GetParameterCacheBroker(IPCMNavigatorStructureObject iedNso)
        {
            var parameterCache = iedNso.PCMObjectType as IParameterCacheBroker;
            if (parameterCache == null)
            {
                throw new Exception("Could not get parameter cache broker instance.");
            }
            return parameterCache;
        }

        private static IParameterDataServer GetParameterDataServer(IPCMNavigatorStructureObject iedNso)
        {
            var parameterDataServer = iedNso.Kernel.GetServiceTool("ParameterDataServer") as IParameterDataServer;
            if (parameterDataServer == null)
            {
                throw new Exception("Could not get parameter data server instance.");
            }
            return parameterDataServer;
        }


        /// <summary>
        /// Adds the specified <paramref name="case"/> to the internal representation of all cases.
        /// </summary>
        /// <param name="case">The <see cref="ICase"/> to add.</param>
        /// <exception cref="ArgumentNullException"><paramref name="case"/> is <b>null</b>.</exception>
        public void AddCase(ICase @case)
        {
            if (@case == null)
            {
                throw new ArgumentNullException("case");
            }

            switch (@case.Priority)
            {
                // Invalid cases are dropped and never take part in resolution.
                case EvaluationPriority.Invalid:
                    break;
                case EvaluationPriority.Highest:
                    CheckIfHighestPriorityCaseExists();
                    _highestPriorityCase = @case;
                    break;
                case EvaluationPriority.Normal:

                    List<ICase> cases;
                    if (_cases.ContainsKey(@case.ControllingParameter.Name))
                    {
                        cases = _cases[@case.ControllingParameter.Name];
                        cases.Add(@case);
                    }
                    else
                    {
                        cases = new List<ICase> { @case };
                        _cases.Add(@case.ControllingParameter.Name, cases);
                    }

                    // Only hidden setting group dependent cases are remembered, because hiding
                    // needs every setting group value to fall into some hiding case.
                    if (@case.TypeData.IsParameterVisible == false && @case.Policy == ResolvingPolicy.SettingGroupDependent)
                    {
                        CacheSettingGroupDependentDimmingCases(@case);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CacheSettingGroupDependentDimmingCases(ICase @case)
        {
            // Expressions are ORed together, so one case per distinct expression is enough.
            bool wasAlreadyAdded = _dimmingCases.Any(dimmingCase => dimmingCase.Expression.Equals(@case.Expression));
            if (!wasAlreadyAdded)
            {
                _dimmingCases.Add(@case);
            }
        }

        /// <summary>
        /// Compiled out of release builds, where a duplicate highest priority case overwrites the
        /// stored one without error.
        /// </summary>
        [Conditional("DEBUG")]
        private void CheckIfHighestPriorityCaseExists()
        {
            if (_highestPriorityCase != null)
            {
                throw new Exception("The highest priority case already exists.");
            }
        }


        /// <summary>
        /// Resolves the condition for specified <paramref name="nativeName"/> and <paramref name="newValue"/> and returns proper <see cref="ICaseTypeData"/>.
        /// </summary>
        /// <exception cref="ConditionResolvingException">No condition resolved for specified parameter <paramref name="nativeName"/> with <paramref name="newValue"/>.</exception>
        public ICaseTypeData ResolveCondition(string nativeName, IPCMNavigatorStructureObject functionNso, object newValue)
        {
            // The highest priority case wins; normal cases are tried only when it does not apply
            // to this parameter, which it signals by returning null.
            ICaseTypeData caseTypeData = ResolveHighestPriorityCase(nativeName, functionNso, newValue) ??
                                         ResolveNormalPriorityCases(nativeName, functionNso, newValue);

            if (caseTypeData == null)
            {
                throw new ConditionResolvingException(
                 string.Format("Could not resolve any condition for dependent parameter '{0}' with value '{1}'.", nativeName, newValue));
            }

            return caseTypeData;
        }


        private ICaseTypeData ResolveNormalPriorityCases(string nativeName, IPCMNavigatorStructureObject functionNso, object newValue)
        {
            // skip if active case exists and that one is the highest priority case
            if (IsHighestPriorityCaseActive())
            {
                return CaseTypeData.Empty;
            }

            // Throws ConditionResolvingException when no case or more than one case matches the
            // value.
            _activeCase = GetMatchingCase(nativeName, newValue);

            bool apply = false;
            switch (_activeCase.Policy)
            {
                case ResolvingPolicy.Standalone:
                    apply = true;
                    break;
                case ResolvingPolicy.SettingGroupDependent:
                    if (_activeCase.TypeData.IsParameterVisible == false)
                    {
                        // Values of the same parameter in every setting group, for example
                        // P_SG_1..P_SG_4 with four groups.
                        var groupValues = GetGroupParameterValues(_activeCase.ControllingParameter.Name, functionNso);
                        // The parameter is hidden only if every group value hits a hiding case;
                        // one visible group keeps it visible. With no group values All is true, so
                        // the case applies.
                        if (groupValues.All(val => _dimmingCases.Any(dim => dim.EvaluateCondition(val))))
                        {
                            apply = true;
                        }
                    }
                    else
                    {
                        apply = true;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Empty type data tells the caller to leave the current state untouched.
            return apply ? _activeCase.TypeData : CaseTypeData.Empty;
        }

        private bool IsHighestPriorityCaseActive()
        {
            return _activeCase != null && ReferenceEquals(_activeCase, _highestPriorityCase);
        }

        private ICaseTypeData ResolveHighestPriorityCase(string nativeName, IPCMNavigatorStructureObject functionNso, object newValue)
        {
            if (_highestPriorityCase == null || _highestPriorityCase.ControllingParameter.Name != nativeName)
            {
                return null;
            }
            else if (_highestPriorityCase.EvaluateCondition(newValue))
            {
                _activeCase = _highestPriorityCase;
                return _highestPriorityCase.TypeData;
            }
            else
            {
                // Clearing the active case lets ResolveNormalPriorityCases run instead of
                // returning early.
                _activeCase = null;

                // if no "normal" cases exist return the default type data
                // otherwise, resolve the "normal" cases for the first parameter in cases
                return _cases.IsEmpty()
                           ? _defaultTypeData
                           : RestoreNormalPriorityCases(functionNso);
            }
        }

        /// <summary>
        /// Re-evaluates normal cases from the current values of their controlling parameters, since
        /// the change came from the highest priority parameter.
        /// </summary>
        private ICaseTypeData RestoreNormalPriorityCases(IPCMNavigatorStructureObject functionNso)
        {
            ICaseTypeData caseTypeData = null;

            List<ICase> cases;
            IPCMNavigatorStructureObject actualFunctionNso;
            IEditedParameter controllingParameter;
            // Dictionary order decides which controlling parameter is tried first; the first
            // non-empty result wins. When no case list yields a result, the last empty result is
            // returned, and ResolveCondition does not treat it as a failure.
            foreach (var kvp in _cases)
            {
                cases = kvp.Value;
         
                actualFunctionNso = GetFunctionNso(cases, functionNso);
                controllingParameter = _parameterDataServer.Value.GetEditedParameter(actualFunctionNso, kvp.Key);

                caseTypeData = ResolveNormalPriorityCases(controllingParameter.TypeData.NativeName,
                                                          actualFunctionNso,
                                                          controllingParameter.GetValue());
                if (!caseTypeData.IsEmpty())
                {
                    break; // if case type data was resolved, stop resolving cases
                }
            }
            return caseTypeData;
        }

        private IPCMNavigatorStructureObject GetFunctionNso(IEnumerable<ICase> cases, IPCMNavigatorStructureObject changedParamNso)
        {
            // All cases in a list share one controlling parameter, so the first case decides its
            // function.
            var kvp = cases.First();
            if (kvp.ControllingParameter.FunctionId == Utils.GetFunctionIdFromNso(changedParamNso))
            {
                return changedParamNso;
            }
            if (kvp.ControllingParameter.FunctionId == Utils.GetFunctionIdFromNso(_functionNso))
            {
                return _functionNso;
            }

            // The controlling parameter belongs to a different function, which is looked up
            // through the IED cache.
            var cache = _parameterCacheBroker.Value.GetParameterCache(_iedNso);
            return cache.GetFunctionNso(kvp.ControllingParameter.FunctionId);
        }

        /// <summary>
        /// Goes through all setting group parameters nr. 1..number_of_setting_groups and returns their values.
        /// </summary>
        /// <param name="settingGroupParameterNameWithoutNumber">Name of a setting group parameter for which the values of all setting group parameters will be evaluated.</param>
        /// <param name="functionNso">The function nso.</param>
        /// <returns>All values from setting parameter nr. 1..number_of_setting_groups</returns>
        private IEnumerable<object> GetGroupParameterValues(
                                                      string settingGroupParameterNameWithoutNumber,
                                                      IPCMNavigatorStructureObject functionNso)
        {
            // Takes the prefix before "_SG_<n>"; for "Mode_SG_2" the match is "Mode". Names
            // without a group suffix yield no values.
            var regex = new System.Text.RegularExpressions.Regex(@"^.*?(?=_SG_(\d+))", System.Text.RegularExpressions.RegexOptions.Compiled);
            if (!regex.IsMatch(settingGroupParameterNameWithoutNumber))
            {
                return Enumerable.Empty<object>();
            }
            string nameWithoutNumber = regex.Match(settingGroupParameterNameWithoutNumber).Value;

            List<IEditedParameter> groupParameters;
            // Edited parameters are cached per name prefix; the setting group count is read only
            // on first use.
            if (!_groupParameters.ContainsKey(nameWithoutNumber))
            {
                groupParameters = new List<IEditedParameter>();
                int numberOfSettingGroups = Utils.GetNumberOfSettingGroups(_iedNso);
                for (int i = 1; i <= numberOfSettingGroups; ++i)
                {
                    string nameWithNumber = string.Format("{0}_SG_{1}", nameWithoutNumber, i);
                    var editedParameter = _parameterDataServer.Value.GetEditedParameter(functionNso, nameWithNumber);

                    groupParameters.Add(editedParameter);
                }
                _groupParameters.Add(nameWithoutNumber, groupParameters);
            }
    
            // Values are read lazily, so each enumeration sees the parameters' current values.
            var parameterValues = _groupParameters[nameWithoutNumber]
                                                .Select(groupParameter => groupParameter.GetValue());

            return parameterValues;
        }

        private ICase GetMatchingCase(string nativeName, object newValue)
        {
            if (!_cases.ContainsKey(nativeName))
            {
                throw new ConditionResolvingException(string.Format("No conditions available for parameter \"{0}\".", nativeName));
            }

            List<ICase> cases = _cases[nativeName];
            ICase match;
            try
            {
                // SingleOrDefault throws when several cases match, and that is rethrown as a
                // resolving error.
                match = cases.SingleOrDefault(c => c.EvaluateCondition(newValue));
            }
            catch (InvalidOperationException e)
            {
                throw new ConditionResolvingException(string.Format("More than one condition matches the value \"{0}\".", newValue), e);
            }

            if (match == null)
            {
                throw new ConditionResolvingException(string.Format("No condition matches the value \"{0}\".", newValue));
            }
            return match;
        }

        /// <summary>
        /// Groups cases for internal usage by their <see cref="EvaluationPriority"/>.
        /// </summary>
        /// <returns>
        /// Cases grouped by <see cref="EvaluationPriority"/>.
        /// </returns>
        public IEnumerable<IGrouping<EvaluationPriority, IControllingParameter>> ControllingParametersByPriority
        {
            get
            {
                // Uses one representative case per controlling parameter, so each parameter
                // appears once per priority.
                return UniqueCases
                                .GroupBy(param => param.Priority, param => param.ControllingParameter);
            }
        }

        /// <summary>
        /// Builds the list of distinct cases.
        /// First come the <see cref="EvaluationPriority.Normal"/> priority cases, followed by the highest priority case
        /// if its controlling parameter has no normal priority cases.
        /// </summary>
        private IEnumerable<ICase> UniqueCases
        {
            get
            {
                // normal priority cases
                var firstCasesFromNormalPriorityCases = _cases.Values
                                           .Select(cases => cases.First());
                foreach (var @case in firstCasesFromNormalPriorityCases)
                {
                    yield return @case;
                }

                // highest priority case
                if (_highestPriorityCase != null && !_cases.ContainsKey(_highestPriorityCase.ControllingParameter.Name))
                {
                    yield return _highestPriorityCase;
                }
            }
        }

        public bool HasCases
        {
            get
            {
                return _highestPriorityCase != null || !_cases.IsEmpty();
            }
        }


        // this whole thing is quite useless since TypeData property is readonly,
        // but interface said to implement so...
        public ICaseTypeData DefaultTypeData
        {
            get
            {
                return _defaultTypeData;
            }
            // Assignments are ignored; the shared default type data is always returned.
            set
            {
                
            }
        }
    }
}
