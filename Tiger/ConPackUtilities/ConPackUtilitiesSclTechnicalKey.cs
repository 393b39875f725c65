/*
 * Rewrites a device SCL file in place so that the IED carries a new name and the given network
 * addresses. ChangeSCLTechnicalKey first normalizes every address with CleanIPAddressLeadingZeros
 * and loads the file. It then writes the IP, gateway and subnet values into the ConnectedAP of the
 * old name and the SNTP addresses into their fixed ConnectedAP entries. Only after that does it
 * replace the old name in ConnectedAP, the IED element, ExtRef inputs and Substation references,
 * and save. A failing step is logged and makes the result false, but the later steps still run and
 * the file is still saved; only a load failure throws.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Renaming the IED in a device SCL file (technical key, addresses), as the IED name setter calls it. Ported from
    /// the RIO counterpart ConPackUtilitiesRIO.
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Renames the IED in the SCL file and sets its IP, SNTP, gateway and subnet addresses; it
        /// also renames LNode references in Substation, and swaps in the rear port IP when the
        /// communication IP is the default.
        /// </summary>
        public bool ChangeSCLTechnicalKey(String fileLocation, string oldName, string newName, 
            string _communicationIP, string _primSNTPAddress, string _secSNTPAddress, 
            string _gatewayAddress, string _rearPortIP, string _subnet)
        {
            XmlDocument xmlsclDoc = new XmlDocument();
            List<XmlNode> nodesToBeRemoved = new List<XmlNode>();
            bool returnValue = true;

            // Each address must be non-null, since the cleanup calls Contains on it. An empty
            // string passes through unchanged and later makes its step skip.
            string communicationIP = CleanIPAddressLeadingZeros(_communicationIP);
            string primSNTPAddress = CleanIPAddressLeadingZeros(_primSNTPAddress);
            string secSNTPAddress = CleanIPAddressLeadingZeros(_secSNTPAddress);
            string gatewayAddress = CleanIPAddressLeadingZeros(_gatewayAddress);
            string rearPortIP = CleanIPAddressLeadingZeros(_rearPortIP);
            string subnet = CleanIPAddressLeadingZeros(_subnet);
            //If we cleanup the _communicationIP we will not get the default IP address check
            string communicationIP_RP = communicationIP;
            if (String.Compare(communicationIP_RP, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) == 0)
                communicationIP_RP = rearPortIP;

            try
            {
                xmlsclDoc.PreserveWhitespace = false;
                xmlsclDoc.Load(fileLocation);
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
                returnValue = false;
                // A load failure ends the method with an exception naming the file, so the caller
                // gets a throw rather than false, and the file is not touched.
                throw new Exception("Could not load " + fileLocation);
            }

            //Change IP address in /ConnectedAP
            string xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP']";
            if (!string.IsNullOrEmpty(communicationIP_RP) && String.Compare(communicationIP_RP, "192.168.0.254", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                try
                {
                    // Every matching P element is overwritten. When the ConnectedAP of oldName or
                    // its IP entry is absent, nothing is written and no error is raised.
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                    {
                        node.InnerText = communicationIP_RP;
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not change IP address in ConnectedAP node. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            // The SNTP servers are found by their fixed ConnectedAP names, not by the IED name, so
            // these two steps do not depend on the rename.
            xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = 'SNTPServer_Primary']/Address/P[@type = 'IP']";
            if (!string.IsNullOrEmpty(primSNTPAddress))
            {
                try
                {
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                    {
                        node.InnerText = primSNTPAddress;
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not change IP address of Primary SNTP Server in ConnectedAP node. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = 'SNTPServer_Secondary']/Address/P[@type = 'IP']";
            if (!string.IsNullOrEmpty(secSNTPAddress))
            {
                try
                {
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                    {
                        node.InnerText = secSNTPAddress;
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not change IP address of Secondary SNTP Server in ConnectedAP node. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            // This step and the subnet step select the ConnectedAP by oldName. Like the IP step,
            // they must stay ahead of the ConnectedAP rename below, or they would match nothing.
            if (!string.IsNullOrEmpty(gatewayAddress))
            {
                xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP-GATEWAY']";
                try
                {
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                    {
                        node.InnerText = gatewayAddress;
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not change gateway address in ConnectedAP node. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            if (!string.IsNullOrEmpty(subnet))
            {
                xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']/Address/P[@type = 'IP-SUBNET']";
                try
                {
                    foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                    {
                        node.InnerText = subnet;
                    }
                }
                catch (Exception e)
                {
                    new PCMToolMessage(("Could not change subnet in ConnectedAP node. " + e.Message), Category.Debug);
                    returnValue = false;
                }
            }

            // From here the old name is replaced by the new one. Names are spliced into the XPath
            // literals, so matching is exact and case-sensitive.
            xpath = "/SCL/Communication/SubNetwork/ConnectedAP[@iedName = '" + oldName + "']";
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ConnectedAP node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED[@name = '" + oldName + "']";
            // Renaming the IED element changes the technical key itself.
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["name"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change name in IED node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key
            xpath = "/SCL/IED/AccessPoint/Server/LDevice/*/Inputs/ExtRef[@iedName = '" + oldName + "']";
            // ExtRef inputs in any IED of the file that point at the old name are renamed, so
            // references to this IED follow the new name.
            try
            {
                foreach (XmlNode node in XMLHandler.GetXPathNodes(xmlsclDoc, xpath))
                {
                    node.Attributes["iedName"].Value = newName;
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in ExtRef node. " + e.Message), Category.Debug);
                returnValue = false;
            }

            //Change technical key in Substation Voltage level
            xpath = "/local:SCL/local:Substation/local:VoltageLevel/local:Bay//local:LNode";
            // The esld Measurement elements under bays are included only when the root SCL element
            // declares the esld prefix.
            XmlNode node1 = XMLHandler.GetXPathNodes(xmlsclDoc, "/SCL")[0];
            if (node1.Attributes["xmlns:esld"] != null)
                xpath += "|/local:SCL/local:Substation/local:VoltageLevel/local:Bay//esld:Measurement";
            try
            {
                XmlNodeList nodes = XMLHandler.GetXPathNodes(xmlsclDoc, xpath);//Logicalnodes
                foreach (XmlNode node in nodes)
                {

                    // LNode or Measurement elements without an iedName attribute are left as they
                    // are. Unlike in the earlier rename steps, a missing attribute here raises no
                    // error.
                    if (node.Attributes["iedName"] != null)
                        node.Attributes["iedName"].Value = newName;

                }
            }
            catch (Exception e)
            {
                new PCMToolMessage(("Could not change iedName in Substation. " + e.Message), Category.Debug);
                returnValue = false;
            }

            // Whitespace was discarded at load. With PreserveWhitespace true, Save writes the
            // nodes as they stand instead of indenting them.
            xmlsclDoc.PreserveWhitespace = true;
            xmlsclDoc.Save(fileLocation);

            // The result is true only if every step succeeded. False still means the file was
            // saved with the steps that did succeed.
            return returnValue;
        }
    }
}
