// Stand-in for the studio account kit's profile-state installer: binds the factory that builds the game's T for a profile, with the profile's session.
using Kahoot.Profiles;
using Kahoot.Profiles.Session;
using Kahoot.Profiles.Synchronization.State;

namespace TalreLin.AccountServices.Installers
{
    public abstract class ProfileStateManagerScriptableInstaller<T> : global::Zenject.ScriptableObjectInstaller where T : IProfileStateManager
    {
        public override void InstallBindings()
        {
            Container.BindInstance<IFactory<IProfile, IProfileStateManager>>(new Factory(Container));
        }

        /// <summary>Builds T in a child container that adds the profile's session (from the bound IProfileSessionManager) to what the installer's container has.</summary>
        class Factory : IFactory<IProfile, IProfileStateManager>
        {
            readonly global::Zenject.DiContainer m_Container;

            public Factory(global::Zenject.DiContainer container)
            {
                m_Container = container;
            }

            public IProfileStateManager Create(IProfile profile)
            {
                var container = new global::Zenject.DiContainer(m_Container);
                container.BindInstance(m_Container.Resolve<IProfileSessionManager>().GetOrCreate(profile));
                container.Bind<T>().AsSingle();
                return container.Resolve<T>();
            }
        }
    }
}
