/*
 * Reports setting groups as handled for the whole device rather than per function. Every request
 * receives one shared descriptor naming the parameters that hold the active setting group and the
 * number of setting groups.
 */
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    internal class SettingGroupTypeData : IPCMSettingGroupTypeData
    {
        #region IPCMSettingGroupTypeData
        /// <summary>
        /// The nso argument is ignored; every call returns the same static descriptor instance.
        /// </summary>
        public IPCMSettingGroupControlTypeDescriptor GetSettingGroupControlTypeDescriptor(IPCMNavigatorStructureObject nso)
        {
            return _settingGroupControl;
        }

        public bool HasFunctionSpecificSettingGroup
        {
            get { return false; }
        }

        #region Private variables
        private static readonly IPCMSettingGroupControlTypeDescriptor _settingGroupControl = new SettingGroupControlTypeDescriptor();
        #endregion

        private class SettingGroupControlTypeDescriptor : IPCMSettingGroupControlTypeDescriptor
        {
            public string ActiveSettingGroupParameter
            {
                get { return "LD0.LLN0.SGCB.ActSG"; }
            }

            public string NumberOfSettingGroupParameter
            {
                get { return "LD0.LLN0.SGCB.NumOfSG"; }
            }
        }
        #endregion IPCMSettingGroupTypeData
    }
}
