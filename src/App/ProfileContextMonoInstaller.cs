/*
 * Scene installer that hands every binding to ProfileContextInstaller.
 */
using Zenject;

namespace TalreLin.Geometry.App
{
    public class ProfileContextMonoInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Install<ProfileContextInstaller>();
        }
    }
}
