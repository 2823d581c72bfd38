// Stand-in for the studio account kit's storage-manager asset: a ScriptableObject that forwards to the manager bound in the container that injects it.
using System;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public class DataStorageManagerScriptableProxy : ScriptableObject, IDataStorageManager
    {
        [global::Zenject.Inject] IDataStorageManager manager = null;

        public event Action<string, IFullDataStorage> onDataModelPersisted
        {
            add => manager.onDataModelPersisted += value;
            remove => manager.onDataModelPersisted -= value;
        }

        public void InitializeAndAdd(IFullDataStorage storage, string id) => manager.InitializeAndAdd(storage, id);
        public void Remove(IFullDataStorage storage) => manager.Remove(storage);
        public void SetDirty(string id, bool dirty) => manager.SetDirty(id, dirty);
        public void SetEnabled(string id, bool enabled) => manager.SetEnabled(id, enabled);
        public void PersistChanges() => manager.PersistChanges();
    }
}
