/*
 * Builds parameter type data for a COM600 function block from metadata held in a shared parameter
 * cache. CreateParameterTypeData goes through the block's function names and looks each one up in
 * the cache. Every metadata parameter of a found function becomes one ParameterTypeData, filled by
 * the helper getters inherited from CommonParameterCreator. When a parameter has cases,
 * ApplyTypedataFromCasesIfNeeded then overwrites some of those fields with the values of the first
 * visible case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.ParameterCache;
using ParameterDispatcher.ParameterReader.ParameterCreator.Common;
using ParameterDispatcher.ParameterReader.Typedata;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.ParameterCreator.COM600
{
    /// <summary>
    /// Responsible for generating data model for COM600 Function blocks.
    /// </summary>
    internal class ComParameterCreator : CommonParameterCreator
    {
        /// <summary>
        /// Source of function metadata keyed by function name. It must be filled before
        /// CreateParameterTypeData runs, because a missing entry only produces an error message.
        /// </summary>
        private readonly IParameterCache _parameterCache;

        /// <summary>
        /// This is a field, not a local, and it collects every created parameter across the loops
        /// in CreateParameterTypeData, which returns it as an array.
        /// </summary>
        private readonly List<IParameterTypeData> _parameters = new List<IParameterTypeData>();

        #region Constructors

        public ComParameterCreator(IPCMNavigatorStructureObject nso, IResourceManagerProvider resourcesProvider, IParameterCache parameterCache) : base(nso, resourcesProvider)
        {
            // Only this constructor checks the running product; the constructor without a resource
            // provider skips that check.
            Utils.ThrowIfRunningUnsupportedProduct(nso, "COM600");
            if (parameterCache == null) throw new ArgumentException("parameterCache");
            _parameterCache = parameterCache;
        }

        public ComParameterCreator(IPCMNavigatorStructureObject nso, IParameterCache parameterCache)
            : base(nso)
        {
            if (parameterCache == null) throw new ArgumentException("parameterCache");
            _parameterCache = parameterCache;
        }

        #endregion Constructors

        #region Public API

        /// <summary>
        /// Creates parameters as IParameterTypeData[].
        /// </summary>
        /// <returns>Created parameters</returns>
        public IParameterTypeData[] CreateParameterTypeData()
        {
            IEnumerable<string> functionNames = Utils.GetFunctionNames(Nso);
            foreach (var functionName in functionNames)
            {
                var parameterMetadata = _parameterCache.GetMetadataFromCache(functionName);
                if (parameterMetadata == null)
                {
                    // A function with no cached metadata is reported as an error and skipped. The
                    // result then lacks that function's parameters instead of the call failing.
                    new PCMToolMessage(string.Format("{0}: Could not find corresponding metadata for item \"{1}\".", Nso.Caption, functionName), Category.Error);
                    continue;
                }
                foreach (IMetaParameter metaParameter in parameterMetadata.Parameters)
                {
                    // TypeId parses the metadata Guid string, so a null or malformed Guid throws
                    // and ends the whole call. OwnerSettingGroup is set to empty here and is not
                    // read from the metadata.
                    ParameterTypeData parameterTypedata = new ParameterTypeData(Nso)
                    {
                        TypeId = new Guid(metaParameter.Guid),
                        #region Common Attributes
                        Lockable = IsLockable(metaParameter),                       
                        ParameterMultiplier = GetParameterMultiplier(metaParameter),
                        Category = GetCategory(metaParameter),
                        SpaAddress = GetSpaAddess(metaParameter),
                        UnitConversion = GetUnitConversion(metaParameter),
                        OnlineHelpReference = GetOnlineHelpReference(metaParameter),
                        PassWordProtected = IsPasswordProtected(metaParameter),
                        OwnerSettingGroup = String.Empty,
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
                        Type = GetParameterType(metaParameter.Type),
                        Unit = GetUnit(metaParameter)
                        #endregion // Common Attributes
                    };                   
                    
                    // Order matters here: access layers and value choices are taken from the
                    // parameter first, and the case step that follows can overwrite fields set
                    // above.
                    AddAccessLayers(parameterTypedata, metaParameter);
                    AddValueChoices(parameterTypedata, metaParameter);
                    ApplyTypedataFromCasesIfNeeded(parameterTypedata, metaParameter);
                    _parameters.Add(parameterTypedata);
                }
            }
            return _parameters.ToArray();
        }

        /// <summary>
        /// Picks the first case that has at least one access whose Visible is unset or true. For
        /// example, if case A's only access has Visible false and case B's access has Visible
        /// unset, case B is used. If cases exist but none is visible, this throws and the whole
        /// creation fails.
        /// </summary>
        private void ApplyTypedataFromCasesIfNeeded(ParameterTypeData parameterTypedata, IMetaParameter metaParameter)
        {
            if (metaParameter.Cases.IsEmpty()) return;

            IMetaCase metaCase = metaParameter.Cases.FirstOrDefault(c => c.Accesses.Any(a => !a.Visible.HasValue || a.Visible.Value));
            if (metaCase == null) throw new Exception("Could not find any visible case from meta data.");

            // Only these fields are taken from the case. Default value, native name, multiplier,
            // category, SPA address and the remaining fields keep the parameter's values.
            parameterTypedata.Caption = GetCaption(metaCase);
            parameterTypedata.Description = GetDesription(metaCase);
            parameterTypedata.Format = GetFormat(metaCase);
            parameterTypedata.MaximumValue = GetMaximumValue(metaCase);
            parameterTypedata.MinimumValue = GetMinimumValue(metaCase);
            parameterTypedata.Unit = GetUnit(metaCase);
            parameterTypedata.Step = GetStep(metaCase);
            parameterTypedata.Type = GetParameterType(metaCase.Type);
            parameterTypedata.Lockable = IsLockable(metaCase);
            parameterTypedata.PassWordProtected = IsPasswordProtected(metaCase);

            // Access layers and value choices are added a second time, now from the case, after
            // they were already added from the parameter.
            AddAccessLayers(parameterTypedata, metaCase);
            AddValueChoices(parameterTypedata, metaCase);
        }

        #endregion Public API
    }
}
