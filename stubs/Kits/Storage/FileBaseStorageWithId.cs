// Stand-in for the studio account kit's file storage that carries the id it is registered under.
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public interface IFullDataStorageWithId : IFullDataStorage
    {
        string Id { get; }
    }

    public class FileBaseStorageWithId : FileBaseDataStorage, IFullDataStorageWithId
    {
        public FileBaseStorageWithId(ObjectFileStorer storer, string id) : base(storer)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
