/*
 * Turns a commonSA XML description, supplied by a subclass through LoadCommonSaElement, into one
 * ParameterMetadata per Function object, each carrying its parameters, menu tree, function group,
 * node data, function id and name. CreatePstMetadataModels loads the description into a field,
 * then CreateMetadataModels indexes FunctionGroup objects by name and runs
 * CreateMetadataFromCommonSa for each Function object, which fills the metadata step by step. The
 * nested MenuParser rebuilds the Menu hierarchy. The nested ParameterParser, built once with a
 * name index over every Parameter in the description, parses parameters with their cases,
 * conditions, value ranges, enums, formats and access rules. A CommonSaException drops only the
 * function being built and is reported, while other exceptions end the whole run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using ParameterDispatcher.ParameterReader.Exceptions;
using ParameterDispatcher.ParameterReader.Metadata;
using ParameterDispatcher.ParameterReader.Metadata.Interfaces;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.MetadataProvider.Common
{
	/// <summary>
	/// Base for providers that differ only in where the commonSA root element comes from;
	/// subclasses supply it through LoadCommonSaElement and reach the IED structure object through
	/// IedNso.
	/// </summary>
	internal abstract class ParameterMetadataProvider : IParameterMetadataProvider
	{
		readonly IPCMNavigatorStructureObject _iedNso;
		/// <summary>
		/// Created once per provider from the IED object and handed to the ParameterParser, so
		/// function guids and controlling-parameter guids resolve through the same manager.
		/// </summary>
		readonly FunctionIdManager _functionIdManager;
		/// <summary>
		/// Built lazily on the first parameter parse from the description loaded at that time, then
		/// kept for every later parse, including those of later CreatePstMetadataModels calls.
		/// </summary>
		ParameterParser _parameterParser;
		/// <summary>
		/// Set at the start of every CreatePstMetadataModels call; the parsing steps read it, so it
		/// must be loaded before CreateMetadataModels runs.
		/// </summary>
		XElement _commonSaDescription;

		/// <summary>
		/// Every element lookup in this file qualifies names with this namespace, except the child
		/// switches, which match on local name only.
		/// </summary>
		private static readonly XNamespace _commonSa = "commonSA.dravevio.com";
		/// <summary>
		/// Maps a FunctionGroup Name text to its Object element; rebuilt in CreateMetadataModels
		/// and read by CreateMetaFunctionGroup.
		/// </summary>
		Dictionary<string, XElement> _functionGroupElements = new Dictionary<string, XElement>();

		protected ParameterMetadataProvider(IPCMNavigatorStructureObject iedNso)
		{
			// Rejects a null object and any object whose structure type, cast to int, is not 400.
			if (iedNso == null)
				throw new ArgumentNullException("iedNso");
			if ((int)iedNso.Dso.DataStructureObjectType != 400)
				throw new ArgumentException("Argument is not IED nso");
			_iedNso = iedNso;
			_functionIdManager = new FunctionIdManager(_iedNso);
		}

		protected IPCMNavigatorStructureObject IedNso
		{
			get { return _iedNso; }
		}

		/// <summary>
		/// Loads the description, then collects metadata for every Function object that parses
		/// without a CommonSaException. Any other exception gets a Data entry tagging this provider
		/// and is rethrown with its original stack.
		/// </summary>
		public ICollection<IParameterMetadata> CreatePstMetadataModels(IPCMNavigatorStructureObject iedNso)
		{
			var metadatas = new List<ParameterMetadata>();
			try
			{
				_commonSaDescription = LoadCommonSaElement();
				CreateMetadataModels(metadatas);
			}
			catch (Exception e)
			{
				e.Data.Add("PstMetadataProvider", "Failed to create metadata model");
				throw;
			}

			// Copies the results into a new list typed by the interface.
			return metadatas.Cast<IParameterMetadata>().ToList();
		}

		/// <summary>
		/// Subclasses return the commonSA root; all Object, Parameter and Menu searches start from
		/// it.
		/// </summary>
		protected abstract XElement LoadCommonSaElement();

		protected virtual void CreateMetadataModels(ICollection<ParameterMetadata> metadatas)
		{
			// Lazy query, so the Object elements are filtered while the loop runs; functions keep
			// document order.
			IEnumerable<XElement> functionElements = _commonSaDescription.Descendants(_commonSa + "Object").Where(e => (string) e.Attribute("type") == "Function");
			// A function is later paired with the FunctionGroup whose Name text equals its own
			// Name; groups without a Name share the empty key, and when names repeat, the first
			// group in document order wins.
			_functionGroupElements = _commonSaDescription.Descendants(_commonSa + "Object").Where(e => (string) e.Attribute("type") == "FunctionGroup").GroupBy(GetFunctionGroupName).ToDictionary(g => g.Key, g => g.First());
			foreach (var functionElement in functionElements)
			{
				// A CommonSaException drops only this function and the loop continues; any other
				// exception leaves the loop and the run.
				try
				{
					ParameterMetadata metadata = CreateMetadataFromCommonSa(functionElement);
					// Calls to this method are compiled only when DEBUG is defined, because of the
					// Conditional attribute.
					ValidateMetadata(metadata);
					metadatas.Add(metadata);
				}
				catch (CommonSaException e)
				{
					new PCMToolMessage(string.Format("CommonSA error: {0} {1}", e.Message, e.StackTrace), Category.Warning);
					PrintCommonSaError(e, functionElement);
				}
			}
		}

		/// <summary>
		/// Only reports and never throws or changes the metadata: flags a function with neither
		/// parameters nor a menu, naming it when node data and a name were found.
		/// </summary>
		[Conditional("DEBUG")]
		static void ValidateMetadata(IParameterMetadata metadata)
		{
			// if possible log or do validation to find out possibility for creating incompleate metadata.
			if (metadata == null)
			{
				new PCMToolMessage("Fatal error: Could not create metadata at all!", Category.Error);
				return;
			}
			if (metadata.Parameters.IsEmpty() && metadata.Menu == null)
			{
				string logMessage;
				if (metadata.FunctionData != null && !string.IsNullOrEmpty(metadata.FunctionName))
					logMessage = string.Format("Invalid typedata: Function \"{0}\" does not have any parameters or menu items.", metadata.FunctionName);
				else
					logMessage = "Invalid typedata: Function detected without any parameter or menu items. No additional identification was prensent.";
				new PCMToolMessage(logMessage, Category.Warning);
			}
		}

		/// <summary>
		/// Names the function by its first direct Name child when that has text, otherwise reports
		/// the exception message alone.
		/// </summary>
		static void PrintCommonSaError(CommonSaException e, XElement functionElement)
		{
			XElement nameElement = functionElement.Elements().FirstOrDefault(el => el.Name == _commonSa + "Name");
			if(nameElement == null || string.IsNullOrEmpty(nameElement.Value))
				new PCMToolMessage(string.Format("Parameter typedata is invalid: {0}", e.Message), Category.Error);
			else
				new PCMToolMessage(string.Format("Parameter typedata for function \"{0}\" is invalid: {1}", nameElement.Value, e.Message), Category.Error);
		}

		/// <summary>
		/// Returns the text of the direct Name child, or an empty string when there is none; used
		/// for both FunctionGroup and Function objects.
		/// </summary>
		private static string GetFunctionGroupName(XElement functionGroupElement)
		{
			XElement nameChild = functionGroupElement.Element(_commonSa + "Name");
			if (nameChild == null)
				return String.Empty;
			return nameChild.Value;
		}

		/// <summary>
		/// Parameters and menu are filled first; the group lookup and the node guid check can throw
		/// CommonSaException, and the partly filled metadata is then dropped by the caller's catch.
		/// </summary>
		private ParameterMetadata CreateMetadataFromCommonSa(XElement functionElement)
		{
			var metadata = new ParameterMetadata();
			CreateMetadataParameters(functionElement, metadata);
			CreateMetadataMenu(functionElement, metadata);
			CreateMetaFunctionGroup(functionElement, metadata);
			CreateMetaFunctionData(functionElement, metadata);
			CreateFunctionNsoId(functionElement, metadata);
			CreateFunctionName(functionElement, metadata);
			return metadata;
		}

		static void CreateFunctionName(XElement functionElement, ParameterMetadata pstMetadata)
		{
			// The function's name is its own Name child text, the same key used to find its group.
			string functionName = GetFunctionGroupName(functionElement);
			pstMetadata.FunctionName = functionName;
		}

		/// <summary>
		/// No Node child leaves FunctionNsoId unset, but a Node with a missing or empty guid
		/// attribute is an error. The guid is lowercased before lookup, matching the lowercasing in
		/// ParameterParser.
		/// </summary>
		void CreateFunctionNsoId(XElement functionElement, ParameterMetadata pstMetadata)
		{
			XElement functionNode = functionElement.Element(_commonSa + "Node");
			if (functionNode == null)
				return;
			var guid = (string) functionNode.Attribute("guid");
			if (string.IsNullOrEmpty(guid))
				throw new CommonSaException("No guid found from function node.");
			string nsoId = _functionIdManager.GetFunctionId(guid.ToLowerInvariant());
			pstMetadata.FunctionNsoId = nsoId;
		}

		static void CreateMetadataMenu(XElement functionElement, ParameterMetadata pstMetadata)
		{
			IMetaMenu metaMenu = MenuParser.Parse(functionElement);
			pstMetadata.Menu = metaMenu;
		}

		/// <summary>
		/// Without a Node child FunctionData stays null, which ValidateMetadata treats as
		/// unidentified; missing attributes become null strings.
		/// </summary>
		static void CreateMetaFunctionData(XElement functionElement, ParameterMetadata pstMetadata)
		{
			XElement functionNode = functionElement.Element(_commonSa + "Node");
			if (functionNode == null)
				return;
			var metaFunctionData = new MetaFunctionData
			{
				NameId = (string) functionNode.Attribute("id"),
				Name = (string) functionNode.Attribute("name"),
				DecriptionId = (string) functionNode.Attribute("descId"),
				FunctionBlockRevision = (string) functionNode.Attribute("fbRevision"),
				Guid = (string) functionNode.Attribute("guid")
			};
			pstMetadata.FunctionData = metaFunctionData;
		}

		/// <summary>
		/// Throws when no group carries the function's name, e.g. function Name "X" while the only
		/// group is named "Y", or when the matched group has no Node child; missing id or name
		/// attributes become null.
		/// </summary>
		void CreateMetaFunctionGroup(XElement functionElement, ParameterMetadata pstMetadata)
		{
			string groupName = GetFunctionGroupName(functionElement);
			if (!_functionGroupElements.ContainsKey(groupName))
				throw new CommonSaException(string.Format("No function group element found for name {0}.", groupName));

			XElement functionGroupElement = _functionGroupElements[groupName];
			XElement functionGroupNode = functionGroupElement.Element(_commonSa + "Node");
			if (functionGroupNode == null)
				throw new CommonSaException("No \"Node\" element found from Object node.");

			var metaFunctionGroup = new MetaFunctionGroup
			{
				NameId = (string) functionGroupNode.Attribute("id"),
				Name = (string) functionGroupNode.Attribute("name")
			};
			pstMetadata.FunctionGroup = metaFunctionGroup;
		}

		/// <summary>
		/// The parser is created on first use because it needs _commonSaDescription, which is only
		/// loaded inside CreatePstMetadataModels.
		/// </summary>
		private void CreateMetadataParameters(XElement functionElement, ParameterMetadata metadata)
		{
			if (_parameterParser == null)
				_parameterParser = new ParameterParser(_functionIdManager, _commonSaDescription);

			ICollection<MetaParameter> parameters = _parameterParser.Parse(functionElement);
			metadata.AddParameters(parameters);
		}

		#region MenuParser

		/// <summary>
		/// Builds a MetaMenu tree from Menu elements and returns null for a function without a
		/// direct Menu child.
		/// </summary>
		private static class MenuParser
		{
			public static IMetaMenu Parse(XElement functionElement)
			{
				MetaMenu menu = CreateCompleteMenuStructure(functionElement);
				return menu;
			}

			private static MetaMenu GetRootFromMenuNode(XElement functionElement)
			{
				// Takes the first Menu descendant in document order, which can sit deeper than the
				// direct Menu child checked by the caller; First cannot fail here because that
				// child exists.
				XElement functionRootMenuNode = functionElement.Descendants(_commonSa + "Menu").First();
				MetaMenu rootMenu = CreateMetaMenu(functionRootMenuNode);
				return rootMenu;
			}

			private static MetaMenu CreateCompleteMenuStructure(XElement functionElement)
			{
				// Only a direct Menu child counts; a null result leaves Menu null in the metadata.
				XElement functionMenuNode = functionElement.Element(_commonSa + "Menu");
				if (functionMenuNode == null) return null;

				MetaMenu rootMenu = GetRootFromMenuNode(functionElement);

				// Children come from the direct Menu child, even though the root's attributes come
				// from the first Menu descendant.
				ParseChildMenus(functionMenuNode, rootMenu);

				return rootMenu;
			}

			private static MetaMenu CreateMetaMenu(XElement menuElement)
			{
				var metaMenu = new MetaMenu
				{
					NameId = (string) menuElement.Attribute("id"),
					Name = (string) menuElement.Attribute("name"),
					Link = (string) menuElement.Attribute("link"),
					MenuType = (string) menuElement.Attribute("menuType"),
				};
				return metaMenu;
			}

			/// <summary>
			/// Depth first and in document order: each direct Menu child is attached, then its own
			/// children are parsed, so nesting of any depth is reproduced.
			/// </summary>
			private static void ParseChildMenus(XElement menuElement, MetaMenu parentMenu)
			{
				foreach (XElement childMenuElement in menuElement.Elements(_commonSa + "Menu"))
				{
					MetaMenu childMenuytainer = CreateMetaMenu(childMenuElement);
					parentMenu.AddChildMenu(childMenuytainer);
					ParseChildMenus(childMenuElement, childMenuytainer);
				}
			}
		}

		#endregion

		#region ParameterParser

		/// <summary>
		/// Parses the Parameter elements of one function, resolving condition references through a
		/// name index built once over the whole description.
		/// </summary>
		internal class ParameterParser
		{
			readonly FunctionIdManager _functionIdManager;
			/// <summary>
			/// Parameter name to element over all Parameters in the description; only names that
			/// occur an odd number of times stay mapped.
			/// </summary>
			readonly Dictionary<string, XElement> _parameters = new Dictionary<string, XElement>();

			public ParameterParser(FunctionIdManager functionIdManager, XElement commonSaDescription)
			{
				if (functionIdManager == null)
					throw new ArgumentNullException("functionIdManager");
				if (commonSaDescription == null)
					throw new ArgumentNullException("commonSaDescription");
				_functionIdManager = functionIdManager;

				InitializeParameterMappings(commonSaDescription);
			}

			private void InitializeParameterMappings(XElement commonSaDescription)
			{
				IEnumerable<XElement> parameterElements = commonSaDescription.Descendants(_commonSa + "Parameter");
				foreach (XElement parameterElement in parameterElements)
				{
					string name = (string) parameterElement.Attribute("name");
					// A repeated name is removed instead of replaced, so its entry toggles: a name
					// seen once or three times maps to its last occurrence, a name seen twice is
					// absent and later lookups of it warn.
					if (_parameters.ContainsKey(name))
						_parameters.Remove(name);
					else
						_parameters.Add(name, parameterElement);
				}
			}

			/// <summary>
			/// Uses Descendants, so every Parameter at any depth under the function is returned in
			/// document order, each becoming one MetaParameter.
			/// </summary>
			public ICollection<MetaParameter> Parse(XElement functionElement)
			{
				if (functionElement == null)
					throw new ArgumentNullException("functionElement");
				var parameters = new List<MetaParameter>();
				IEnumerable<XElement> parameterElements = functionElement.Descendants(_commonSa + "Parameter");
				foreach (XElement parameterElement in parameterElements)
				{
					var metaParameter = new MetaParameter();
					ParseParameterAttributes(parameterElement, metaParameter);
					ParseParameterChildNodes(parameterElement, metaParameter);

					parameters.Add(metaParameter);
				}

				return parameters;
			}

			private void ParseParameterChildNodes(XElement parameterElement, MetaParameter metaParameter)
			{
				//	<Name>AR1Type</Name>
				//	<Value>0</Value>
				//	<CaptionID>3000</CaptionID>
				//	<DescID/>
				//	<ValueType>1</ValueType>
				//	<IsStructArray>0</IsStructArray>
				//	<IsMenuList>0</IsMenuList>
				//	<DataNotCopyable>0</DataNotCopyable>
				//	<DataNotVisible>0</DataNotVisible>
				//	<DataWriteProtected>0</DataWriteProtected>
				//	<IsCommand>0</IsCommand>
				//	<IsSoftInterlocking>0</IsSoftInterlocking>
				//	<IsSensitive>0</IsSensitive>
				//	<IsDisabled>0</IsDisabled>
				//	<IsMasked>0</IsMasked>
				//	<MaxStrLength/>
				//	<CommandAction>0</CommandAction>

				ParseParameterDetails(parameterElement, metaParameter);
			}

			/// <summary>
			/// Matches children by local name only. A repeated Value or Values child replaces the
			/// earlier one, while each Case and Access is appended; any other child name only
			/// produces a warning.
			/// </summary>
			private void ParseParameterDetails(XElement parameterElement, MetaParameter metaParameter)
			{
				IEnumerable<XElement> parameterDetailElements = parameterElement.Elements();
				foreach (XElement paremeterDetailElement in parameterDetailElements)
				{
					string localName = paremeterDetailElement.Name.LocalName;
					switch (localName)
					{
						case "Value":
							metaParameter.DefaultValue = paremeterDetailElement.Value;
							break;
						case "CaptionID":
							ParseCaptionIdElement(paremeterDetailElement, metaParameter);
							break;
						case "DescID":
							ParseDescIdElement(paremeterDetailElement, metaParameter);
							break;
						case "Values":
							ParseValueElement(paremeterDetailElement, metaParameter);
							break;
						case "Case":
							ParseCaseElement(paremeterDetailElement, metaParameter);
							break;
						case "Access":
							ParseAccessElement(paremeterDetailElement, metaParameter);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled parameter child element \"{0}\".", paremeterDetailElement.Name.LocalName), Category.Warning);
							break;
					}
				}
			}

			/// <summary>
			/// Reads the category, protected and visible attributes, keeps the element text as
			/// Value and appends one MetaAccess per Access element; other attributes are reported
			/// and ignored.
			/// </summary>
			private static void ParseAccessElement(XElement accessElement, MetaParameterType metaParameter)
			{
				var metaAccess = new MetaAccess();
				foreach (XAttribute attribute in accessElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "category":
							metaAccess.Category = attribute.Value;
							break;
						case "protected":
							metaAccess.Protected = attribute.Value;
							break;
						case "visible":
							// Unlike the other attributes, which stay strings, visible goes
							// through Utils.TryParseOrDefault for bool.
							metaAccess.Visible = Utils.TryParseOrDefault<bool>(attribute.Value);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Access attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
				metaAccess.Value = accessElement.Value;
				metaParameter.AddAccess(metaAccess);
			}

			private static void ParseDescIdElement(XElement descIdElement, MetaParameterType metaParameter)
			{
				metaParameter.DescriptionId = descIdElement.Value;
			}

			private static void ParseCaptionIdElement(XElement captionIdElement, MetaParameterType metaParameter)
			{
				metaParameter.CaptionId = captionIdElement.Value;
			}

			/// <summary>
			/// Attributes set the case id, then the children fill the case much as a parameter is
			/// filled, and the case is appended to the parameter.
			/// </summary>
			private void ParseCaseElement(XElement caseElement, MetaParameter metaParameter)
			{
				var metaCase = new MetaCase();
				ParseCaseAttributes(caseElement, metaCase);
				ParseCaseChildElements(caseElement, metaCase);
				metaParameter.AddCase(metaCase);
			}

			private void ParseCaseChildElements(XElement caseElement, MetaCase metaCase)
			{
				//<Case id="1">
				//  <Condition parameter="SA02-BBPIdentity" operator="0" value="1" index="-1" type="node">
				//    <Node id="Function">
				//      <DataLink structName="Application" arrayIndex="0" subscriptVar="idx_Configuration" structJoin="ConfigInfo" />
				//    </Node>
				//  </Condition>
				//  <CaptionID>3481</CaptionID>
				//  <DescID />
				//  <Values type="6" dataCategory="8" length="">
				//    <Enum textID="955" value="0" />
				//    <Enum textID="5235" value="1" />
				//    <Enum textID="4733" value="2" />
				//    <Enum textID="4734" value="3" />
				//  </Values>
				//  <Access protected="1">
				//    <DataLink structName="Application" arrayIndex="0" subscriptVar="idx_Configuration" structJoin="ConfigInfo" />
				//  </Access>
				//</Case>


				IEnumerable<XElement> caseChildElements = caseElement.Elements();
				// Unlike the parameter-level switch, unknown children here are skipped without a
				// warning.
				foreach (XElement caseChildElement in caseChildElements)
				{
					string localName = caseChildElement.Name.LocalName;
					switch (localName)
					{
						case "Condition":
							ParseConditionElement(caseChildElement, metaCase);
							break;
						case "CaptionID":
							ParseCaptionIdElement(caseChildElement, metaCase);
							break;
						case "DescID":
							ParseDescIdElement(caseChildElement, metaCase);
							break;
						case "Values":
							ParseValueElement(caseChildElement, metaCase);
							break;
						case "Access":
							ParseAccessElement(caseChildElement, metaCase);
							break;
					}
				}
			}

			/// <summary>
			/// The parameter attribute names the controlling parameter; its function id and data
			/// category are then taken from the global name index, not from this element.
			/// </summary>
			private void ParseConditionElement(XElement conditionElement, MetaCase metaCase)
			{
				var metaCondition = new MetaCondition();
				var controllingParameter = new MetaControllingParameter();
				foreach (XAttribute attribute in conditionElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "parameter":
							controllingParameter.Name = attribute.Value;
							break;
						case "operator":
							metaCondition.Operator = attribute.Value;
							break;
						case "value":
							metaCondition.Value = attribute.Value;
							break;
						case "index":
							metaCondition.Index = Utils.TryParseOrDefault<int>(attribute.Value);
							break;
						case "type":
							metaCondition.Type = GetConditionType(attribute.Value);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Condition attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}

				// Runs after all attributes so the name is known before the lookup.
				ParseControllingFunctionInfo(controllingParameter);

				metaCondition.ControllingParameter = controllingParameter;
				metaCase.Condition = metaCondition;
			}

			/// <summary>
			/// Only the exact text "node" maps to Node and any other value to Leaf; without a type
			/// attribute this is never called and Type keeps its default.
			/// </summary>
			private static MetaConditionType GetConditionType(string type)
			{
				switch (type)
				{
					case "node":
						return MetaConditionType.Node;
					default:
						return MetaConditionType.Leaf;
				}
			}

			/// <summary>
			/// A name that is unknown, or that occurs an even number of times in the description,
			/// gives a warning and leaves Id and DataCategory unset.
			/// </summary>
			private void ParseControllingFunctionInfo(MetaControllingParameter controllingParameter)
			{
				if (!_parameters.ContainsKey(controllingParameter.Name))
				{
					new PCMToolMessage(string.Format("No conditional parameter element found..."), Category.Warning);
					return;
				}
				XElement parameterElement = _parameters[controllingParameter.Name];
				ParseControllingFunctionId(parameterElement, controllingParameter);
				ParseControllingParameterDataCategory(parameterElement, controllingParameter);
			}

			private void ParseControllingParameterDataCategory(XElement parameterElement, MetaControllingParameter controllingParameter)
			{
				// Uses the first Values element at any depth under the controlling parameter,
				// which may lie inside one of its Cases.
				XElement parameterValueElement = parameterElement.Descendants(_commonSa + "Values").FirstOrDefault();
				if (parameterValueElement == null)
					new PCMToolMessage(string.Format("No conditional parameter value found..."), Category.Warning);
				else
					controllingParameter.DataCategory = (string) parameterValueElement.Attribute("dataCategory");
			}

			private void ParseControllingFunctionId(XElement parameter, MetaControllingParameter controllingParameter)
			{
				// A Parameter without a grandparent has no owning element holding a Node, so
				// nothing is set.
				if (parameter.Parent == null || parameter.Parent.Parent == null)
				{
					// Top node does not have a controlling parameter
					return;
				}

				// The Parameter's grandparent is taken as its owner; that owner's Node guid,
				// lowercased, is resolved the same way as the function guid in
				// CreateFunctionNsoId.
				XElement functionNode = parameter.Parent.Parent.Element(_commonSa + "Node");
				if (functionNode == null)
					new PCMToolMessage(string.Format("No conditional parameter id found..."), Category.Warning);
				else
				{
					var guid = (string) functionNode.Attribute("guid");
					if (guid == null)
					{
						new PCMToolMessage(string.Format("No conditional parameter id found..."), Category.Warning);
						return;
					}
					string functionId = _functionIdManager.GetFunctionId(guid.ToLowerInvariant());
					controllingParameter.Id = functionId;
				}
			}

			private static void ParseCaseAttributes(XElement caseElement, MetaCase metaCase)
			{
				foreach (XAttribute attribute in caseElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "id":
							// int.Parse throws FormatException for a non-integer id; that is not a
							// CommonSaException, so it ends the whole run instead of dropping one
							// function.
							metaCase.Id = int.Parse(attribute.Value);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Case attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
			}

			/// <summary>
			/// A second Values element on the same owner replaces the first.
			/// </summary>
			private static void ParseValueElement(XElement valueElement, MetaParameterType metaParameter)
			{
				var metaValues = new MetaParameterValues();
				ParseValuesAttributes(valueElement, metaValues);
				ParseValuesChildElements(valueElement, metaValues);
				metaParameter.Values = metaValues;
			}

			/// <summary>
			/// Min, Max and Step stay strings; each Enum appends one entry, so the sample Values
			/// above yields four enum values in document order.
			/// </summary>
			private static void ParseValuesChildElements(XElement valueElement, MetaParameterValues metaValues)
			{
				IEnumerable<XElement> valueChildElements = valueElement.Elements();
				foreach (XElement valueChildElement in valueChildElements)
				{
					switch (valueChildElement.Name.LocalName)
					{
						case "Min":
							metaValues.Min = valueChildElement.Value;
							break;
						case "Max":
							metaValues.Max = valueChildElement.Value;
							break;
						case "Step":
							metaValues.Step = valueChildElement.Value;
							break;
						case "Formats":
							ParseFormatsElement(valueChildElement, metaValues);
							break;
						case "Enum":
							ParseEnumElement(valueChildElement, metaValues);
							break;
						case "Length":
							ParseLengthElement(valueChildElement, metaValues);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Values element \"{0}\".", valueChildElement.Name.LocalName), Category.Warning);
							break;
					}
				}
			}

			private static void ParseLengthElement(XElement element, MetaParameterValues metaValues)
			{
				metaValues.Length = element.Value;
			}

			private static void ParseEnumElement(XElement enumElement, MetaParameterValues metaValues)
			{
				var metaEnumValue = new MetaEnumValue();
				foreach (XAttribute attribute in enumElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "textID":
							metaEnumValue.TextId = attribute.Value;
							break;
						case "value":
							metaEnumValue.Value = attribute.Value;
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Enum attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
				metaValues.AddEnum(metaEnumValue);
			}

			/// <summary>
			/// The use attribute selects one Format among the descendants by id, e.g. use="2" with
			/// Formats holding ids 1 and 2 takes the second. A missing use or no match throws
			/// CommonSaException; two Formats sharing the id make SingleOrDefault throw
			/// InvalidOperationException.
			/// </summary>
			private static void ParseFormatsElement(XElement formatsElement, MetaParameterValues metaValues)
			{
				var usedFormat = (string) formatsElement.Attribute("use");
				if (string.IsNullOrEmpty(usedFormat))
					throw new CommonSaException("Invalid commonSA:Formats element. Mandatory attribute \"use\" is missing.");

				XElement formatElement = formatsElement.Descendants(_commonSa + "Format").SingleOrDefault(e => (string) e.Attribute("id") == usedFormat);
				if (formatElement == null)
					throw new CommonSaException(string.Format("Invalid commonSA:Formats element. No matching commonSA:Format element found for id {0}.", usedFormat));

				var metaFormat = new MetaValueFormat();
				ParseFormatElement(formatElement, metaFormat);
				metaValues.Format = metaFormat;
			}

			private static void ParseFormatElement(XElement formatElement, MetaValueFormat metaFormat)
			{
				foreach (XAttribute attribute in formatElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "unit":
							metaFormat.Unit = attribute.Value;
							break;
						case "format":
							metaFormat.Format = attribute.Value;
							break;
						case "transducer":
							metaFormat.Transducer = attribute.Value;
							break;
						case "id":
							metaFormat.Id = attribute.Value;
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Format attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
			}

			/// <summary>
			/// Attributes other than type and dataCategory, such as the length attribute in the
			/// sample above, are reported and ignored; a Length child element is read separately.
			/// </summary>
			private static void ParseValuesAttributes(XElement valueElement, MetaParameterValues metaValues)
			{
				foreach (XAttribute attribute in valueElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "type":
							metaValues.Type = attribute.Value;
							break;
						case "dataCategory":
							metaValues.DataCategory = attribute.Value;
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Values attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
			}

			/// <summary>
			/// Guid is lowercased to the same form used for FunctionIdManager lookups; cases goes
			/// through Utils.TryParseOrDefault for int.
			/// </summary>
			private static void ParseParameterAttributes(XElement parameterElement, MetaParameter metaParameter)
			{
				foreach (XAttribute attribute in parameterElement.Attributes())
				{
					switch (attribute.Name.LocalName)
					{
						case "name":
							metaParameter.Name = attribute.Value;
							break;
						case "guid":
							metaParameter.Guid = attribute.Value.ToLowerInvariant();
							break;
						case "cases":
							metaParameter.NumberOfCases = Utils.TryParseOrDefault<int>(attribute.Value);
							break;
						default:
							new PCMToolMessage(string.Format("Unhandled commonSA:Parameter attribute \"{0}\".", attribute.Name.LocalName), Category.Warning);
							break;
					}
				}
			}
		}

		#endregion
	}
}
