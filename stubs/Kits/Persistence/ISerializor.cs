// Stand-in for the studio persistence kit's serializer contract (turns objects into stored text and back).
namespace VALROVIA.Persistence
{
    public interface ISerializor<T>
    {
        T Serialize(object value);
        TObject Deserialize<TObject>(T data);
    }
}
