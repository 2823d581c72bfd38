// Stand-in for the studio family hub's profile-system installer: hands the hub's profile system the game's state-manager factory and sync triggers, with which the host's hub syncs.
using System.Collections.Generic;
using System.Linq;
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;
using Kahoot.Synchronization;
using UnityEngine;

namespace KahootFamily.Profiles
{
    /// <summary>A busy indicator the profile system shows while it works.</summary>
    public interface ISpinner
    {
    }

    public class ProfileSystemManager
    {
        public ProfileSystemManager(IProfileSessionManager profileSessionManager, ISpinner spinner)
        {
            ProfileSessionManager = profileSessionManager;
            Spinner = spinner;
        }

        public IProfileSessionManager ProfileSessionManager { get; }
        public ISpinner Spinner { get; }
        public IFactory<IProfile, IProfileStateManager> ProfileStateManagerFactory { get; set; }
        public List<ISynchronizationTrigger> SynchronizationTriggers { get; } = new List<ISynchronizationTrigger>();
    }

    public abstract class ProfileSystemInstaller : ScriptableObject
    {
        protected ProfileSystemManager manager;

        public void Install(ProfileSystemManager manager)
        {
            this.manager = manager;
            manager.ProfileStateManagerFactory = ResolveProfileStateManagerFactory();
            manager.SynchronizationTriggers.AddRange(ResolveProfileStateSynchronizerTriggers() ?? Enumerable.Empty<ISynchronizationTrigger>());
        }

        protected IProfileSessionManager ResolveProfileSessionManager() => manager.ProfileSessionManager;

        protected abstract IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory();

        protected abstract IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers();
    }
}
