/*
 * Evaluates one comparison, or a tree of AND, OR and NOT conditions, against parameter values read
 * through an IParameterDataServer, and does all of it once, in the constructor. A simple condition
 * compares a parameter's value with a number, or with the value, min or max of a reference
 * parameter. For a tree, BuildComplexConditionTable reads an XML fragment and gives each condition
 * an integer key popped from childStack. It stores leaf results and operator nodes in
 * complexConditionTable, and ComplexConditionResolver then folds that table from the highest key
 * down to key 0. Every parameter name that is read is recorded in dependentParameters, and
 * condsDone counts the conditions read.
 */
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace PST
{
    /// <summary>
    /// Each instance is used once: all evaluation happens in the constructor, and the public
    /// methods only report the stored results.
    /// </summary>
    public class ConditionResolver
    {
        /// <summary>
        /// Last integer key handed out to a condition. Keys only grow as children are created, so a
        /// child's key is always higher than its parent's.
        /// </summary>
        private int counter;
        /// <summary>
        /// Final result, set once by the constructor.
        /// </summary>
        private bool condition;
        /// <summary>
        /// Counts leaf comparisons that reached ConditionExecutor, plus operator nodes read from
        /// the XML.
        /// </summary>
        private int condsDone;
        private IParameterDataServer parameterDataServer;
        /// <summary>
        /// Keys reserved for conditions not yet read; the next condition element in the XML pops
        /// the top one as its own key.
        /// </summary>
        private Stack childStack = new Stack();
        /// <summary>
        /// Maps each key to a Hashtable holding "Condition" (an operator string, or a bool once
        /// resolved) and "ChildNodes" (an ArrayList of child keys).
        /// </summary>
        private Hashtable complexConditionTable = new Hashtable();
        /// <summary>
        /// Parses numbers with "." as the decimal separator whatever the current culture, so "2.5"
        /// reads as two and a half.
        /// </summary>
        private NumberFormatInfo provider;
        /// <summary>
        /// When true, values come from GetEditedParameter; otherwise they come from GetParameter.
        /// </summary>
        private bool accountEditedParameters = true;
        /// <summary>
        /// Maps a parameter name to the property the condition reads ("Value", or the ref_attr of a
        /// reference). The first entry for a name wins.
        /// </summary>
        private Hashtable dependentParameters = new Hashtable();

        /// <summary>
        /// Builds and at once resolves "param oper val". The number format and the data server are
        /// set first because SimpleConstructorLogic reads them.
        /// </summary>
        public ConditionResolver(IPCMNavigatorStructureObject nso, string param, string oper, string val, string refParam, string refAttr, IParameterDataServer parameterDataServer, bool accountEditedParameters)
        {
            this.provider = new NumberFormatInfo();
            this.provider.NumberDecimalSeparator = ".";
            this.provider.NumberGroupSeparator = ",";
            this.parameterDataServer = parameterDataServer;
            this.accountEditedParameters = accountEditedParameters;
            this.SimpleConstructorLogic(nso, param, oper, val, refParam, refAttr);
        }

        /// <summary>
        /// Builds and resolves a condition tree whose root has operator oper and childCount
        /// children, described by xmlFrag.
        /// </summary>
        public ConditionResolver(IPCMNavigatorStructureObject nso, int childCount, string index, string oper, string xmlFrag, IParameterDataServer parameterDataServer, bool accountEditedParameters)
        {
            this.provider = new NumberFormatInfo();
            this.provider.NumberDecimalSeparator = ".";
            this.provider.NumberGroupSeparator = ",";
            this.parameterDataServer = parameterDataServer;
            this.accountEditedParameters = accountEditedParameters;
            this.ComplexConstructorLogic(nso, childCount, index, oper, xmlFrag);
        }

        private void SimpleConstructorLogic(IPCMNavigatorStructureObject nso, string param, string oper, string val, string refParam, string refAttr)
        {
            this.condition = this.SimpleConditionResolver(nso, param, oper, val, refParam, refAttr);
        }

        /// <summary>
        /// The root always takes key 0. Example: childCount 2 gives the root ChildNodes [1, 2],
        /// counter 2 and childStack 0, 1, 2 with 2 on top. The first top-level condition read from
        /// xmlFrag then gets key 2 and the second gets key 1, while key 0 stays at the bottom of
        /// the stack.
        /// </summary>
        private void ComplexConstructorLogic(IPCMNavigatorStructureObject nso, int childCount, string index, string oper, string xmlFrag)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("Condition", oper);
            ArrayList arrayList = new ArrayList();
            this.counter = 0;
            this.childStack.Push(0);
            for (int childIndex = 0; childIndex < childCount; ++childIndex)
            {
                arrayList.Add(childIndex + 1);
                ++this.counter;
                this.childStack.Push(this.counter);
            }
            hashtable.Add("ChildNodes", arrayList);
            this.complexConditionTable.Add(0, hashtable);
            // The whole table must be built before resolving, because ComplexConditionResolver
            // looks up children by their keys.
            this.BuildComplexConditionTable(nso, xmlFrag);
            this.condition = this.ComplexConditionResolver();
        }

        /// <summary>
        /// Returns false instead of throwing: any failed lookup, null result or unparsable number
        /// falls to the outer catch. The left side is always param's value. The right side is val
        /// when it parses, otherwise a value taken from refParam.
        /// </summary>
        private bool SimpleConditionResolver(IPCMNavigatorStructureObject nso, string param, string oper, string val, string refParam, string refAttr)
        {
            try
            {
                // Registered before the null check below, so the dependency is recorded even when
                // no data server is present.
                this.AddParameterToDependencyTable(param, "Value");
                double parameterValue1 = 0.0;
                if (this.parameterDataServer == null)
                    return false;
                if (this.accountEditedParameters)
                {
                    IEditedParameter editedParameter;
                    try
                    {
                        editedParameter = this.parameterDataServer.GetEditedParameter(nso, param);
                    }
                    catch
                    {
                        // If param is not found on nso, it is searched among the function blocks
                        // under nso's IED ancestor. If there is no such ancestor, the null passed
                        // on makes this search throw, and the outer catch returns false.
                        editedParameter = this.GetDepencyEditedParameter(this.GetParentIEDNso(nso), param);
                    }
                    // A null returned by the fallback search throws here, which also yields false.
                    parameterValue1 = Convert.ToDouble(editedParameter.GetValue().ToString(), this.provider);
                }
                else
                {
                    IParameter parameter;
                    try
                    {
                        parameter = this.parameterDataServer.GetParameter(nso, param);
                    }
                    catch
                    {
                        // Same fallback as above, through GetDepencyParameter.
                        parameter = this.GetDepencyParameter(this.GetParentIEDNso(nso), param);
                    }
                    parameterValue1 = Convert.ToDouble(parameter.GetValue().ToString(), this.provider);
                }
                double parameterValue2 = 0.0;
                try
                {
                    // A null val converts to 0 without throwing, so only non-numeric text leads to
                    // the reference lookup below.
                    parameterValue2 = Convert.ToDouble(val, this.provider);
                }
                catch
                {
                    this.AddParameterToDependencyTable(refParam, refAttr);
                    // refAttr "min" or "max" takes refParam's type limit; any other value, null
                    // included, takes refParam's current value. Unlike param, refParam is looked
                    // up on nso only, with no fallback search.
                    switch (refAttr)
                    {
                        case "min":
                            if (this.accountEditedParameters)
                            {
                                double minimumValue = this.parameterDataServer.GetEditedParameter(nso, refParam).TypeData.MinimumValue;
                                parameterValue2 = Convert.ToDouble(minimumValue.ToString(), this.provider);
                                break;
                            }
                            double minimumValue1 = this.parameterDataServer.GetParameter(nso, refParam).TypeData.MinimumValue;
                            parameterValue2 = Convert.ToDouble(minimumValue1.ToString(), this.provider);
                            break;
                        case "max":
                            if (this.accountEditedParameters)
                            {
                                double maximumValue = this.parameterDataServer.GetEditedParameter(nso, refParam).TypeData.MaximumValue;
                                parameterValue2 = Convert.ToDouble(maximumValue.ToString(), this.provider);
                                break;
                            }
                            parameterValue2 = Convert.ToDouble(this.parameterDataServer.GetParameter(nso, refParam).TypeData.MaximumValue.ToString(), this.provider);
                            break;
                        default:
                            if (this.accountEditedParameters)
                            {
                                parameterValue2 = Convert.ToDouble(this.parameterDataServer.GetEditedParameter(nso, refParam).GetValue().ToString(), this.provider);
                                break;
                            }
                            parameterValue2 = Convert.ToDouble(this.parameterDataServer.GetParameter(nso, refParam).GetValue().ToString(), this.provider);
                            break;
                    }
                }
                // Counted only when both sides were obtained; a failure before this line returns
                // false without counting.
                ++this.condsDone;
                return ConditionResolver.ConditionExecutor(parameterValue1, oper, parameterValue2);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the first property recorded for a name. A null name throws inside the try and is
        /// ignored by the empty catch.
        /// </summary>
        private void AddParameterToDependencyTable(string parameterName, string property)
        {
            try
            {
                if (this.dependentParameters.ContainsKey(parameterName))
                    return;
                this.dependentParameters.Add(parameterName, property);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks the keys from Count-1 down to 0. Because a child's key is higher than its
        /// parent's, every child already holds a bool when its parent is reached. Leaves are stored
        /// as bools and skipped, and the keys are expected to run exactly from 0 to Count-1.
        /// </summary>
        private bool ComplexConditionResolver()
        {
            for (int index = this.complexConditionTable.Count - 1; index > -1; --index)
            {
                Hashtable conditionNode = (Hashtable)this.complexConditionTable[index];
                if (conditionNode["Condition"].GetType() != typeof(bool))
                {
                    // An operator other than OR, AND or NOT leaves the node false.
                    bool result = false;
                    if (conditionNode["Condition"].ToString().Equals("OR"))
                    {
                        // OR and AND check every child without stopping early. An empty child list
                        // gives false for OR and true for AND.
                        bool childResult = false;
                        foreach (object childNode in (ArrayList)conditionNode["ChildNodes"])
                        {
                            if ((bool)((Hashtable)this.complexConditionTable[childNode])["Condition"])
                                childResult = true;
                        }
                        result = childResult;
                    }
                    else if (conditionNode["Condition"].ToString().Equals("AND"))
                    {
                        bool childResult = true;
                        foreach (object childNode in (ArrayList)conditionNode["ChildNodes"])
                        {
                            if (!(bool)((Hashtable)this.complexConditionTable[childNode])["Condition"])
                                childResult = false;
                        }
                        result = childResult;
                    }
                    else if (conditionNode["Condition"].ToString().Equals("NOT"))
                    {
                        bool childResult = false;
                        // NOT with no children gives false; with one child it gives that child's
                        // negation.
                        if (((ArrayList)conditionNode["ChildNodes"]).Count > 1)
                            throw new Exception("NOT operator can't have more than 1 child.");
                        foreach (object childNode in (ArrayList)conditionNode["ChildNodes"])
                        {
                            if (!(bool)((Hashtable)this.complexConditionTable[childNode])["Condition"])
                                childResult = true;
                            if ((bool)((Hashtable)this.complexConditionTable[childNode])["Condition"])
                                childResult = false;
                        }
                        result = childResult;
                    }
                    // Replaces the operator with its result, so this entry reads as a leaf when
                    // its parent is resolved.
                    conditionNode["Condition"] = result;
                }
            }
            // Key 0 is the root built by ComplexConstructorLogic.
            return Convert.ToBoolean(((Hashtable)this.complexConditionTable[0])["Condition"]);
        }

        /// <summary>
        /// Reads xmlFrag as a fragment that may hold several sibling elements. Each
        /// commonSA:Condition start element with type "node" becomes an operator entry; any other
        /// type becomes a leaf evaluated at once.
        /// </summary>
        private void BuildComplexConditionTable(IPCMNavigatorStructureObject nso, string xmlFrag)
        {
            XmlTextReader xmlTextReader = new XmlTextReader(xmlFrag, XmlNodeType.Element, new XmlParserContext(null, null, null, XmlSpace.None));
            bool atNextNode = false;
            while (atNextNode || xmlTextReader.Read())
            {
                atNextNode = false;
                // End tags are skipped so that each element is handled only once.
                if (xmlTextReader.Prefix.Equals("commonSA") && xmlTextReader.LocalName.Equals("Condition") && xmlTextReader.NodeType != XmlNodeType.EndElement)
                {
                    if (xmlTextReader.GetAttribute("type") == "node")
                    {
                        Hashtable hashtable = new Hashtable();
                        // Stays -1 if the stack is empty when this node is read.
                        int num = -1;
                        hashtable.Add("Condition", xmlTextReader.GetAttribute("operator"));
                        try
                        {
                            num = Convert.ToInt32(this.childStack.Pop());
                        }
                        catch
                        {
                        }
                        ArrayList arrayList = new ArrayList();
                        // Reserves one fresh key per child and pushes it. The recursive call below
                        // then gives these keys to the children, last pushed first. Example: a
                        // node popped as key 2 while counter is 2, with childCount 2, gets
                        // children [3, 4]; its first child element takes 4 and its second takes 3.
                        // A missing or non-numeric childCount throws out of the constructor.
                        for (int index = 0; index < int.Parse(xmlTextReader.GetAttribute("childCount")); ++index)
                        {
                            ++this.counter;
                            arrayList.Add(this.counter);
                            this.childStack.Push(this.counter);
                        }
                        hashtable.Add("ChildNodes", arrayList);
                        this.complexConditionTable.Add(num, hashtable);
                        // ReadInnerXml returns this node's contents for the recursive call and
                        // moves the reader onto the node after it, so its children are not read
                        // twice at this level and the loop goes on from there without reading on.
                        this.BuildComplexConditionTable(nso, xmlTextReader.ReadInnerXml());
                        atNextNode = true;
                        // Operator nodes count toward ConditionsRead alongside leaves.
                        ++this.condsDone;
                    }
                    else
                    {
                        Hashtable hashtable = new Hashtable();
                        // Missing attributes are passed as null; a comparison that fails is stored
                        // as false.
                        hashtable.Add("Condition", this.SimpleConditionResolver(nso, xmlTextReader.GetAttribute("parameter"), xmlTextReader.GetAttribute("operator"), xmlTextReader.GetAttribute("value"), xmlTextReader.GetAttribute("ref_parameter"), xmlTextReader.GetAttribute("ref_attr")));
                        hashtable.Add("ChildNodes", new ArrayList());
                        // Pops the key that this leaf's parent reserved for it.
                        this.complexConditionTable.Add(this.childStack.Pop(), hashtable);
                    }
                }
            }
            xmlTextReader.Close();
        }

        /// <summary>
        /// Compares the two values with operatorString, and an unknown operator gives false. BWAND
        /// example: 5 and 4 give 5 &amp; 4 = 4, so true; 5 and 2 give 0, so false.
        /// </summary>
        private static bool ConditionExecutor(double parameterValue1, string operatorString, double parameterValue2)
        {
            switch (operatorString)
            {
                case "==":
                    if (parameterValue1 == parameterValue2)
                        return true;
                    break;
                case "!=":
                    if (parameterValue1 != parameterValue2)
                        return true;
                    break;
                case "<":
                    if (parameterValue1 < parameterValue2)
                        return true;
                    break;
                case ">":
                    if (parameterValue1 > parameterValue2)
                        return true;
                    break;
                case "<=":
                    if (parameterValue1 <= parameterValue2)
                        return true;
                    break;
                case ">=":
                    if (parameterValue1 >= parameterValue2)
                        return true;
                    break;
                case "BWAND":
                    try
                    {
                        // Convert.ToByte rounds to the nearest integer and throws outside 0 to
                        // 255; the catch turns that into false.
                        byte value = Convert.ToByte(parameterValue1);
                        byte mask = Convert.ToByte(parameterValue2);
                        long masked = value & mask;
                        return masked > 0L;
                    }
                    catch
                    {
                        return false;
                    }
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// For a simple condition this is 1 if the comparison ran and 0 otherwise.
        /// </summary>
        public int ConditionsRead()
        {
            return this.condsDone;
        }

        public bool IsConditionTrue()
        {
            return this.condition;
        }

        /// <summary>
        /// Returns the table itself, not a copy, so callers see and can change the same entries.
        /// </summary>
        public Hashtable DependentParameters()
        {
            return this.dependentParameters;
        }

        /// <summary>
        /// Walks up the parents from selectedNso, which may itself be the IED or IEDinterface, and
        /// returns the first such node. Reaching the top or a Group node, or any exception on the
        /// way, gives null.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject structureObject = selectedNso;
            try
            {
                while (structureObject.Dso.DataStructureObjectType != DataStructureObjectType.IED && structureObject.Dso.DataStructureObjectType != DataStructureObjectType.IEDinterface)
                {
                    structureObject = structureObject.GetParent();
                    if (structureObject == null || structureObject.Dso.DataStructureObjectType == DataStructureObjectType.Group)
                    {
                        structureObject = null;
                        break;
                    }
                }
            }
            catch
            {
                structureObject = null;
            }
            return structureObject;
        }

        /// <summary>
        /// Depth-first search. An AP_FB node is queried directly and yields the parameter or null;
        /// any other node is searched through its child nodes, and the first hit wins.
        /// </summary>
        private IEditedParameter GetDepencyEditedParameter(IPCMNavigatorStructureObject funcNso, string paramName)
        {
            IEditedParameter editedParameter = null;
            if (funcNso.Dso.DataStructureObjectType == DataStructureObjectType.AP_FB)
            {
                try
                {
                    editedParameter = this.parameterDataServer.GetEditedParameter(funcNso, paramName);
                    return editedParameter;
                }
                catch
                {
                    return null;
                }
            }
            foreach (IPCMNavigatorStructureObject navigatorStructureObject in funcNso.GetAllNodesOnObject())
            {
                editedParameter = this.GetDepencyEditedParameter(navigatorStructureObject, paramName);
                if (editedParameter != null)
                    return editedParameter;
            }
            return null;
        }

        /// <summary>
        /// Looks at the nodes under funcNso: AP_FB nodes are queried, skipping any that throw, and
        /// other nodes are searched by recursion. The first parameter found is returned, or null.
        /// </summary>
        private IParameter GetDepencyParameter(IPCMNavigatorStructureObject funcNso, string paramName)
        {
            IParameter parameter = null;
            if (this.parameterDataServer == null)
                return null;
            foreach (IPCMNavigatorStructureObject navigatorStructureObject in funcNso.GetAllNodesOnObject())
            {
                if (navigatorStructureObject.Dso.DataStructureObjectType == DataStructureObjectType.AP_FB)
                {
                    try
                    {
                        parameter = this.parameterDataServer.GetParameter(navigatorStructureObject, paramName);
                        return parameter;
                    }
                    catch
                    {
                        continue;
                    }
                }
                else
                {
                    foreach (IPCMNavigatorStructureObject funcNso1 in navigatorStructureObject.GetAllNodesOnObject())
                    {
                        parameter = this.GetDepencyParameter(navigatorStructureObject, paramName);
                        if (parameter != null)
                            return parameter;
                    }
                }
            }
            return null;
        }
    }
}
