/*
 * Holds the type data of one parameter, such as caption, limits, format, value choices and
 * accesses, and lets that data change at runtime with the values of other parameters. The
 * condition resolver is created lazily. When Parameter is assigned after the resolver exists and
 * has cases, the current values of the controlling parameters are resolved once into initial type
 * data. The instance then subscribes to change events on every controlling parameter. Each change
 * is resolved into case type data whose non-null fields overwrite the current ones, and
 * typeDataChanged is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using ParameterDispatcher.ParameterReader.Exceptions;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;
using ParameterDispatcher.ParameterReader.Utilities;
using ParameterMultiplier = DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterMultiplier;
using LogCategory = DRAVEVIO.PCM.Utility.Logging.Category;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Implements the IParameterTypeData interface
    /// Holds static typedata and runnable methods to add dynamic typedata
    /// </summary>
    internal class ParameterTypeData :
        IParameterTypeData_v15,
        IParameterTypeData_v14,
        IParameterTypeData_v13,
        IParameterTypeData_v12,
        IParameterTypeData_v11,
        IParameterTypeData, // Must be implemented to make the ProjectExplorer and project editor display parameters
        IParameterTypeDataContainer
    {
        #region Members
        /// <summary>
        /// Built on first read of ConditionResolver. The Parameter setter only wires dependencies
        /// if the resolver already exists, so ConditionResolver must be read before Parameter is
        /// assigned for conditions to take effect.
        /// </summary>
        private readonly Lazy<ConditionResolver> _conditionResolver;

        /// <summary>
        /// Set at the end of ResolveInitialTypeData, so later Parameter assignments skip initial
        /// resolution but still go through event registration.
        /// </summary>
        private bool _initialTypeDataResolved;

        private readonly IPCMNavigatorStructureObject _functionNso;
        /// <summary>
        /// Parent IED of the function; its parameter cache is used to find controlling parameters
        /// that live in other functions.
        /// </summary>
        private readonly IPCMNavigatorStructureObject _iedNso;
        // Keep the original description since we modify it a little later
        private string _description;
        /// <summary>
        /// Whether this is an IEditedParameter decides whether controlling parameters are fetched
        /// and subscribed as edited or plain parameters.
        /// </summary>
        private IParameter _parameter;

        /// <summary>
        /// A case with a non-empty access list replaces this list wholesale, while the Add methods
        /// append to it; value choices below follow the same rule.
        /// </summary>
        private readonly List<ParameterAccess> _accesses = new List<ParameterAccess>();
        private readonly List<ListElement> _valueChoices = new List<ListElement>();
        #endregion

        public IConditionResolver ConditionResolver
        {
            get { return _conditionResolver.Value; }
        }

        /// <summary>
        /// Any failure is logged at DEBUG level and swallowed. Examples are a self-dependency, a
        /// missing nso, or a broker cast error. The parameter then keeps whatever type data was
        /// applied before the failure.
        /// </summary>
        private void CreateParameterDependency()
        {
            try
            {
                if (!_initialTypeDataResolved)
                {
                    ResolveInitialTypeData();
                }

                RegisterToParameterChangedEvents();
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("{2}: Failed to create parameter dependency. {0} {1}", e.Message, e.StackTrace, NativeName), LogCategory.DEBUG);
            }
        }

        private void RegisterToParameterChangedEvents()
        {
            // All priority groups are flattened, so every controlling parameter gets a
            // subscription regardless of its priority.
            IEnumerable<IControllingParameter> parameters =
            ConditionResolver.ControllingParametersByPriority.SelectMany(param => param);

            foreach (IControllingParameter parameter in parameters)
            {
                if (parameter.Name == NativeName)
                {
                    throw new Exception("Parameter cannot depend on itself!");
                }

                var conditionNso = GetControllingParameterNso(parameter.FunctionId);

                if (conditionNso == null)
                {
                    throw new Exception(string.Format("{0}: Could not find controlling parameter nso with native name {1}", NativeName,
                                                      parameter.Name));
                }

                // The edited/plain choice must match GetControllingParamNsoPair, so the events
                // come from the same objects whose values were used for initial resolution.
                if (_parameter is IEditedParameter)
                {
                    var editedParameter = _parameter.ParameterDataServer.GetEditedParameter(conditionNso, parameter.Name);
                    editedParameter.editedParameterChanged += dependentParameter_parameterChanged;
                }
                else
                {
                    var dependentParameter = _parameter.ParameterDataServer.GetParameter(conditionNso, parameter.Name);
                    dependentParameter.parameterChanged += dependentParameter_parameterChanged;
                }
            }
        }

        /// <summary>
        /// Groups run from the highest key down, and each group that resolves is applied in turn.
        /// As a result, a later (lower-key) group's non-null fields replace earlier ones. For
        /// example, with groups 2 and 1 giving Caption "A" and "B", the result is "B".
        /// </summary>
        private void ResolveInitialTypeData()
        {
            var parametersByPriority = ConditionResolver.ControllingParametersByPriority
                                                        .OrderByDescending(param => param.Key);

            foreach (var groupByPriority in parametersByPriority)
            {
                var priorityResolved = false;

                foreach (var parameter in groupByPriority)
                {
                    // Within one priority group, only the first controlling parameter whose value
                    // yields non-empty type data is applied.
                    if (priorityResolved)
                    {
                        // Prioritizing.
                        break;
                    }

                    // Throws on self-dependency or a missing nso; the exception propagates to
                    // CreateParameterDependency.
                    var controllingParameterPair = GetControllingParamNsoPair(parameter);
                    var nativeName = controllingParameterPair.Item1.TypeData.NativeName;
                    var value = controllingParameterPair.Item1.GetValue();
                    var nso = controllingParameterPair.Item2;

                    var typedata = ConditionResolver.ResolveCondition(nativeName, nso, value);
                    if (!typedata.IsEmpty())
                    {
                        ApplyTypedataFromCondition(typedata);
                        priorityResolved = true;
                    }
                }
            }

            _initialTypeDataResolved = true;
        }

        /// <summary>
        /// Returns the parameter together with its nso because the resolver needs the nso as well
        /// as the name and value to pick a case.
        /// </summary>
        private Tuple<IParameter, IPCMNavigatorStructureObject> GetControllingParamNsoPair(IControllingParameter parameter)
        {
            if (parameter.Name == NativeName)
            {
                throw new Exception("Parameter cannot depend on itself!");
            }

            var conditionNso = GetControllingParameterNso(parameter.FunctionId);

            if (conditionNso == null)
            {
                throw new Exception(string.Format("{0}: Could not find controlling parameter nso with native name {1}", NativeName,
                                                  parameter.Name));
            }

            IParameter dependentParameter;
            if (_parameter is IEditedParameter)
            {
                var editedParameter = _parameter.ParameterDataServer.GetEditedParameter(conditionNso, parameter.Name);
                dependentParameter = editedParameter;
            }
            else
            {
                dependentParameter = _parameter.ParameterDataServer.GetParameter(conditionNso, parameter.Name);
            }
            return Tuple.Create(dependentParameter, conditionNso);
        }

        /// <summary>
        /// nativeName and nso identify the controlling parameter that changed, not this one.
        /// </summary>
        private void dependentParameter_parameterChanged(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue,
                                                         string userName, string computerName)
        {
            try
            {
                var typedata = ConditionResolver.ResolveCondition(nativeName, nso, newValue);

                if (!typedata.IsEmpty())
                {
                    ApplyTypedataFromCondition(typedata);
                    // Raised only when a non-empty case was applied; the fallback in the catch
                    // below does not raise it.
                    typeDataChanged(this, nativeName);
                }
            }
            catch (ConditionResolvingException e)
            {
                new PCMToolMessage(string.Format("{0}: {1}", NativeName, e.Message), LogCategory.FAULT);
                // On a resolving failure the resolver's default type data is applied instead, so
                // the parameter does not stay in a stale case.
                ApplyTypedataFromCondition(_conditionResolver.Value.DefaultTypeData);
            }
            catch (Exception e)
            {
                new PCMToolMessage(string.Format("{0}: Unexpected error occured when resolving conditions: {1}", NativeName, e.Message), LogCategory.FAULT);
                
                new PCMToolMessage(string.Format("{4}: Failed to apply condition for parameter {0} with value {1}. {2} {3}",
                                           nativeName, newValue, e.Message, e.StackTrace, NativeName), LogCategory.DEBUG);
            }
        }

        /// <summary>
        /// Null case fields keep the current value. Description falls back to the raw _description
        /// rather than the Description getter. Reading the getter and writing it back would append
        /// the bracketed IEC61850Name a second time on each change.
        /// </summary>
        private void ApplyTypedataFromCondition(ICaseTypeData caseTypeData)
        {
            Description = caseTypeData.Description ?? _description;
            Caption = caseTypeData.Caption ?? Caption;
            Format = caseTypeData.Format ?? Format;
            MaximumValue = caseTypeData.MaximumValue ?? MaximumValue;
            MinimumValue = caseTypeData.MinimumValue ?? MinimumValue;
            Step = caseTypeData.Step ?? Step;
            Type = caseTypeData.Type ?? Type;
            Unit = caseTypeData.Unit ?? Unit;
            Lockable = caseTypeData.IsLockable ?? Lockable;
            PassWordProtected = caseTypeData.IsPasswordProtected ?? PassWordProtected;
            IsParameterVisibleInFunction = caseTypeData.IsParameterVisible ?? IsParameterVisibleInFunction;

            ApplyValueChoicesFromCase(caseTypeData);
            ApplyAccessesFromCase(caseTypeData);
        }

        private void ApplyAccessesFromCase(ICaseTypeData caseTypeData)
        {
            // An empty access list in the case leaves the current accesses untouched rather than
            // clearing them.
            if (caseTypeData.Accesses.IsEmpty())
            {
                return;
            }

            _accesses.Clear();
            _accesses.AddRange(caseTypeData.Accesses);
        }

        private void ApplyValueChoicesFromCase(ICaseTypeData caseTypeData)
        {
            // Same rule as for accesses: only a non-empty case list replaces the current value
            // choices.
            if (caseTypeData.ValueChoices.IsEmpty())
            {
                return;
            }

            _valueChoices.Clear();
            _valueChoices.AddRange(caseTypeData.ValueChoices);
        }

        /// <summary>
        /// A controlling parameter in this parameter's own function is answered directly. Any other
        /// function is looked up through the IED's parameter cache. That lookup throws
        /// InvalidCastException if the IED's object type is not a cache broker, and its null result
        /// is turned into an exception by the callers.
        /// </summary>
        private IPCMNavigatorStructureObject GetControllingParameterNso(string functionId)
        {
            if (functionId == Utils.GetFunctionIdFromNso(_functionNso))
            {
                return _functionNso;
            }
            var broker = _iedNso.PCMObjectType as IParameterCacheBroker;
            if (broker == null)
            {
                throw new InvalidCastException("Could not cast nso.PCMObjectType to IParameterCacheBroker.");
            }
            IParameterCache cache = broker.GetParameterCache(_iedNso);

            return cache.GetFunctionNso(functionId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTypeData"/> class.
        /// </summary>
        /// <param name="functionNso">The function nso belonging to the parameter.</param>
        public ParameterTypeData(IPCMNavigatorStructureObject functionNso)
        {
            if (functionNso == null)
            {
                throw new ArgumentNullException("functionNso");
            }

            _functionNso = functionNso;
            // The IED is resolved once here; later cross-function lookups rely on it.
            _iedNso = Utils.GetParentIed(functionNso);
            // The factory captures both nso fields, so they must be assigned before the resolver
            // is first read.
            _conditionResolver = new Lazy<ConditionResolver>(() => new ConditionResolver(_functionNso, _iedNso));
            // Visible by default; only a case with IsParameterVisible set can hide it.
            IsParameterVisibleInFunction = true;
        }

        #region IParameterTypeData

        /// <summary>
        /// Private setter: only the constructor and case application change visibility.
        /// </summary>
        public bool IsParameterVisibleInFunction { get; private set; }

        public Guid TypeId { get; set; }
        public bool Lockable { get; set; }
        public ParameterMultiplier ParameterMultiplier { get; set; }
        public string OwnerSettingGroup { get; set; }
        public string SpaAddress { get; set; }
        public UnitConversionType UnitConversion { get; set; }
        public ParameterFunction Category { get; set; }
        public string OnlineHelpReference { get; set; }
        public bool PassWordProtected { get; set; }
        public double Step { get; set; }

        public ParameterAccess[] Access
        {
            get
            {
                // Returns a copy, so callers cannot modify the internal list; use the Add methods
                // instead.
                return _accesses.ToArray();
            }
        }

        public void AddParameterAccesses(IEnumerable<ParameterAccess> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            _accesses.AddRange(items);
        }

        public void AddParameterAccess(ParameterAccess item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _accesses.Add(item);
        }

        public string Caption { get; set; }
        public object DefaultValue { get; set; }

        public string Description
        {
            set
            {
                _description = value;
            }
            get
            {
                // The getter appends IEC61850Name in brackets. For example, "Trip delay" with name
                // "X.Y" reads "Trip delay [X.Y]", and a null name gives "Trip delay []".
                return string.Format("{0} [{1}]", _description, IEC61850Name);
            }
        }

        public string Format { get; set; }
        public string IEC61850Name { get; set; }
        public double MaximumValue { get; set; }
        public double MinimumValue { get; set; }
        public string NativeName { get; set; }
        public PresentationFormat NativeReperesentation { get; set; }

        public IParameter Parameter
        {
            get
            {
                return _parameter;
            }

            // Assigning the parameter is what triggers initial resolution and event wiring. It
            // does so only when the resolver was created earlier and defines cases.
            set
            {
                _parameter = value;

                if (_conditionResolver.IsValueCreated && ConditionResolver.HasCases)
                {
                    CreateParameterDependency();
                }
            }
        }

        public ParameterType Type { get; set; }
        public string Unit { get; set; }

        public ListElement[] ValueChoice
        {
            get
            {
                return _valueChoices.ToArray();
            }
        }

        public void AddValueChoice(ListElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _valueChoices.Add(item);
        }

        public void AddValueChoices(IEnumerable<ListElement> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            _valueChoices.AddRange(items);
        }

        /// <summary>
        /// Initialised with an empty delegate so raising it without subscribers cannot throw
        /// NullReferenceException.
        /// </summary>
        public event TypeDataEventHandler typeDataChanged = delegate { };

        public override string ToString()
        {
            // Falls back to the bare native name when no caption is set; otherwise returns
            // "NativeName: Caption".
            if (string.IsNullOrEmpty(Caption))
            {
                return NativeName;
            }

            return string.Format("{0}: {1}", NativeName, Caption);
        }
        #endregion IParameterTypeData
    }
}
