// Stand-in for the studio profile-sync kit's synchronizer and its cloud storage: a folder (cloud/ under the persistent data path, or one that two data folders share, as two devices) holds each profile's last commit; when a trigger fires for a profile, its local commit and the stored one are ranked with the commit's CompareTo: the higher one is stored, or put back through the state manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kahoot.CloudStorage.Utilities;
using Kahoot.Synchronization;
using Newtonsoft.Json;
using UnityEngine;

namespace Kahoot.Profiles.Synchronization.State
{
    public class ProfileStateSynchronizer : IDisposable
    {
        /// <summary>The folder standing for the cloud; null for cloud/ under the persistent data path.</summary>
        public static string CloudFolder;

        class StoredCommit
        {
            public string data;
            public Dictionary<string, string> metadata;
        }

        readonly IFactory<IProfile, IProfileStateManager> m_Factory;
        readonly List<ISynchronizationTrigger> m_Triggers;
        readonly Dictionary<string, IProfileStateManager> m_States = new Dictionary<string, IProfileStateManager>();

        public ProfileStateSynchronizer(IFactory<IProfile, IProfileStateManager> factory, IEnumerable<ISynchronizationTrigger> triggers)
        {
            m_Factory = factory;
            m_Triggers = triggers.ToList();
            foreach (ISynchronizationTrigger trigger in m_Triggers)
                trigger.Fired += Synchronize;
        }

        /// <summary>The profile's state manager, made by the factory the first time and shown to the triggers.</summary>
        public IProfileStateManager State(IProfile profile)
        {
            if (!m_States.TryGetValue(profile.Id, out IProfileStateManager state))
            {
                m_States[profile.Id] = state = m_Factory.Create(profile);
                foreach (ISynchronizationTrigger trigger in m_Triggers)
                    trigger.Watch(state);
            }
            return state;
        }

        /// <summary>Stores the local commit when it ranks first (or none is stored); restores the stored one when it does, unless the manager refuses.</summary>
        public void Synchronize(IProfile profile)
        {
            IProfileStateManager state = State(profile);
            ICommit local = state.GetState();
            string path = Path.Combine(CloudFolder ?? Path.Combine(Application.persistentDataPath, "cloud"), "profile_" + profile.Id + ".json");
            StoredCommit stored = File.Exists(path) ? JsonConvert.DeserializeObject<StoredCommit>(File.ReadAllText(path)) : null;
            ICommit cloud = stored == null ? null : new Commit(EncodingUtility.GetBytes(stored.data), stored.metadata);
            int rank = cloud == null ? -1 : local.CompareTo(cloud);
            if (rank < 0)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(new StoredCommit { data = EncodingUtility.GetString(local.Data), metadata = new Dictionary<string, string>(local.Metadata) }, Formatting.Indented));
                Debug.Log($"Profile {profile.Id} state stored");
            }
            else if (rank > 0)
            {
                try
                {
                    state.SetState(cloud);
                }
                catch (ProfileStateSynchronizationException e)
                {
                    Debug.LogWarning(e.Message);
                }
            }
        }

        public void Dispose()
        {
            foreach (IDisposable state in m_States.Values.OfType<IDisposable>())
                state.Dispose();
        }
    }
}
