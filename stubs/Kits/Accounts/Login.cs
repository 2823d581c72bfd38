// Stand-in for the studio account kit's sign-in types: the kind of school account that is signed in. No sign-in is done here.
namespace TalreLin.AccountServices.Login.Controllers
{
    public enum UserType
    {
        Student,
        Teacher
    }

    public interface IUserTypeManager
    {
        UserType UserType { get; }
    }

    /// <summary>The signed-in school account's type, which the sign-in sets.</summary>
    public class UserTypeManager : IUserTypeManager
    {
        public UserType UserType { get; set; }
    }
}
