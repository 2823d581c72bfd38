// Stand-in for the studio persistence kit's key-to-object storage contracts.
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    public interface IDataStorage
    {
        bool HasKey(string key);
        T Get<T>(string key);
        object Get(string key);
        void Set(string key, object value);
    }

    public interface IFullDataStorage : IDataStorage
    {
        /// <summary>True once Set has changed the data and until it is saved.</summary>
        bool IsDirty { get; set; }

        IEnumerable<string> GetAllKeys();

        /// <summary>Reads the stored data, unless it has been read already.</summary>
        void Initialize();

        void Save();
    }
}
