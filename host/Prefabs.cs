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
            // The trail a swipe leaves behind the finger.
            Runtime.RegisterPrefab("Fx/FxBubbleTrail", () =>
            {
                GameObject go = Obj("FxBubbleTrail");
                go.Add<TrailRenderer>();
                return go;
            });
            // The sparks that run along the sides of the context shape, round a context circle.
            foreach (string name in new[] { "SelectionLigne", "SelectionCercle", "SelectionCercle2" })
                Runtime.RegisterPrefab("Skin/ShapesHead/" + name, () => Obj(name).Add<ParticleSystem>().gameObject);
            // The dust that circles round an amulet.
            Runtime.RegisterPrefab("Skin/Mario/TexturePoudre/AmuletteParticle", () => Obj("AmuletteParticle").Add<ParticleSystem>().gameObject);
            // The badge's card on the book's right page. It lies flat as the Polydex turns it: a quarter
            // turn about x shows the recto, a half turn more about its own axis the verso. Each face's
            // parts lie in the face's x-z plane, seen from -y, +z down the card; the picture is a plane
            // the Polydex scales to its texture; the flip button waits tucked under the card.
            Runtime.RegisterPrefab("Prefabs/Polydex/BadgeCard", () =>
            {
                GameObject go = Obj("BadgeCard", null, 752, 403, -40);
                foreach (string side in new[] { "CardRecto", "CardVerso" })
                {
                    GameObject face = Obj(side, go.transform);
                    if (side == "CardVerso") face.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    CardPart(Quad("Back", face.transform, 0, 0, 300, 420, "Images/Polydex/" + side), 0, 0, 0);
                    CardPart(Text("CardName", face.transform, 0, 0).gameObject, 0, -0.5f, -170).Add<TextMeshLocalizer>(t => t.m_UseTextMgr = false);
                    CardPart(Text("CardContent", face.transform, 0, 0).gameObject, 0, -0.5f, 150).Add<TextMeshLocalizer>(t => t.m_UseTextMgr = false);
                    Plane("CardPic", face.transform, new Vector3(0, -0.5f, -20), Quaternion.Euler(0, 0, 180));
                    Vector3 hidden = Polydex.m_FlipBtHiddenPos;
                    CardPart(Button("FlipButton", face.transform, 0, 0, 50, 50, "Images/Polydex/flipButton"), hidden.x, hidden.y, hidden.z).Add<PolydexFlipButton>();
                }
                return go;
            });
        }

        /// <summary>A plane of the engine's (10×10 in its x-z plane, seen from +y) that its code scales to a picture, without collider.</summary>
        static GameObject Plane(string name, Transform parent, Vector3 position, Quaternion rotation)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Plane);
            go.name = name;
            UnityEngine.Object.DestroyImmediate(go.GetComponent<Collider>());
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.transform.localRotation = rotation;
            go.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = name };
            return go;
        }

        /// <summary>A part of a card's face, turned to lie in the face's x-z plane, seen from -y.</summary>
        static GameObject CardPart(GameObject go, float x, float y, float z)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            go.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            return go;
        }

        /// <summary>
        /// The Polydex's identity card of a shape of the evolution page (BT_Polydex's m_IDCardPrefab):
        /// character, symbol, shield value and labels; shown at half its size over the book.
        /// </summary>
        public static GameObject IDCard()
        {
            GameObject go = Obj("IDCard", null, 512, 384, -45);
            var card = go.Add<MathCard>();
            card.m_Back = Quad("Back", go.transform, 0, 0, 700, 900, "Images/Polydex/IDCard", 1);
            // The character and the symbol are planes the card scales to their pictures, turned to face the camera.
            card.m_Char = Plane("Char", go.transform, new Vector3(-160, 200, -1), Quaternion.Euler(-90, 0, 0));
            card.m_Shape = Plane("Shape", go.transform, new Vector3(160, 200, -1), Quaternion.Euler(-90, 0, 0));
            card.m_Point = Quad("Point", go.transform, 220, 380, 80, 80);
            card.m_Family = Text("Family", go.transform, 0, 380);
            card.m_Latin = Text("Latin", go.transform, 0, 40);
            card.m_Math = Text("Math", go.transform, 0, -20);
            card.m_Symbole = Text("Symbole", go.transform, 160, 100);
            string[] rows = { "EqualSide", "AngleRight", "ParraSide", "EqualAngle" };
            var labels = new TextMesh[4];
            var counts = new TextMesh[4];
            for (int i = 0; i < 4; i++)
            {
                labels[i] = Text(rows[i], go.transform, -80, -100 - 60 * i);
                counts[i] = Text("Nbr" + rows[i], go.transform, 220, -100 - 60 * i);
            }
            card.m_EqualSide = labels[0]; card.m_AngleRight = labels[1]; card.m_ParraSide = labels[2]; card.m_EqualAngle = labels[3];
            card.m_NbrEqualSide = counts[0]; card.m_NbrAngleRight = counts[1]; card.m_NbrParraSide = counts[2]; card.m_NbrEqualAngle = counts[3];
            card.m_PntFight = Text("PntFight", go.transform, 100, 380);
            return go;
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
