/*
 * Turns the capability file of the IED's connectivity package into SMT grid settings:
 * GetSMTGridSettings asks FetchCapabilityInfo for the Version element fitting the IED's order code
 * version, then wraps each Grid below its SupportedSMTGrids child with a rising order number, the
 * resource texts and the NSO. A missing file is reported and thrown; no fitting Version gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    /// <summary>
    /// Provides the SMT grid settings supported by the IED version: one RE_615_SMTGridSettings per
    /// Grid of the matching Version in ACT\Tiger_IEDCapability.xml. Ported from SMTCapabilityRIO.
    /// </summary>
    public class SMTCapabilityTiger : IPCMSMTCapability
    {
        public const string CapabilityFileName = "Tiger_IEDCapability.xml";

        private ResourceManager resourceManager = null;

        public SMTCapabilityTiger()
        {
            // Source of the SMTCapability_FileNotFound message and the texts handed to each grid.
            resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability.Dyn_SMTCapabilityDispatcher", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Reads the capability file on every call; the grid order goes up in steps of 10 in file order.
        /// </summary>
        public List<IPCMSMTGridSettings> GetSMTGridSettings(IPCMNavigatorStructureObject nso)
        {
            List<IPCMSMTGridSettings> smtGridList = new List<IPCMSMTGridSettings>();
            // Three grids get orders 10, 20 and 30.
            int gridOrder = 10;
            XmlNode iedCapabilityNode = FetchCapabilityInfo(nso);
            if (iedCapabilityNode != null)
            {
                // A Version without a SupportedSMTGrids child makes SelectSingleNode return null,
                // and the loop then throws NullReferenceException.
                XmlNode smtGridsNode = iedCapabilityNode.SelectSingleNode("child::SupportedSMTGrids");
                foreach (XmlNode smtGrid in smtGridsNode.SelectNodes("child::Grid"))
                {
                    smtGridList.Add(new RE_615_SMTGridSettings(smtGrid, gridOrder, resourceManager, nso));
                    gridOrder = gridOrder + 10;
                }
            }
            return smtGridList;
        }

        /// <summary>
        /// The Version element whose major.minor equals the IED version, else the highest one not
        /// above it (compared major first, then minor, as in SMTCapabilityRIO).
        /// </summary>
        private XmlNode FetchCapabilityInfo(IPCMNavigatorStructureObject nso)
        {
            // Best Version found so far below the IED; starting at 0.0 lets any Version not above
            // it qualify.
            int major = 0;
            int minor = 0;
            XmlDocument smtCapability = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched while
            // loading.
            smtCapability.XmlResolver = null;
            XmlNode targetMatchingConfig = null;

            string filePath = ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(nso);
            // For a description directory C:\Pack\Desc this reads
            // C:\Pack\ACT\Tiger_IEDCapability.xml.
            filePath = Path.Combine(Path.Combine(Directory.GetParent(filePath).FullName, "ACT"), CapabilityFileName);
            if (File.Exists(filePath))
            {
                smtCapability.Load(filePath);
            }
            else
            {
                new PCMToolMessage(string.Format(this.resourceManager.GetString("SMTCapability_FileNotFound"), filePath), Category.Error);
                // The message shows the full path; the exception names only the file.
                throw new FileNotFoundException(string.Format(this.resourceManager.GetString("SMTCapability_FileNotFound"), CapabilityFileName));
            }

            Version iedVersion = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso).IEDVersion;
            foreach (XmlNode configuration in smtCapability.GetElementsByTagName("Version"))
            {
                // A missing or non-numeric major or minor attribute throws here.
                int confMajor = Int32.Parse(configuration.Attributes["major"].Value);
                int confMinor = Int32.Parse(configuration.Attributes["minor"].Value);
                if (confMajor == iedVersion.Major && confMinor == iedVersion.Minor)
                {
                    targetMatchingConfig = configuration;
                    break;
                }
                // Keeps a Version not above the IED and not below the best so far, later ones
                // winning ties. Example: IED 2.1 with Versions 1.0, 2.0, 3.0 picks 2.0; 3.0 fails
                // the first test.
                if ((confMajor < iedVersion.Major || (confMajor == iedVersion.Major && confMinor <= iedVersion.Minor))
                    && (confMajor > major || (confMajor == major && confMinor >= minor)))
                {
                    major = confMajor;
                    minor = confMinor;
                    targetMatchingConfig = configuration;
                }
            }
            return targetMatchingConfig;
        }
    }
}
