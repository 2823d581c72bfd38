/*
 * Keeps a profile's saved progress in step with a synchronization layer by exposing it as commits.
 * The local save file is read into a cached Commit on demand, and commits received from elsewhere
 * are written back to that file. While the profile is playing, each persisted data model becomes a
 * new commit that is pushed to every subscribed observer. Commit wraps the raw data and metadata,
 * adds a generation number and a completion count, and orders commits so the most advanced sorts
 * first. The Factory builds one manager per profile from that profile's session.
 */
namespace TalreLin.Geometry.App.Synchronization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Kahoot.CloudStorage;
    using Kahoot.CloudStorage.Utilities;
    using Kahoot.Profiles;
    using Kahoot.Profiles.Session;
    using Kahoot.Profiles.Synchronization.State;
    using Kahoot.Synchronization;
    using TalreLin.AccountServices.Storage;
    using TalreLin.Geometry.App.Synchronization;
    using TalreLin.Geometry.App.Storage;
    using UnityEngine;
    using VALROVIA.Persistence;

    public class ProfileStateManager : IProfileStateManager, IObservable<ICommit>, IDisposable
    {
        /// <summary>
        /// Supplies the profile id for the save path and the playing flag that gates writes and
        /// change notifications.
        /// </summary>
        private readonly IProfileSession profileSession;
        private readonly IDataStorageManager dataStorageManager;
        private readonly ISerializor<string> serializer;

        private readonly List<IObserver<ICommit>> observers = new List<IObserver<ICommit>>();

        /// <summary>
        /// Cached state. It is null until GetState builds it or another method sets it, and a null
        /// SetState clears it.
        /// </summary>
        private Commit commit;

        public ProfileStateManager(IProfileSession profileSession, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
        {
            this.profileSession = profileSession;
            this.dataStorageManager = dataStorageManager;
            this.serializer = serializer;

            // Subscribes to persistence events immediately; Dispose must be called to detach the
            // handler from dataStorageManager.
            this.Initialize();
        }

        public void Initialize()
        {
            this.dataStorageManager.onDataModelPersisted += this.OnStateChanged;
        }

        public void Dispose()
        {
            this.dataStorageManager.onDataModelPersisted -= this.OnStateChanged;
        }

        public IDisposable Subscribe(IObserver<ICommit> observer)
        {
            // A repeated observer is not added twice; the returned Unsubscriber is built over the
            // same list.
            if (!this.observers.Contains(observer))
            {
                this.observers.Add(observer);
            }
            return new Unsubscriber<ICommit>(this.observers, observer);
        }

        public ICommit GetState()
        {
            // Builds from disk only on the first call after construction or reset; later calls
            // return the cached commit even if the file changes.
            return this.commit = this.commit ?? new Commit(this.GenerateStorageData());
        }

        private DataPersistenceObjectModel GenerateStorageData()
        {
            var progressPath = StorageUtility.GetProfileSavePath(this.profileSession.Profile.Id);

            // A missing save file yields an empty model, so a profile that never saved still has a
            // commit.
            var persistenceObjectModel = File.Exists(progressPath) ?
                new ObjectFileStorer(this.serializer, progressPath).LoadObject<DataPersistenceObjectModel>() :
                new DataPersistenceObjectModel();

            // loads with json data
            persistenceObjectModel.GetData();

            return persistenceObjectModel;
        }

        /// <summary>
        /// Replaces the cache with a wrapper around the incoming commit and notifies observers in
        /// subscription order; nothing is written to disk.
        /// </summary>
        public void UpdateState(ICommit commit)
        {
            this.commit = new Commit(commit);

            foreach (var observer in this.observers)
            {
                observer.OnNext(commit);
            }
        }

        public void SetState(ICommit state)
        {
            var progressPath = StorageUtility.GetProfileSavePath(this.profileSession.Profile.Id);

            // A null state means reset: both the cache and the save file are removed, so the next
            // GetState starts from an empty model.
            if (state == null)
            {
                Debug.Log($"===> Profile {this.profileSession.Profile} State reset");
                this.commit = null;

                if (File.Exists(progressPath))
                {
                    File.Delete(progressPath);
                }

                return;
            }

            // Throws while the profile is playing, so the save file is only replaced between play
            // sessions.
            if (this.profileSession.IsPlaying())
            {
                throw new ProfileStateSynchronizationException(
                    this.profileSession.Profile,
                    "unable to restore commit during profile play session");
            }

            if (this.profileSession.PlaySession != null && this.profileSession.IsPlaying())
            {
                this.dataStorageManager.SetEnabled(this.profileSession.Profile.Id, false);
            }

            this.commit = new Commit(state);

            // Creates the save folder if needed, then writes the commit bytes as text to the
            // profile path.
            new FileInfo(progressPath).Directory.Create();

            File.WriteAllText(progressPath, EncodingUtility.GetString(state.Data));

            Debug.Log($"===> Profile {this.profileSession.Profile} State set from cloud | {state.GetLastModified()}");
        }

        private void OnStateChanged(string id, IFullDataStorage storage)
        {
            // Only events for this manager's profile are handled.
            if (this.profileSession.Profile.Id != id)
            {
                return;
            }

            // Outside play sessions, persisted changes produce no commit and no notification.
            if (this.profileSession.IsPlaying())
            {
                var model = new DataPersistenceObjectModel();
                var data = model.GetData();
                // Copies every key from the persisted storage into a fresh model, which the Commit
                // constructor then serializes and stamps.
                foreach (string key in storage.GetAllKeys())
                {
                    data[key] = storage.Get(key);
                }

                var commit = new Commit(model);
                Debug.Log($"===> Profile {this.profileSession.Profile} State changed | {commit.GetLastModified()}");
                this.UpdateState(commit);
            }
        }

        public class Factory : IFactory<IProfile, IProfileStateManager>
        {
            private readonly IProfileSessionManager profileSessionManager;
            private readonly IDataStorageManager dataStorageManager;
            private readonly ISerializor<string> serializer;

            public Factory(IProfileSessionManager profileSessionManager, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
            {
                this.profileSessionManager = profileSessionManager;
                this.dataStorageManager = dataStorageManager;
                this.serializer = serializer;
            }

            public IProfileStateManager Create(IProfile profile)
            {
                return new ProfileStateManager(this.profileSessionManager.GetOrCreate(profile), this.dataStorageManager, this.serializer);
            }
        }

        /// <summary>
        /// Adapter over an ICommit that reads its metadata as a generation number and a
        /// Progression, and defines the ordering between commits.
        /// </summary>
        public class Commit : ICommit
        {
            public const string progressionKey = "progression";

            private readonly ICommit commit;

            /// <summary>
            /// Serializes the model to JSON bytes, builds the base metadata from it, then adds
            /// last-modified as local time in the invariant culture.
            /// </summary>
            public Commit(DataPersistenceObjectModel state) : this(new Kahoot.Synchronization.Commit(EncodingUtility.GetBytes(JsonUtility.ToJson(state)), GetMetadata(state)))
            {
                this.Metadata.Add("last-modified", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            }

            public Commit(ICommit commit)
            {
                this.commit = commit;
            }

            public byte[] Data
            {
                get { return this.commit.Data; }
            }

            public IDictionary<string, string> Metadata
            {
                get { return this.commit.Metadata; }
            }

            public bool Equals(ICommit other)
            {
                return this.commit.Equals(other);
            }

            public Progression Progression
            {
                get
                {
                    string progression;
                    if (!Metadata.TryGetValue(progressionKey, out progression))
                    {
                        progression = string.Empty;
                    }

                    // A missing key becomes an empty string. Like any value not starting with '{',
                    // it yields default(Progression) instead of being parsed.
                    if (!progression.StartsWith("{"))
                    {
                        return default(Progression);
                    }

                    return JsonUtility.FromJson<Progression>(Metadata[progressionKey]);
                }
            }

            public int Version
            {
                get { return GetIntValueFromMetadata("data_generation", Metadata); }
            }

            public int CompareTo(ICommit other)
            {
                var otherCommit = new Commit(other);

                var c0 = this.Version.CompareTo(otherCommit.Version);
                var c1 = this.Progression.CompareTo(otherCommit.Progression);

                // Version decides first and progression only breaks ties. Negating makes the newer
                // or more advanced commit compare lower: this version 2 against version 1 gives c0
                // of 1 and a result of -1.
                var c = (c0 != 0 ? c0 : c1) * -1;

                Debug.Log($"Compare This=(v:{this.Version}, p:{this.Progression.totalCompletedLevels}, d:{this.GetLastModified()}) to Other=(v:{otherCommit.Version}, p:{otherCommit.Progression.totalCompletedLevels}, d:{otherCommit.GetLastModified()}) -> {c}");
                return c;
            }

            private static IDictionary<string, string> GetMetadata(DataPersistenceObjectModel state)
            {
                var progression = new ProgressionCalculator().Compute(state);

                var data = state.GetData();
                // Generation comes from the PlayerStatus stored under the progression key, or from
                // a new PlayerStatus's default version when the key is absent.
                int generation = (data.ContainsKey(progressionKey) ? data[progressionKey] as TalreLin.Geometry.Core.Progression.PlayerStatus : new TalreLin.Geometry.Core.Progression.PlayerStatus()).version;

                return new Dictionary<string, string>
                {
                    { "app_version", Application.version },
                    { "data_generation", generation.ToString(CultureInfo.InvariantCulture) },
                    { "data_format_int", 1.ToString() },
                    { progressionKey, JsonUtility.ToJson(progression) }
                };
            }

            private static int GetIntValueFromMetadata(string key, IDictionary<string, string> metadata)
            {
                // An absent key gives -1, and a present value that is not an integer makes
                // int.Parse throw.
                if (!metadata.ContainsKey(key))
                {
                    return -1;
                }
                return int.Parse(metadata[key], CultureInfo.InvariantCulture);
            }

            private static float GetFloatValueFromMetadata(string key, IDictionary<string, string> metadata)
            {
                if (!metadata.ContainsKey(key))
                {
                    return -1;
                }
                return float.Parse(metadata[key], CultureInfo.InvariantCulture);
            }
        }
    }
}
