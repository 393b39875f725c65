using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.GDEDispatcher
{
    /// <summary>
    /// Helpers of the graphical display part for the device SCL file.
    /// </summary>
    public static class GDEUtils
    {
        /// <summary>
        /// Points the logical node references of the file's Substation section (LNode iedName) at the IED's technical key.
        /// </summary>
        public static void UpdateSubstationTechnKeys(IPCMNavigatorStructureObject nso, string sclFile, string technicalKey)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sclFile);
            foreach (XmlElement lNode in XMLHandler.GetXPathNodes(doc, "/SCL/Substation//LNode[@iedName]"))
            {
                lNode.SetAttribute("iedName", technicalKey);
            }
            doc.PreserveWhitespace = true;
            doc.Save(sclFile);
            new PCMToolMessage("Substation references of " + nso.Caption + " point at " + technicalKey, Category.Debug);
        }
    }
}
