using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    /// <summary>
    /// Factory that creates instances of CatalogNumberOption
    /// </summary>
    internal class CatalogNumberOptionFactory
    {
        /// <summary>
        /// One shared instance, created with the class; messages localized by one call stay for
        /// later calls.
        /// </summary>
        private static CatalogNumberOptionFactory m_instance = new CatalogNumberOptionFactory();
        private static ANSIFunctionFactory m_functionFactory = null;
        private string m_sInvalidOptionMessage = "Invalid option";
        private string m_sUnrecognizedOptionTypeMessage = "Unrecognized option type";
        
        /// <summary>
        /// Private for singleton
        /// </summary>
        private CatalogNumberOptionFactory() { }

        /// <summary>
        /// Return global instance of factory
        /// </summary>
        /// <returns></returns>
        public static CatalogNumberOptionFactory GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// Strings used for reporting of errors.
        /// </summary>
        /// <param name="p_resourceDictionary"></param>
        private void LocalizeText(Dictionary<string,object> p_resourceDictionary)
        {
            string invalidOptionKey = "InvalidOption";
            string unrecognizedOptionTypeKey = "UnrecognizedOptionType";
            if (p_resourceDictionary != null)
            {
                if (p_resourceDictionary.ContainsKey(invalidOptionKey))
                {
                    m_sInvalidOptionMessage = p_resourceDictionary[invalidOptionKey].ToString();
                }
                if (p_resourceDictionary.ContainsKey(unrecognizedOptionTypeKey))
                {
                    m_sUnrecognizedOptionTypeMessage = p_resourceDictionary[unrecognizedOptionTypeKey].ToString();
                }
            }
        }

        /// <summary>
        /// Due to the need to have "include" for shared options, the logic
        /// here is different. Each Option element can have "include" on it,
        /// and if it is, that child node is completely ignored and is replaced
        /// by finding the "Option" element from the other document element that
        /// has "include" id.
        /// </summary>
        /// <param name="p_optionXmlElement">XML element for option- child node of CatalogNumberOptions</param>
        /// <param name="p_resourceDictionary">Localized resource dictionary</param>
        /// <returns>CatalogNumberOption derived object</returns>
        public CatalogNumberOption CreateOption(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // The messages are localized again on each call, so the latest dictionary given sets
            // the messages.
            LocalizeText(p_resourceDictionary);
            CatalogNumberOption myOption = null;
            string includeKey = "include";
            if (!p_optionXmlElement.HasAttribute(includeKey))
            {
                //If Option doesn't have include, create option based on Option xml element.
                myOption = BuildOption(p_optionXmlElement, p_resourceDictionary);
            }
            else
            {
                //If Option has the "include" tag, find the corresponding option from the
                //other documentElement, and use that to build the option.
                XmlElement optionXmlElemnet = FindOptionElement(p_optionXmlElement.Attributes[includeKey].Value, p_optionXmlElement.OwnerDocument);
                if (optionXmlElemnet == null)
                {
                    // An include naming an ID that cannot be found is fatal.
                    throw new ApplicationException(m_sInvalidOptionMessage);
                }
                // The included element is built as is, and any include attribute on it is not
                // followed again.
                myOption = BuildOption(optionXmlElemnet, p_resourceDictionary);
            }
            return myOption;
        }

        /// <summary>
        /// The Option element and its type, determine the actual concrete object we create.
        /// </summary>
        /// <param name="p_optionXmlElement">XML element for option- child node of CatalogNumberOptions</param>
        /// <param name="p_resourceDictionary">Localized strings dictionary</param>
        /// <returns>CatalogNumberOption derived object</returns>
        private CatalogNumberOption BuildOption(XmlElement p_optionXmlElement, Dictionary<string, object> p_resourceDictionary)
        {
            // ValidateOption has already confirmed that the type attribute exists, so the lookup
            // cannot return null.
            ValidateOption(p_optionXmlElement);
            CatalogNumberOption newOption = null;
            string optionType = p_optionXmlElement.Attributes["type"].Value;
            // Type names are case sensitive; anything other than these three throws.
            switch (optionType)
            {
                case "simple":
                    newOption = new CatalogNumberOptionSimple(p_optionXmlElement, p_resourceDictionary);
                    break;
                case "complex":
                    newOption = new CatalogNumberOptionComplex(p_optionXmlElement, p_resourceDictionary);
                    break;
                case "fixed":
                    newOption = new CatalogNumberOptionFixed(p_optionXmlElement, p_resourceDictionary);
                    break;
                default:
                    throw new ApplicationException(m_sUnrecognizedOptionTypeMessage);
            }
            return newOption;
        }

        /// <summary>
        /// Validate XML Option element is properly formed.
        /// </summary>
        /// <param name="p_optionXmlElement">XML element for option- child node of CatalogNumberOptions</param>
        private void ValidateOption(XmlElement p_optionXmlElement)
        {
            Debug.Assert(p_optionXmlElement.Name == "Option");
            // The attribute checks match what the option constructors require, so a bad element
            // fails here with the factory's message.
            if((!p_optionXmlElement.HasAttribute("id")) || (!p_optionXmlElement.HasAttribute("type")))
            {
                throw new ApplicationException(m_sInvalidOptionMessage);
            }
            if((!p_optionXmlElement.HasAttribute("description")) && (!p_optionXmlElement.HasAttribute("name")))
            {
                throw new ApplicationException(m_sInvalidOptionMessage);
            }
            if(!p_optionXmlElement.HasChildNodes)
            {
                throw new ApplicationException(m_sInvalidOptionMessage);
            }
        }

        /// <summary>
        /// From another part of the document, find the Option element that has the same id
        /// </summary>
        /// <param name="p_sOptionID">ID we are trying to match against</param>
        /// <param name="p_xmlDocument">Xml document that contains Option element we are trying to find</param>
        /// <returns>XML element that has id that matches the one provided. Null if it doesn't exist</returns>
        private XmlElement FindOptionElement(string p_sOptionID, XmlDocument p_xmlDocument)
        {
            XmlElement optionElement = null;
            // Only direct children of the root named CatalogNumberOptions are searched, and then
            // only their direct Option children.
            XmlElement elem = p_xmlDocument.DocumentElement;
            if (elem.HasChildNodes)
            {
                foreach (XmlNode child in elem.ChildNodes)
                {
                    if ((child.Name == "CatalogNumberOptions") && (child is XmlElement))
                    {
                        if (child.HasChildNodes)
                        {
                            foreach (XmlNode grandChild in child.ChildNodes)
                            {
                                if ((grandChild.Name == "Option") && (grandChild is XmlElement))
                                {
                                    string idKey = "id";
                                    XmlElement grandChildOptionElement = grandChild as XmlElement;
                                    if (grandChildOptionElement.HasAttribute(idKey))
                                    {
                                        if (grandChildOptionElement.Attributes[idKey].Value == p_sOptionID)
                                        {
                                            optionElement = grandChildOptionElement;
                                            // The break leaves only the inner loop, so a later
                                            // CatalogNumberOptions section with the same ID
                                            // overrides an earlier match.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return optionElement;
        }

        /// <summary>
        /// Instance of factory that provides functions
        /// </summary>
        public static ANSIFunctionFactory FunctionFactory 
        {
            get 
            {
                return m_functionFactory;
            }
            set
            {
                m_functionFactory = value;
            }
        }
    }
}
