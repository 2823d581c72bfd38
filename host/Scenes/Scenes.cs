// The scenes the game loads by name, built as their scene files would hold them.
using System;
using System.Reflection;
using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus.Loading;
using TalreLin.Numbers.App.ServiceLayers.RalvaniaFamily;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;
using static Host.Builder;

namespace Host
{
    /// <summary>Marks a method that builds the named scene.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SceneAttribute : Attribute
    {
        public readonly string Name;
        public SceneAttribute(string name) { Name = name; }
    }

    public static partial class Scenes
    {
        /// <summary>Registers every method marked [Scene] under its scene's name.</summary>
        public static void Register()
        {
            foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                var scene = m.GetCustomAttribute<SceneAttribute>();
                if (scene != null) Runtime.RegisterScene(scene.Name, (Action)m.CreateDelegate(typeof(Action)));
            }
        }

        /// <summary>The first scene: the fade kept across loads, then the profile.</summary>
        [Scene("Init")]
        static void Init()
        {
            Context();
            Camera cam = Camera();
            GameObject fade = Obj("FadeLevelManager");
            fade.Add<FadeLevelWithCurrentScreenSimple>();
            fade.Add<FadeLevelManager>();
            // The ambient sound goes on across loads (into the levels and back to the map) with the object the fade keeps.
            fade.Add<AudioAmbientManager>();
            Obj("Loader").Add<SceneMonoLoader>().Set("sceneField", new SceneField("ProfileContext"));

            // The loading animation kept across loads: a shield that grows over the screen while
            // the loading scene loads the next one.
            GameObject loader = Obj("LoadAnim");
            var anim = loader.Add<Animation>();
            anim.AddClip(new AnimationClip { name = "LoadAnimFI", length = 0.5f }, "LoadAnimFI");
            anim.AddClip(new AnimationClip { name = "LoadFO", length = 0.5f }, "LoadFO");
            GameObject shield = Quad("Bouclier", loader.transform, 512, 384, 1024, 768, "Images/Loading/Bouclier", -50);
            loader.Add<GOLoader>(l =>
            {
                l.m_Cam = cam;
                l.m_Bouclier = shield;
                l.m_BouclierRenderer = shield.GetComponent<Renderer>();
            });
        }

        /// <summary>The loading screen: loads the scene the loader names, then lets the shield fade out.</summary>
        [Scene("ScLoading")]
        static void Loading()
        {
            Context();
            Camera();
            Obj("ScLoading").Add<ScLoading>();
        }

        /// <summary>The profile's context, kept across loads once its ProfileContext wakes; then the title.</summary>
        [Scene("ProfileContext")]
        static void Profile()
        {
            GameObject root = Obj("ProfileContext");
            var context = root.Add<SceneContext>();
            context.MonoInstallers.Add(root.Add<SelectedProfileInstaller>());
            context.MonoInstallers.Add(root.Add<ProfileContextMonoInstaller>());
            root.Add<ProfileContext>();
            Obj("Loader").Add<SceneMonoLoader>().Set("sceneField", new SceneField("Intro"));
        }

        /// <summary>What every game screen holds besides its own objects: input, buttons, debug console and panel (the ambient sound is kept from Init).</summary>
        static void Systems()
        {
            GameObject go = Obj("Systems");
            go.Add<MouseController>();
            go.Add<ButtonManager>();
            go.Add<DebugConsoleManager>();
            go.Add<DebugModePanel>();
        }
    }
}
