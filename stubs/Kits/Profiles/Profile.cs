// Stand-in for the studio profiles kit's player profile: an id (which names the save file) and a nickname.
namespace Kahoot.Profiles
{
    public interface IProfile
    {
        string Id { get; }
        string Nickname { get; }
    }

    public class Profile : IProfile
    {
        public Profile(string id, string nickname)
        {
            Id = id;
            Nickname = nickname;
        }

        public string Id { get; }
        public string Nickname { get; }
    }
}
