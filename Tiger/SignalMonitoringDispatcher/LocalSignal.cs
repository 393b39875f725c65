/*
 * Adds to the monitoring Signal base a unit conversion factor, kept as plain text.
 */
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
    /// <summary>
    /// 本地信号实体
    /// </summary>
    public class LocalSignal : Signal
    {
        private string unitConversion;
        /// <summary>
        /// 设置/获取 单位转换系数
        /// </summary>
        public string UnitConversion
        {
            get { return unitConversion; }
            // The value is stored as given, without parsing or checks, so null or non-numeric text
            // is kept.
            set { unitConversion = value; }
        }
    }
}
