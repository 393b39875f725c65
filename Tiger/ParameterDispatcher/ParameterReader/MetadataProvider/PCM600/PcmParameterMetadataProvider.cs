/*
 * Supplies parameter metadata for PCM600 IEDs from the Private elements of the IED's output SCL
 * file. Those elements are read once, cached in _privateTypes, and shared by two lookups: the
 * CommonSA function-block description and the tACT element. After the base class has built its
 * metadata models, the tACT function designs that contain SET entries are matched by function
 * name. Each matching SET of type FdOnOff becomes an on/off rule whose condition points at a
 * controlling parameter found by name among all metadata parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader.Exceptions;
using ParameterDispatcher.ParameterReader.Metadata;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;

namespace ParameterDispatcher.ParameterReader.MetadataProvider.PCM600
{
    internal class PcmParameterMetadataProvider : Common.ParameterMetadataProvider
    {
        /// <summary>
        /// Namespace of the FB and SET elements inside the tACT Private element.
        /// </summary>
        private static readonly XNamespace _tActNs = (XNamespace)"tACT.dravevio.com";

        /// <summary>
        /// Cache of every SCL Private element. It stays empty until the first lookup, and it is
        /// refilled while it is still empty.
        /// </summary>
        private List<XElement> _privateTypes = new List<XElement>();

        public PcmParameterMetadataProvider(IPCMNavigatorStructureObject iedNso)
            : base(iedNso)
        {
            Utilities.Utils.ThrowIfRunningUnsupportedProduct(iedNso, "PCM600");
        }

        protected override XElement LoadCommonSaElement()
        {
            // An SCL file that holds no Private elements leaves the cache empty, so each call
            // reads the file again.
            if (_privateTypes.IsEmpty())
            {
                LoadPrivateTypes();
            }

            // Single throws when no Private element, or more than one, has this type.
            return _privateTypes.Single(e => (string)e.Attribute("type") == "DRAVEVIO_CommonSA_FBDescription");
        }

        private void LoadPrivateTypes()
        {
            var confFileManager = new ConfigurationFileManager(IedNso);
            var filePath = confFileManager.GetConfigurationFilePath(ConfigurationFile.OutputSCL);

            new PCMToolMessage("Parameter reader - using the following SCL file: " + filePath + ".", Category.Detailed);

            // ToList enumerates the lazy reader at once, so the file is read and closed here and
            // not on later queries.
            _privateTypes = SclPrivateTypeProvider.Load(filePath).ToList();
        }

        protected XElement LoadtActElement()
        {
            if (_privateTypes.IsEmpty())
            {
                LoadPrivateTypes();
            }

            return _privateTypes.Single(e => (string)e.Attribute("type") == "tACT");
        }

        /// <summary>
        /// The base models have to exist first, because the tACT rules are attached to the metadata
        /// objects the base call fills in.
        /// </summary>
        protected override void CreateMetadataModels(ICollection<ParameterMetadata> parameterMetadatas)
        {
            base.CreateMetadataModels(parameterMetadatas);

            var tActRoot = LoadtActElement();
            // Only FB elements with at least one SET descendant are kept, and each is keyed by its
            // Name attribute. ToDictionary throws if two such FBs share a name.
            var tActFunctionDesigns
                = tActRoot.Descendants(_tActNs + "FB")
                    .Where(e => e.Descendants(_tActNs + "SET").Any())
                    .ToDictionary(e => (string)e.Attribute("Name"));

            // Metadata entries of one function share a FunctionData.Name, so each group gets the
            // rules of one tACT FB.
            var groupsByFunctionNsoId = parameterMetadatas.GroupBy(e => e.FunctionData.Name);
            foreach (var metadataGroup in groupsByFunctionNsoId)
            {
                AddMetadataFromTAct(metadataGroup, tActFunctionDesigns, parameterMetadatas);
            }
        }

        private static void AddMetadataFromTAct(IGrouping<string, ParameterMetadata> metadataGroup,
            IDictionary<string, XElement> tActFunctionDesigns, IEnumerable<ParameterMetadata> parameterMetadatas)
        {
            // Groups whose name is empty or has no tACT FB get no on/off rule.
            if (string.IsNullOrEmpty(metadataGroup.Key) // is key for matching null or empty function names
                || !tActFunctionDesigns.ContainsKey(metadataGroup.Key))
            {
                return;
            }

            var tActFunctionDesign = tActFunctionDesigns[metadataGroup.Key];
            var functionSettingTypeGroups = tActFunctionDesign
                .Descendants(_tActNs + "SET")
                .GroupBy(e => (string)e.Attribute("Type"));

            // The lookup covers the parameters of every metadata entry, not only this group, so a
            // SET may name a parameter of another function. Where names repeat, the first
            // parameter wins. The dictionary is rebuilt for each group.
            var metaParameters
                = parameterMetadatas.SelectMany(meta => meta.Parameters)
                                    .GroupBy(metaParam => metaParam.Name)
                                    .Select(group => group.First())
                                    .ToDictionary(metaParam => metaParam.Name);

            foreach (var settingTypeGroup in functionSettingTypeGroups)
            {
                switch (settingTypeGroup.Key)
                {
                    case "FdOnOff":
                        CreateFunctionDesignOnOffRules(settingTypeGroup, metaParameters, metadataGroup);
                        break;
                    default:
                        // SET types other than FdOnOff are only reported as a detailed tool
                        // message and otherwise ignored.
                        new PCMToolMessage("Unknown tACT:SET type \"" + settingTypeGroup.Key + "\".", Category.Detailed);
                        break;
                }
            }
        }

        private static void CreateFunctionDesignOnOffRules(IEnumerable<XElement> settingElements,
            IDictionary<string, IMetaParameter> metaParameters, IGrouping<string, ParameterMetadata> metadatas)
        {
            // Each SET element replaces the rule on every metadata entry of the group, so with
            // several FdOnOff SETs the last one is the rule that remains.
            foreach (var settingElement in settingElements)
            {
                var condition = CreateFunctionCondition(settingElement, metaParameters);
                var metaFunctionRule = new MetaFunctionRule { Condition = condition };
                metadatas.ForEach(metadata => metadata.FunctionOnOffRule = metaFunctionRule);
            }
        }

        private static IMetaCondition CreateFunctionCondition(XElement settingElement,
            IDictionary<string, IMetaParameter> metaParameters)
        {
            var op = (string)settingElement.Attribute("Operator");
            var value = (string)settingElement.Attribute("Value");
            // For example, a SET whose text is P with Operator and Value attributes becomes a
            // condition comparing parameter P against that value.
            var parameterName = settingElement.Value; // value of set element is the parameter name

            // A name the CommonSA metadata does not know stops the whole metadata build with a
            // TActException.
            if (!metaParameters.ContainsKey(parameterName))
            {
                throw new TActException("No metaparameter with name \"" + parameterName + "\" found from CommonSA.");
            }

            var parameter = metaParameters[parameterName];
            var condition = new MetaCondition()
            {
                Operator = op,
                Value = value,
                ControllingParameter = new MetaControllingParameter()
                {
                    DataCategory = parameter.Values.DataCategory,
                    DataType = parameter.Values.Type,
                    Id = parameter.Parent.FunctionNsoId,
                    Name = parameter.Name
                }
            };
            return condition;
        }
    }
}
