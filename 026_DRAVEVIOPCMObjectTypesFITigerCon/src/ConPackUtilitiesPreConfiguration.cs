using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Configuration generation, ported from ConPackUtilitiesRIO (PopulateCDSWithPreConfiguration,
    /// GetDeviceBlockNamesFromtACTPrivate) as far as the ANSI wizards use it: the device file of the IED
    /// is the design file with the logical nodes of the chosen functions (in the IED's imported-CID folder of the project). The RIO steps that create the
    /// hardware modules and function blocks in the CDS are not ported.
    /// </summary>
    public partial class ConPackUtilities
    {
        public static OrderNumber OrderNumber;

        public static partial class DataTypeTemplates
        {
            /// <summary>Reads the templates of the file; lookups read the IED's AD file anew, so nothing is kept.</summary>
            public static void Load(string fileLocation, IPCMNavigatorStructureObject nso, bool reload)
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(fileLocation);
            }
        }

        /// <summary>The names of the CALL blocks of the tACT LOGIC section; empty when there is none.</summary>
        public List<string> GetDeviceBlockNamesFromtACTPrivate(string fileName)
        {
            List<string> blockNames = new List<string>();
            XmlNodeList logicNodeList = null;

            foreach (XmlNode privateNode in XMLHandler.GetXPathNodes(fileName, "//Private[@type = 'tACT']/*"))
            {
                if (String.Compare(privateNode.LocalName, "LOGIC", StringComparison.InvariantCultureIgnoreCase) == 0)
                    logicNodeList = privateNode.ChildNodes;
            }
            if (logicNodeList != null)
            {
                foreach (XmlNode logicNode in logicNodeList)
                {
                    if (String.Compare(logicNode.LocalName, "CALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                        blockNames.Add(logicNode.Attributes["Name"].Value);
                }
            }
            return blockNames;
        }

        public bool PopulateToolsWithPreConfiguration(IPCMNavigatorStructureObject nso, List<string> blockNames, string housingName,
            string fileLocation, string actLayoutFilePath, List<string> additionalSLDFiles, SynchronizationContext uiThreadContext, bool isEmptyConf)
        {
            List<string> blockTypesUsed = new List<string>();
            foreach (string blockItem in blockNames)
            {
                if (!blockTypesUsed.Contains(blockItem))
                    blockTypesUsed.Add(blockItem);
            }

            try
            {
                string adFilePath = null;
                if (fileLocation != null)
                {
                    adFilePath = fileLocation.Substring(0, fileLocation.Length - 4) + "_temp.xml";
                    if (File.Exists(adFilePath)) File.Delete(adFilePath);
                    File.Copy(fileLocation, adFilePath);
                }
                string adFileLocation = adFilePath ?? GetADFilePath(nso);

                string deviceFileLocation = Path.Combine(nso.Kernel.PCMDataLocation, "FIConPackImportedCID", nso.PCMObjectType.Name,
                    nso.GuidValue + "_" + Path.GetFileNameWithoutExtension(fileLocation ?? adFileLocation) + "_device.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(deviceFileLocation));
                PruneADFile(adFileLocation, blockTypesUsed, deviceFileLocation);
                SetDeviceFilePath(nso, deviceFileLocation);

                try
                {
                    if (adFilePath != null && File.Exists(adFilePath)) File.Delete(adFilePath);
                }
                catch (Exception ex)
                {
                    new PCMToolMessage(String.Format("PopulateCDSWithPreConfiguration : {0}", ex.Message), Category.Failure);
                }
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Populating CDS in ConPackUtilities failed. " + ex.Message, Category.Failure);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the AD file without the LNs ("ldInst.prefix lnClass inst") that are not in the block list;
        /// LN0 of each LDevice stays.
        /// </summary>
        private static void PruneADFile(string adFileLocation, List<string> blockTypesUsed, string deviceFileLocation)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(adFileLocation);
            List<XmlElement> unused = new List<XmlElement>();
            foreach (XmlElement ln in document.SelectNodes("/*[local-name()='SCL']/*[local-name()='IED']/*[local-name()='AccessPoint']/*[local-name()='Server']/*[local-name()='LDevice']/*[local-name()='LN']"))
            {
                string name = ((XmlElement)ln.ParentNode).GetAttribute("inst") + "." + ln.GetAttribute("prefix") + ln.GetAttribute("lnClass") + ln.GetAttribute("inst");
                if (!blockTypesUsed.Contains(name))
                    unused.Add(ln);
            }
            foreach (XmlElement ln in unused)
                ln.ParentNode.RemoveChild(ln);
            document.Save(deviceFileLocation);
        }
    }
}
