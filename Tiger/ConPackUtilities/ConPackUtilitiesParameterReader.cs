using System;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The members the parameter reader calls.
    /// </summary>
    public partial class ConPackUtilities
    {
        private const string FIX_MONITORING_MENU = "FixMonitoringMenu";

        /// <summary>
        /// Remembers on the IED whether the monitoring menu function ids must be replaced.
        /// </summary>
        public static void SetValueForFixMonitoringMenu(IPCMNavigatorStructureObject nso, bool value)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            if (!iedNso.Dso.HasProperty(FIX_MONITORING_MENU))
                iedNso.Dso.CreatePropertySpec(new PropertySpec(FIX_MONITORING_MENU, typeof(bool)));
            iedNso.Dso.SetPropertyValue(FIX_MONITORING_MENU, value);
        }

        public static bool IsRequiredToFixMonitoringMenu(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);
            return iedNso.Dso.HasProperty(FIX_MONITORING_MENU) && Convert.ToBoolean(iedNso.Dso.GetPropertyValue(FIX_MONITORING_MENU));
        }

        /// <summary>
        /// The application design folder of the IED's order code, or null without an order code.
        /// </summary>
        public static string GetSelectedApplicationDesign(IPCMNavigatorStructureObject nso)
        {
            OrderCodeVersionInfo orderCodeVersionInfo = GetOrderCodeVersionInfo(nso);
            return orderCodeVersionInfo == null ? null : orderCodeVersionInfo.ConPack_Version;
        }
    }
}
