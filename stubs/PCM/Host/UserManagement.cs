// Stand-in for the PCM host's user management service ("UMS"): the current user's culture.
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.Host
{
    public class UserManagement : IPCMUserManagement
    {
        public string Caption { get { return "UMS"; } }
        public PCMToolType Type { get { return PCMToolType.Service; } }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
        public CultureInfo GetCurrentCulture() { return Culture; }
    }
}
