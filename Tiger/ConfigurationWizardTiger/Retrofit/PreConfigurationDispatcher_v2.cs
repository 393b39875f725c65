/*
 * Maps a function-block id to a replacement type id using the HWModuleTypes.xml file in the ACT
 * folder under the connectivity package root. The IED's platform version is derived from its order
 * code, and only enum definitions up to that IED version and up to ConnPack version 6.1 are
 * considered. The best match is then searched for an EnumNode whose FBPaths equals the id, and
 * that node's TypeId is returned. Whenever no definition or node matches, the original id is
 * returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DRAVEVIO.PCM.ConnPackInterfaces.Services;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConfigWizard.WPF.ViewModel;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ConnPackInterfaces.Services.v2;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Order;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
namespace DRAVEVIO.FI.ConfigurationWizardTiger.Retrofit
{
    public class PreConfigurationDispatcher_v2 : PreConfigurationDispatcher, IPreconfigurationDispatcher_v2
    {
        public PreConfigurationDispatcher_v2(IPCMNavigatorStructureObject nso) : base(nso)
        {
        }

        public Guid GetReplacementId(IPCMNavigatorStructureObject newIEDNso, Guid id, string orderCode)
        {
            // Starts with the input id, so it is returned unchanged when no definition or node
            // matches.
            Guid replacementID = id;
            Version systemRevommendedVersion = new Version("6.1");
            Version cumulativeIedVersion = OrderCodeToInternalIedVersion(newIEDNso, orderCode);
            string filename = Path.Combine(Path.Combine(newIEDNso.ConnPackRootDirectory(), "ACT"), "HWModuleTypes.xml");
            XElement root = XElement.Load(filename);
            var enumDefinitions = root.Descendants("EnumDefinition");
            Version maxIedVersion = new Version(0, 0);
            Version maxConnPackVersion = new Version(0, 0);
            XElement foundElement = null;
            foreach (var enumDefinition in enumDefinitions)
            {
                var iedVersion = new Version(enumDefinition.Attribute("IEDVersion").Value);
                var connPackVersion = new Version(enumDefinition.Attribute("ConnPackVersion").Value);
                // A definition is taken only if both its IED and ConnPack versions are at least
                // the current best, and the >= comparisons let a later equal entry replace an
                // earlier one. For example, with a platform version of 2.1 and entries (2.0, 5.0),
                // (2.1, 6.0), (2.1, 7.0), the second replaces the first, and the third is skipped
                // because 7.0 exceeds 6.1.
                if (iedVersion <= cumulativeIedVersion && iedVersion >= maxIedVersion)
                {
                    if (connPackVersion <= systemRevommendedVersion && connPackVersion >= maxConnPackVersion)
                    {
                        maxIedVersion = iedVersion;
                        maxConnPackVersion = connPackVersion;
                        foundElement = enumDefinition;
                    }
                }
            }
            if (foundElement != null)
            {
                // The id is compared in its default lower-case hyphenated text form, so FBPaths
                // must match that text exactly.
                XElement node = foundElement.Descendants("EnumNode").FirstOrDefault(_node => _node.Attribute("FBPaths").Value.Equals(id.ToString()));
                if (node != null)
                {
                    // If the TypeId text is not a GUID, TryParse resets replacementID to
                    // Guid.Empty instead of keeping the input id.
                    if (node.Attribute("TypeId") != null)// for 6.0 CUMULATIVE_IED_VERSION_5_0 case, the id can not be parsed correctlly, It's still missing in supporting version config file.
                        Guid.TryParse(node.Attribute("TypeId").Value, out replacementID);
                }
                
            }
            return replacementID;
        }
        /// <summary>
        /// Uses the PlatformVersion of the version information looked up for this order code as the
        /// upper bound for IEDVersion.
        /// </summary>
        private static Version OrderCodeToInternalIedVersion(IPCMNavigatorStructureObject newIEDNso, string orderCode)
        {
            return VersionInfo.GetForOrderDetails(newIEDNso, orderCode).PlatformVersion;
        }
    }
}
