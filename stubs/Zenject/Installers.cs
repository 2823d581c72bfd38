// Stand-in for the Zenject library's installers: the plain, MonoBehaviour and ScriptableObject ones.
using System;
using UnityEngine;

namespace Zenject
{
    public abstract class InstallerBase
    {
        /// <summary>
        /// Set by DiContainer.Install just before InstallBindings in this stub, whereas Zenject
        /// fills an installer's container through an [Inject] member.
        /// </summary>
        internal DiContainer m_Container;

        protected DiContainer Container => m_Container;

        public abstract void InstallBindings();
    }

    /// <summary>A plain installer, created and injected by the container that installs it (DiContainer.Install).</summary>
    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived> { }

    public class MonoInstallerBase : MonoBehaviour
    {
        protected DiContainer Container { get; set; }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public virtual void InstallBindings() => throw new NotImplementedException(GetType() + " must override InstallBindings");
    }

    public class MonoInstaller : MonoInstallerBase { }

    public class ScriptableObjectInstallerBase : ScriptableObject
    {
        protected DiContainer Container { get; private set; }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }

        public virtual void InstallBindings() => throw new NotImplementedException(GetType() + " must override InstallBindings");
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }
}
