// Stand-in for the PCM host's IED user management service (DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM and
// DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects): it hands out the user credentials stored for an IED.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects;

namespace DRAVEVIO.PCM.Tools.IEDUM.BusinessObjects
{
    public enum IEDUMDialogResult { Failure, Cancel, Success, Ok = Success, OK = Success }

    public class Password
    {
        public Password(string value) { PasswordValue = value; }
        public string PasswordValue { get; }
    }

    public interface IUser
    {
        string Name { get; set; }
        Password Password { get; }
    }

    public class User : IUser
    {
        public User(string name, string password) { Name = name; Password = new Password(password); }
        public string Name { get; set; }
        public Password Password { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
    public enum LoginType { Connect, Refresh, OpenProject, RenewCertificate, LookFirstInMemory, InteractiveLogin, CONPACK, ftpLogin, defLogin }

    public static class IEDUMToolIDs
    {
        public const string IEDUMServicetoolID = "IEDUMServiceTool";
    }

    public interface IIEDUMServiceTool : IPCMTool
    {
        IEDUMDialogResult GetUser(Guid iedGuid, LoginType loginType, out IUser user, bool showDialog = false);
        IEDUMDialogResult GetUser(string iedGuid, LoginType loginType, out IUser user, bool showDialog);
    }

    /// <summary>The host's "IEDUMServiceTool": the users stored per IED (by its guid). Logins that ask the user anew
    /// (Refresh, RenewCertificate, InteractiveLogin) have no user to ask here and are cancelled.</summary>
    public class IEDUMServiceTool : IIEDUMServiceTool
    {
        public string Caption { get { return "IEDUMServiceTool"; } }
        public string Name { get { return Caption; } }
        public DRAVEVIO.PCM.PCMInterfaces.PCMToolType Type { get { return DRAVEVIO.PCM.PCMInterfaces.PCMToolType.Service; } }
        readonly Dictionary<Guid, IUser> users = new Dictionary<Guid, IUser>();

        public void StoreUser(Guid iedGuid, string name, string password) { users[iedGuid] = new User(name, password); }

        public IEDUMDialogResult GetUser(Guid iedGuid, LoginType loginType, out IUser user, bool showDialog = false)
        {
            bool found = users.TryGetValue(iedGuid, out user) && !Interactive(loginType);
            return found ? IEDUMDialogResult.Success : IEDUMDialogResult.Cancel;
        }

        public IEDUMDialogResult GetUser(string iedGuid, LoginType loginType, out IUser user, bool showDialog)
        {
            user = null;
            Guid guid;
            return Guid.TryParse(iedGuid, out guid) && users.TryGetValue(guid, out user) && !Interactive(loginType) ? IEDUMDialogResult.Success : IEDUMDialogResult.Cancel;
        }

        static bool Interactive(LoginType loginType)
        {
            return loginType == LoginType.Refresh || loginType == LoginType.RenewCertificate || loginType == LoginType.InteractiveLogin;
        }
    }

    /// <summary>The IED user management configuration tool's dispatcher and type data of an object type (the tool's
    /// side is not stood in; nothing here calls into them).</summary>
    public interface IIEDUMDispatcher { }

    public interface IIEDUMTypeDataBroker { }

    public interface IIEDUMDispatcherBroker
    {
        IIEDUMDispatcher GetIEDUMDispatcher();
        IIEDUMTypeDataBroker GetIEDUMTypeDataBroker();
    }
}
