// Prefabs: those the game loads from Resources by path, and those the scenes reference in their
// serialized fields, built once as assets outside any scene, as the engine keeps them.
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Skins.Fx;
using UnityEngine;
using UnityEngine.StandIn;
using static Host.Builder;

namespace Host
{
    public static class Prefabs
    {
        /// <summary>The prefab asset the builder makes, for a scene's serialized field, kept under a name of its own.</summary>
        public static GameObject Asset(string name, Func<GameObject> build)
        {
            string path = "Scene/" + name;
            Runtime.RegisterPrefab(path, build);
            return Resources.Load<GameObject>(path);
        }

        /// <summary>Registers the prefabs the map and the level load by path (the level's managers, the Polydex's card).</summary>
        public static void Register()
        {
            for (int i = 1; i <= 8; i++)
            {
                int n = i;
                // The shepherd of chapter n; its laser lights up at the end of a chapter.
                Runtime.RegisterPrefab("Prefabs/Shepherd/Shepherd" + n, () =>
                {
                    GameObject go = Quad("Shepherd" + n, null, 0, 0, 120, 160, "Images/Shepherd/Shepherd" + n);
                    Obj("UltraLaser", go.transform, 0, 1).Add<AudioSource>();
                    return go;
                });
            }
            Runtime.RegisterPrefab("Prefabs/CamTrail", () => OtherCamera("CamTrail").gameObject);
            Runtime.RegisterPrefab("Prefabs/CamTrailTuto", () => OtherCamera("CamTrailTuto").gameObject);
            Runtime.RegisterPrefab("Prefabs/CamMesh", () => OtherCamera("CamMesh").gameObject);
            Runtime.RegisterPrefab("Std/Fx/TrailMesh", () =>
            {
                GameObject go = Obj("TrailMesh");
                go.Add<MeshFilter>(f => f.mesh = new Mesh());
                go.Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "TrailMesh" });
                go.Add<FxTrail>(t => { t.m_LPnt = new List<Vector2>(); t.m_LOrtho = new List<Vector2>(); });
                go.Add<SkinFxMeshBehaviour>();
                return go;
            });
            // The gold dust that runs along a line being drawn.
            Runtime.RegisterPrefab("Skin/Mario/TexturePoudre/PoudredOr", () =>
            {
                GameObject go = Obj("PoudredOr");
                go.Add<ParticleSystem>();
                return go;
            });
            Runtime.RegisterPrefab("Prefabs/NameAnime", () =>
            {
                GameObject go = Obj("NameAnime");
                go.Add<TextFadeAnimator>(t => t.m_ShapeName = Text("ShapeName", go.transform, 0, 0));
                return go;
            });
            Runtime.RegisterPrefab("Prefabs/Badge", () =>
            {
                GameObject go = Obj("Badge");
                go.transform.localScale = new Vector3(8, 8, 1);
                go.Add<BadgeView>(b =>
                {
                    b.shadow = Quad("Shadow", go.transform, 0, 0, 1.2f, 1.2f, "Images/Badges/Shadow", 0.2f);
                    b.background = Quad("Background", go.transform, 0, 0, 1, 1, null, 0.1f);
                    b.foreground = Quad("Foreground", go.transform, 0, 0, 1, 1);
                });
                return go;
            });
            Runtime.RegisterPrefab("Prefabs/Polydex/BadgeCard", () =>
            {
                GameObject go = Obj("BadgeCard", null, 512, 384, -40);
                foreach (string side in new[] { "CardRecto", "CardVerso" })
                {
                    GameObject face = Obj(side, go.transform);
                    Quad("Back", face.transform, 0, 0, 300, 400, "Images/Polydex/" + side, 1);
                    Text("CardName", face.transform, 0, 160).gameObject.Add<TextMeshLocalizer>(t => t.m_UseTextMgr = false);
                    Text("CardContent", face.transform, 0, -120).gameObject.Add<TextMeshLocalizer>(t => t.m_UseTextMgr = false);
                    Quad("CardPic", face.transform, 0, 20, 200, 200, null, -1);
                    Button("FlipButton", face.transform, 120, -170, 50, 50, "Images/Polydex/flipButton").Add<PolydexFlipButton>();
                }
                return go;
            });
        }

        /// <summary>A camera that renders only when the code asks it to: not the main one, not enabled.</summary>
        public static Camera OtherCamera(string name)
        {
            Camera cam = Builder.Camera(name);
            cam.tag = "Untagged";
            cam.enabled = false;
            return cam;
        }
    }
}
