using PIGBackendless;
using PIGBackendless.Async;
using PIGBackendless.Exception;

namespace PIG.LicenseManagers
{
    /// <summary>
    /// This computer's activation data: the user, and the ids and add-in version that AdsClicks
    /// reads.
    /// </summary>
    class UserInfo : AdsClicks
    {
        public UserInfo()
        {
        }

        public UserInfo(string targetUser, Autodesk.Revit.ApplicationServices.Application revitApp)
        {
            User = targetUser;
        }

        /// <summary>
        /// Records this computer's data online; the outcome is not waited for.
        /// </summary>
        public void StorePCData()
        {
            if (Backendless.Persistence == null) RegisterManager.ConnectApp();
            Backendless.Persistence.Save(this, new AsyncCallback<UserInfo>(
                delegate (UserInfo savedInfo) { },
                delegate (BackendlessFault fault) { }));
        }
    }
}
