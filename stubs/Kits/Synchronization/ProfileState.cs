// Stand-in for the studio profile-sync kit's state contracts: a profile's state as a commit, the factory that makes a manager per profile, and the sync error.
using System;
using Kahoot.Profiles;
using Kahoot.Synchronization;

namespace Kahoot.Profiles.Synchronization.State
{
    public interface IProfileStateManager
    {
        ICommit GetState();
        void SetState(ICommit state);
    }

    public interface IFactory<TParam, TValue>
    {
        TValue Create(TParam param);
    }

    public class ProfileStateSynchronizationException : Exception
    {
        public ProfileStateSynchronizationException(IProfile profile, string message) : base($"profile {profile?.Id}: {message}")
        {
        }
    }
}
