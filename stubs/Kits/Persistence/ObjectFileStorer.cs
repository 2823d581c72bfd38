// Stand-in for the studio persistence kit's file storer: one object per file, written and read through an ISerializor<string>.
using System.IO;

namespace VALROVIA.Persistence
{
    public class ObjectFileStorer
    {
        readonly ISerializor<string> m_Serializor;
        readonly string m_Path;
        readonly bool m_CreateDirectory;

        /// <param name="createDirectory">Whether saving creates the file's folder when it is missing.</param>
        public ObjectFileStorer(ISerializor<string> serializor, string path, bool createDirectory = true)
        {
            m_Serializor = serializor;
            m_Path = path;
            m_CreateDirectory = createDirectory;
        }

        /// <summary>The file's path; with createDirectory, its folder is made first.</summary>
        public string GetPath(bool createDirectory)
        {
            if (createDirectory)
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
            return m_Path;
        }

        /// <summary>The stored object, or the type's default when there is no file.</summary>
        public T LoadObject<T>()
        {
            return File.Exists(m_Path) ? m_Serializor.Deserialize<T>(File.ReadAllText(m_Path)) : default(T);
        }

        public void SaveObject(object value)
        {
            File.WriteAllText(GetPath(m_CreateDirectory), m_Serializor.Serialize(value));
        }
    }
}
