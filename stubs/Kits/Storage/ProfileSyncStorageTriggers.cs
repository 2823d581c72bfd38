// Stand-in for the studio account kit's cloud-sync triggers (on profile state change, on app resume): plain, they never fire, since no cloud storage is reached.
using System;
using KahootFamily.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Synchronization;

namespace TalreLin.AccountServices.Storage
{
    public class ProfileSyncStorageOnStateChanged : ISynchronizationTrigger
    {
        public ProfileSyncStorageOnStateChanged(IProfileSessionManager profileSessionManager)
        {
        }
    }

    public class ProfileSyncStorageOnResume : ISynchronizationTrigger
    {
        [Serializable]
        public class Settings
        {
        }

        public ProfileSyncStorageOnResume(ISpinner spinner, IProfileSessionManager profileSessionManager, Settings settings)
        {
        }
    }
}
