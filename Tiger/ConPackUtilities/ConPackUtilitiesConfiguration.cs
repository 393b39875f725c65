using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Members the configuration wizard's generation uses, ported from ConPackUtilitiesRIO (StoreCDS).
    /// </summary>
    public partial class ConPackUtilities
    {
        /// <summary>
        /// Stores the IED's configuration data: up to five tries, one second apart.
        /// </summary>
        public bool StoreCDS(IPCMNavigatorStructureObject nso)
        {
            IPCMConfigurationDataServer cds = null;
            bool returnVal = false;
            try
            {
                cds = (IPCMConfigurationDataServer)nso.Kernel.GetServiceTool("ConfigurationDataServer");
            }
            catch (Exception e)
            {
                new PCMToolMessage("Storing the configuration data failed. " + e.Message, Category.Error);
                return returnVal;
            }
            if (cds != null)
            {
                for (int count = 0; count < 5; count++)
                {
                    try
                    {
                        cds.Store(nso, null);
                        returnVal = true;
                    }
                    catch (Exception e)
                    {
                        new PCMToolMessage("Storing the configuration data failed. " + e.Message, Category.Error);
                        Thread.Sleep(1000);
                    }
                    if (returnVal)
                        break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// A 620 series IED of the IEC standard.
        /// </summary>
        public static bool Is620IEC(IPCMNavigatorStructureObject nso)
        {
            IPropertyDescriptor descriptor = ((IPropertyDescriptorBroker)GetParentIEDNso(nso).PCMObjectType).GetDescriptor();
            return descriptor.IedTypeName.EndsWith("620") && !descriptor.IsAnsi();
        }

        /// <summary>
        /// The IED's package offers a touch-screen local HMI: a display type of ACT/DisplayTypesHash.xml is
        /// described as a touch screen.
        /// </summary>
        public static bool IsNewTouchScreenLhmiSupported(IPCMNavigatorStructureObject nso)
        {
            string file = Path.Combine(Path.Combine(GetParentIEDNso(nso).ConnPackRootDirectory(), "ACT"), "DisplayTypesHash.xml");
            return File.Exists(file) && XDocument.Load(file).Descendants("DisplayType")
                .Any(d => ((string)d.Attribute("Description") ?? string.Empty).IndexOf("touch", StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
