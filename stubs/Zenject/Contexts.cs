// Stand-in for the Zenject library's contexts: the project context kept across scene loads and the scene contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    /// <summary>Owns a container: runs its installers, injects its objects, initializes, and disposes when destroyed.</summary>
    public abstract class Context : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> MonoInstallers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        protected abstract IEnumerable<MonoBehaviour> InjectableMonoBehaviours();

        protected void Run(DiContainer parent)
        {
            Container = new DiContainer(parent);
            foreach (ScriptableObjectInstaller installer in ScriptableObjectInstallers)
            {
                Container.Inject(installer);
                installer.InstallInto(Container);
            }
            foreach (MonoInstaller installer in MonoInstallers)
            {
                Container.Inject(installer);
                installer.InstallInto(Container);
            }
            Container.FlushInjectQueue();
            foreach (MonoBehaviour mb in InjectableMonoBehaviours())
            {
                if (mb is Context || mb is MonoInstallerBase) continue;
                Container.Inject(mb);
            }
            Container.FlushInjectQueue();
            foreach (IInitializable initializable in Container.ResolveRoots()) initializable.Initialize();
        }

        internal void DisposeContainer() => Container?.DisposeAll();
    }

    /// <summary>The root context, kept across scene loads; scene contexts without another parent use its container.</summary>
    public class ProjectContext : Context
    {
        static ProjectContext s_Instance;

        /// <summary>
        /// The project context; the first time it is asked for, it is made from the "ProjectContext" prefab in
        /// Resources with the installers that prefab holds, or empty when there is none.
        /// </summary>
        public static ProjectContext Instance => s_Instance != null ? s_Instance : FromResources();

        static ProjectContext FromResources()
        {
            var prefab = Resources.Load<GameObject>("ProjectContext");
            if (prefab == null) return Create();
            var go = Instantiate(prefab);
            DontDestroyOnLoad(go);
            s_Instance = go.GetComponent<ProjectContext>();
            s_Instance.Run(null);
            return s_Instance;
        }

        public static ProjectContext Create(params ScriptableObjectInstaller[] installers) => Create(installers, null);

        /// <summary>Makes the project context's object (kept across loads); addMonoInstallers may add MonoInstallers to it first.</summary>
        public static ProjectContext Create(IEnumerable<ScriptableObjectInstaller> installers, Action<GameObject> addMonoInstallers)
        {
            if (s_Instance != null) throw new ZenjectException("A ProjectContext already exists");
            var go = new GameObject("ProjectContext");
            DontDestroyOnLoad(go);
            addMonoInstallers?.Invoke(go);
            var context = go.AddComponent<ProjectContext>();
            context.ScriptableObjectInstallers.AddRange(installers);
            context.MonoInstallers.AddRange(go.GetComponentsInChildren<MonoInstaller>(true));
            s_Instance = context;
            context.Run(null);
            return context;
        }

        protected override IEnumerable<MonoBehaviour> InjectableMonoBehaviours() => GetComponentsInChildren<MonoBehaviour>(true);

        void OnDestroy()
        {
            if (ReferenceEquals(s_Instance, this)) s_Instance = null;
            // The scene contexts' containers (those kept across loads too) are disposed before the project context's.
            foreach (SceneContext scene in SceneContext.s_Live.ToArray().Reverse()) scene.DisposeContainer();
            DisposeContainer();
        }
    }

    /// <summary>
    /// A scene's context; the host puts it first in the scene so that its Awake runs before the other objects' Awake.
    /// Its parent is, in order: ParentContainer if set before Awake, NextParentContainer (taken by the next scene context
    /// to wake, for a loader that loads a scene under a given context), the innermost live scene context kept across loads,
    /// or the project context.
    /// </summary>
    public class SceneContext : Context
    {
        internal static readonly List<SceneContext> s_Live = new List<SceneContext>();

        public static DiContainer NextParentContainer { get; set; }

        public DiContainer ParentContainer { get; set; }

        void Awake()
        {
            DiContainer parent = ParentContainer ?? NextParentContainer;
            NextParentContainer = null;
            if (parent == null)
            {
                SceneContext kept = s_Live.LastOrDefault(c => c != null && c.Container != null && c.gameObject.scene.name == "DontDestroyOnLoad");
                parent = kept != null ? kept.Container : ProjectContext.Instance.Container;
            }
            ParentContainer = parent;
            s_Live.Add(this);
            Run(parent);
        }

        protected override IEnumerable<MonoBehaviour> InjectableMonoBehaviours() =>
            gameObject.scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>(true)).ToArray();

        void OnDestroy()
        {
            s_Live.Remove(this);
            DisposeContainer();
        }
    }
}
