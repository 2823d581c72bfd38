// Stand-in for the studio account kit's cloud-sync triggers: on a change of the playing profile's state, and on a profile's resume (its session entered again, before it plays; the host has no app pause).
using System;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using KahootFamily.Profiles;

namespace TalreLin.AccountServices.Storage
{
    /// <summary>Fires for the current profile when a state manager tells of a new commit (they do so while their profile plays).</summary>
    public class ProfileSyncStorageOnStateChanged : ISynchronizationTrigger, IObserver<ICommit>
    {
        readonly IProfileSessionManager m_ProfileSessionManager;

        public ProfileSyncStorageOnStateChanged(IProfileSessionManager profileSessionManager)
        {
            m_ProfileSessionManager = profileSessionManager;
        }

        public event Action<IProfile> Fired;

        public void Watch(IProfileStateManager state)
        {
            (state as IObservable<ICommit>)?.Subscribe(this);
        }

        public void OnNext(ICommit commit) => Fired?.Invoke(m_ProfileSessionManager.GetCurrent().Profile);

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    /// <summary>Fires for a profile as its session is entered again.</summary>
    public class ProfileSyncStorageOnResume : ISynchronizationTrigger
    {
        [Serializable]
        public class Settings
        {
        }

        public ProfileSyncStorageOnResume(ISpinner spinner, IProfileSessionManager profileSessionManager, Settings settings)
        {
            profileSessionManager.Resuming += session => Fired?.Invoke(session.Profile);
        }

        public event Action<IProfile> Fired;

        public void Watch(IProfileStateManager state)
        {
        }
    }
}
