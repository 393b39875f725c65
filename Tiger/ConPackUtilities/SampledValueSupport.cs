using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Sampled value (IEC 61850-9-2) support of an IED: the length limit of its SMV identifiers and
    /// the sampled value inputs (ExtRef with serviceType SMV) of a received SCL file.
    /// </summary>
    public class SampledValueSupport
    {
        private const string SclNamespace = "http://www.iec.ch/61850/2003/SCL";
        private readonly IPCMNavigatorStructureObject _nso;

        public SampledValueSupport(IPCMNavigatorStructureObject nso)
        {
            _nso = nso;
        }

        /// <summary>
        /// The smvID is a VisString129 from edition 2 on and a VisString65 in edition 1.
        /// </summary>
        public static int SMVIDMaxLength(IPCMNavigatorStructureObject nso)
        {
            return nso.GetSclEdition(SclEdition.Of.IED) == SclEdition.Scl61850Editions.Edition1 ? 65 : 129;
        }

        /// <summary>
        /// Copies the sampled value inputs of the IED from the source file into the target file: each
        /// SMV ExtRef of the source replaces the ExtRef of the target with the same intAddr, or is
        /// added to the target's LN of the same LDevice/prefix/lnClass/inst.
        /// </summary>
        public void UpdateSMVExtRefs(string sourcePath, string targetPath)
        {
            XmlDocument source = new XmlDocument();
            source.Load(sourcePath);
            XmlDocument target = new XmlDocument();
            target.Load(targetPath);
            XmlNamespaceManager ns = new XmlNamespaceManager(target.NameTable);
            ns.AddNamespace("scl", SclNamespace);

            string ied = "/scl:SCL/scl:IED[@name='" + _nso.Caption + "']";
            bool changed = false;
            foreach (XmlElement extRef in source.SelectNodes(ied + "//scl:ExtRef[@serviceType='SMV']", ns))
            {
                XmlElement ln = (XmlElement)extRef.ParentNode.ParentNode;
                XmlElement lDevice = (XmlElement)ln.ParentNode;
                string lnPath = ied + "//scl:LDevice[@inst='" + lDevice.GetAttribute("inst") + "']/scl:" + ln.LocalName
                    + "[@lnClass='" + ln.GetAttribute("lnClass") + "' and @inst='" + ln.GetAttribute("inst") + "' and string(@prefix)='" + ln.GetAttribute("prefix") + "']";
                XmlElement targetLn = (XmlElement)target.SelectSingleNode(lnPath, ns);
                if (targetLn == null)
                    continue;
                XmlNode inputs = targetLn.SelectSingleNode("scl:Inputs", ns);
                if (inputs == null)
                    inputs = targetLn.AppendChild(target.CreateElement("Inputs", SclNamespace));
                XmlNode copy = target.ImportNode(extRef, true);
                XmlNode old = inputs.SelectSingleNode("scl:ExtRef[@intAddr='" + extRef.GetAttribute("intAddr") + "']", ns);
                if (old != null)
                    inputs.ReplaceChild(copy, old);
                else
                    inputs.AppendChild(copy);
                changed = true;
            }
            if (changed)
                target.Save(targetPath);
        }
    }
}
