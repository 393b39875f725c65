using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Looks up data attributes in the DataTypeTemplates of the IED's application design file
        /// (GetADFilePath): LN (by LDevice inst and prefix+lnClass+inst) → LNodeType → DO → DOType → DA.
        /// Keys have the form "ld.lnName.DO" and "ld.lnName.DO.DA".
        /// </summary>
        public static partial class DataTypeTemplates
        {
            private const string SclNamespace = "http://www.iec.ch/61850/2003/SCL";

            /// <summary>All "ld.lnName.DO.DA" keys of the DO given as "ld.lnName.DO"; empty when the DO is unknown.</summary>
            public static List<string> GetAllDaForDo(string doKey, IPCMNavigatorStructureObject nso)
            {
                List<string> result = new List<string>();
                foreach (XmlElement da in GetDaNodes(doKey, nso))
                {
                    result.Add(doKey + "." + da.GetAttribute("name"));
                }
                return result;
            }

            /// <summary>The functional constraint of the DA given as "ld.lnName.DO.DA"; empty when unknown.</summary>
            public static string GetFC(string daKey, IPCMNavigatorStructureObject nso)
            {
                int lastDot = daKey.LastIndexOf('.');
                string daName = daKey.Substring(lastDot + 1);
                foreach (XmlElement da in GetDaNodes(daKey.Substring(0, lastDot), nso))
                {
                    if (da.GetAttribute("name") == daName)
                        return da.GetAttribute("fc");
                }
                return string.Empty;
            }

            private static IEnumerable<XmlElement> GetDaNodes(string doKey, IPCMNavigatorStructureObject nso)
            {
                string[] parts = doKey.Split('.');
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(GetADFilePath(nso));
                XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("scl", SclNamespace);

                XmlElement ln = document.SelectSingleNode(string.Format(
                    "//scl:LDevice[@inst='{0}']/*[(self::scl:LN or self::scl:LN0) and concat(@prefix, @lnClass, @inst)='{1}']",
                    parts[0], parts[1]), ns) as XmlElement;
                if (ln == null)
                    yield break;
                XmlElement dataObject = document.SelectSingleNode(string.Format(
                    "//scl:DataTypeTemplates/scl:LNodeType[@id='{0}']/scl:DO[@name='{1}']", ln.GetAttribute("lnType"), parts[2]), ns) as XmlElement;
                if (dataObject == null)
                    yield break;
                foreach (XmlElement da in document.SelectNodes(string.Format(
                    "//scl:DataTypeTemplates/scl:DOType[@id='{0}']/scl:DA", dataObject.GetAttribute("type")), ns))
                {
                    yield return da;
                }
            }
        }
    }
}
