// The level editor: the editor script, the "GUI" object its GUIKeeper button shows and hides, and
// the prefabs the level controller loads.
using System.Collections.Generic;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Skins.Fx;
using UnityEngine;
using UnityEngine.StandIn;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScEditor")]
        static void Editor()
        {
            LevelPrefabs();
            Context();
            Camera();
            Systems();
            Obj("GUI");
            Obj("ScEditor").Add<ScEditor>();
        }

        /// <summary>The prefabs a level controller loads: trail and mesh cameras, the line ribbon, the drawing sparkles, the shape name label.</summary>
        static void LevelPrefabs()
        {
            foreach (string cam in new[] { "Prefabs/CamTrail", "Prefabs/CamTrailTuto", "Prefabs/CamMesh" })
                Runtime.RegisterPrefab(cam, () => { GameObject go = Obj(cam); go.Add<Camera>(c => c.orthographic = true); return go; });
            Runtime.RegisterPrefab("Std/Fx/TrailMesh", () =>
            {
                GameObject go = Obj("TrailMesh");
                go.Add<MeshFilter>(f => f.mesh = new Mesh { name = "Trail" });
                go.Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "Trail" });
                // Unity saves a public list as an empty one.
                go.Add<FxTrail>(t => { t.m_LPnt = new List<Vector2>(); t.m_LOrtho = new List<Vector2>(); });
                go.Add<SkinFxMeshBehaviour>();
                return go;
            });
            Runtime.RegisterPrefab("Skin/Mario/TexturePoudre/PoudredOr", () =>
            {
                GameObject go = Obj("PoudredOr");
                go.Add<ParticleSystem>();
                return go;
            });
            Runtime.RegisterPrefab("Prefabs/NameAnime", () =>
            {
                GameObject go = Obj("NameAnime");
                TextMesh text = Text("ShapeName", go.transform, 0, 0);
                go.Add<TextFadeAnimator>(a => a.m_ShapeName = text);
                return go;
            });
        }
    }
}
