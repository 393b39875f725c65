using System.Collections.Generic;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// The class represents a factory for ANSIFunction objects.
    /// </summary>
    class ANSIFunctionFactory
    {
        /// <summary>
        /// A constant representing the id attribute of the Function element.
        /// </summary>
        private const string IDATTRIBUTE = "id";

        /// <summary>
        /// XPath for getting all Function elements.
        /// </summary>
        private const string FUNCTIONS = "Functions/Function";

        /// <summary>
        /// A dictionary that holds the function identity as the key
        /// and the ANSIFunction object as the value.
        /// </summary>
        private Dictionary<string, ANSIFunction> m_functionDictionary = new Dictionary<string, ANSIFunction>();

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="p_documentRootXmlElement">This element is the root element of the definition file.</param>
        public ANSIFunctionFactory(XmlElement p_documentRootXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // Create all the functions
            XmlNodeList functionNodeList = p_documentRootXmlElement.SelectNodes(FUNCTIONS);
            // Function elements without an id are skipped. A duplicate id makes Dictionary.Add
            // throw, which aborts the whole factory construction.
            foreach (XmlElement xmlFunctionElem in functionNodeList)
            {
                if (xmlFunctionElem.HasAttribute(IDATTRIBUTE))
                {
                    // The stored instance acts as a prototype; it is never handed out directly.
                    m_functionDictionary.Add(xmlFunctionElem.GetAttribute(IDATTRIBUTE), new ANSIFunction(xmlFunctionElem, p_resourceDictionary));
                }                
            }
        }

        /// <summary>
        /// This method is used for creating a function object. It finds the function object
        /// from the dictionary with the given identity.
        /// </summary>
        /// <param name="p_sID">The identity of the created function object.</param>
        /// <returns>The cloned function object.</returns>
        public ANSIFunction CreateFunction(string p_sID)
        {
            ANSIFunction functionObject = null;
            if (m_functionDictionary.ContainsKey(p_sID))
            {
                // Each caller receives a separate clone. An unknown ID returns null instead of
                // throwing.
                functionObject = m_functionDictionary[p_sID].Clone();
            }

            return functionObject;            
        }
    }
}
