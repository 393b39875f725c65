// Stand-in for the PCM host's user management interface v3 (DRAVEVIO.PCM.PCMInterfaces): the function naming style,
// and the notice of a changed system setting.
namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum SystemSetting { Language, Naming, SymbolStandard, FBNamingStyle }

    public enum FunctionNamingStyle { FB, FB_IEC, FB_ANSI, FB_IEC_ANSI }

    public class SystemSettingChangedEventArgs : System.EventArgs
    {
        public SystemSettingChangedEventArgs(SystemSetting systemSettingType) { SystemSettingType = systemSettingType; }
        public SystemSetting SystemSettingType { get; }
    }

    public delegate void SystemSettingChangedEventHandler(SystemSettingChangedEventArgs e);

    public interface IPCMUserManagement_v3 : IPCMUserManagement
    {
        event SystemSettingChangedEventHandler systemSettingChanged;
        FunctionNamingStyle GetFunctionNamingStyle();
    }
}
