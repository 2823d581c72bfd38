// Stand-in for the studio persistence kit's file-backed storage: a DataPersistenceObjectModel read from and saved to one JSON file.
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.Persistence
{
    public class FileBaseDataStorage : IFullDataStorage
    {
        readonly ObjectFileStorer m_Storer;
        DataPersistenceObjectModel m_Model;

        public FileBaseDataStorage(ObjectFileStorer storer)
        {
            m_Storer = storer;
        }

        public bool IsDirty { get; set; }

        IDictionary<string, object> Data
        {
            get
            {
                Initialize();
                return m_Model.GetData();
            }
        }

        public void Initialize()
        {
            if (m_Model == null)
                m_Model = m_Storer.LoadObject<DataPersistenceObjectModel>() ?? new DataPersistenceObjectModel();
        }

        public bool HasKey(string key) => Data.ContainsKey(key);

        public T Get<T>(string key) => (T)Get(key);

        public object Get(string key) => Data.TryGetValue(key, out object value) ? value : null;

        public void Set(string key, object value)
        {
            Data[key] = value;
            IsDirty = true;
        }

        public IEnumerable<string> GetAllKeys() => Data.Keys.ToList();

        /// <summary>Writes the values as they are now, also those changed in place since they were set.</summary>
        public void Save()
        {
            Initialize();
            m_Model.Pack();
            m_Storer.SaveObject(m_Model);
            IsDirty = false;
        }
    }
}
