// Stand-in for the studio account kit's storage manager: a registry of open storages by id that saves the changed ones and reports each save.
using System;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public interface IDataStorageManager
    {
        /// <summary>Raised after a storage was saved, with the id it is registered under.</summary>
        event Action<string, IFullDataStorage> onDataModelPersisted;

        void InitializeAndAdd(IFullDataStorage storage, string id);
        void Remove(IFullDataStorage storage);
        void SetDirty(string id, bool dirty);
        void SetEnabled(string id, bool enabled);
        void PersistChanges();
    }

    public class DataStorageManager : IDataStorageManager, IDisposable
    {
        // The installer's serialized settings: the game sets none that this stand-in reads.
        [Serializable]
        public class Settings
        {
        }

        class Entry
        {
            public string id;
            public IFullDataStorage storage;
            public bool enabled = true;
        }

        readonly List<Entry> m_Entries = new List<Entry>();

        public event Action<string, IFullDataStorage> onDataModelPersisted;

        /// <summary>The app's own storage is registered at once under its id.</summary>
        public DataStorageManager(Settings settings, IFullDataStorageWithId appStorage)
        {
            if (appStorage != null)
                InitializeAndAdd(appStorage, appStorage.Id);
        }

        /// <summary>Reads the storage's data and registers it, enabled, under the id (replacing one under the same id).</summary>
        public void InitializeAndAdd(IFullDataStorage storage, string id)
        {
            storage.Initialize();
            m_Entries.RemoveAll(e => e.id == id);
            m_Entries.Add(new Entry { id = id, storage = storage });
        }

        /// <summary>Unregisters the storage, saving its pending changes first when it is enabled.</summary>
        public void Remove(IFullDataStorage storage)
        {
            Entry entry = m_Entries.FirstOrDefault(e => e.storage == storage);
            if (entry == null)
                return;
            Persist(entry);
            m_Entries.Remove(entry);
        }

        public void SetDirty(string id, bool dirty)
        {
            foreach (Entry entry in m_Entries.Where(e => e.id == id))
                entry.storage.IsDirty = dirty;
        }

        /// <summary>A disabled storage is not saved until it is enabled again.</summary>
        public void SetEnabled(string id, bool enabled)
        {
            foreach (Entry entry in m_Entries.Where(e => e.id == id))
                entry.enabled = enabled;
        }

        /// <summary>Saves every enabled storage that has changes, raising onDataModelPersisted for each.</summary>
        public void PersistChanges()
        {
            foreach (Entry entry in m_Entries.ToList())
                Persist(entry);
        }

        void Persist(Entry entry)
        {
            if (!entry.enabled || !entry.storage.IsDirty)
                return;
            entry.storage.Save();
            onDataModelPersisted?.Invoke(entry.id, entry.storage);
        }

        public void Dispose()
        {
            PersistChanges();
        }
    }
}
