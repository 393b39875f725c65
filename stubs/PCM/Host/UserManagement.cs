// Stand-in for the PCM host's user management service ("UMS"): the current user's culture and function naming style;
// a changed setting is told to the subscribers.
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class UserManagement : IPCMUserManagement_v3
    {
        public string Caption { get { return "UMS"; } }
        public string Name { get { return Caption; } }
        public PCMToolType Type { get { return PCMToolType.Service; } }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
        public CultureInfo GetCurrentCulture() { return Culture; }
        public bool ShowWizards { get; set; } = true;
        public FunctionNamingStyle NamingStyle { get; private set; } = FunctionNamingStyle.FB;
        public FunctionNamingStyle GetFunctionNamingStyle() { return NamingStyle; }
        public event SystemSettingChangedEventHandler systemSettingChanged;
        public void SetFunctionNamingStyle(FunctionNamingStyle style)
        {
            NamingStyle = style;
            systemSettingChanged?.Invoke(new SystemSettingChangedEventArgs(SystemSetting.Naming));
        }
    }
}
