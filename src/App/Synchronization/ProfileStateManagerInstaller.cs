/*
 * Editor-creatable asset that passes ProfileStateManager as the type argument to the generic
 * profile state manager installer.
 */
namespace TalreLin.Geometry.App.Synchronization
{
    using TalreLin.AccountServices.Installers;
    using UnityEngine;

    [CreateAssetMenu(menuName = "TalreLin/Geometry/Create ProfileStateManagerInstaller", fileName = "ProfileStateManagerInstaller", order = 0)]
    public class ProfileStateManagerInstaller : ProfileStateManagerScriptableInstaller<ProfileStateManager>
    {
    }
}
