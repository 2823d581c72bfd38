// The world map's chapter-end party game: the potato slings and the eye monsters over the floor
// the camera shows, the pillars and the gauge that rise from the bottom of the screen, the
// aficionados of each floor, the eye slots and the boss of the last floor.
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Localization;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The depth, in front of the camera, of the plane where potatoes fly and monsters float.</summary>
        const float PartyDepth = 20;

        /// <summary>The shapes each floor's aficionados are made of, chapter 1 to 7.</summary>
        static readonly ComboGoalManager.ComboType[] AficionadoTypes =
        {
            ComboGoalManager.ComboType.Tri, ComboGoalManager.ComboType.TriIso, ComboGoalManager.ComboType.TriRect, ComboGoalManager.ComboType.TriEquil,
            ComboGoalManager.ComboType.Quad, ComboGoalManager.ComboType.Paralg, ComboGoalManager.ComboType.Square
        };

        /// <summary>Builds the party game's objects in the world map scene; the camera carries what stays on screen while it scrolls.</summary>
        static void PartyGameObjects(Camera cam)
        {
            Transform view = cam.transform;
            float planeZ = MapZ + PartyDepth;

            // Each floor's aficionados, Aficionado1 to 7 under one parent: shapes hopping on their floor.
            GameObject aficionados = Obj("Aficionados");
            for (int c = 0; c < MapFloors; c++)
            {
                Transform fan = GameObject.Find("Aficionado" + (c + 1)).transform;
                fan.SetParent(aficionados.transform, true);
                for (int i = 0; i < 2; i++)
                {
                    var type = AficionadoTypes[c];
                    Quad("Fan" + i, fan, i * 6, 0, 3, 3).Add<BoucingPotatoes>(p => { p.m_PoatoesType = type; p.m_ZPos = -1; p.m_RootDecal = Vector3.zero; p.m_RandCoef = 0.5f; });
                }
            }
            // The shepherd of each floor, shown again over a floor its party game has opened.
            Transform shepherd = GameObject.Find("Shepherd").transform;
            for (int c = 0; c < MapFloors; c++) Quad("Shepherd" + (c + 1), shepherd, 0, MapFloor * c, 8, 10, "Images/Shepherd/Shepherd" + (c + 1));
            // The sky behind the tower, darkened while a party is on.
            Quad("BG", view, 0, 0, MapFloor * 4 / 3, MapFloor, "Images/WorldMap/BG", 100).Add<HSVEffect>(h => h.FXType = HSVEffect.HSVEffectTarget.BG);

            // Where the eye monsters come down on the floor of each party (the seventh is the boss's).
            GameObject eyeSlot = Obj("EyeSlot");
            for (int c = 1; c <= 7; c++)
            {
                GameObject chapter = Obj("EyeChapter_" + c, eyeSlot.transform, 0, MapFloorY(Mathf.Min(c, MapFloors - 1)), planeZ);
                // The boss's monsters share one spot and spread round their circle by themselves.
                for (int i = 0; i < 3; i++) Obj("Eye" + i, chapter.transform, c == 7 ? 0 : (i - 1) * 20, c == 7 ? -20 : 8);
            }

            // The two slings at the bottom, left and right (clear of the hand button).
            Obj("PotatoesPosition1", view, -34, -27, PartyDepth);
            Obj("PotatoesPosition3", view, 32, -27, PartyDepth);

            GameObject pillars = Obj("Pillars", view);
            var column = pillars.Add<ColumnController>(p =>
            {
                p.m_PillierGauche = Quad("PillierGauche", pillars.transform, -30, 0, 12, 24, "Images/WorldMap/Pillier");
                p.m_PillierCentre = Quad("PillierCentre", pillars.transform, -4, 0, 12, 24, "Images/WorldMap/Pillier");
                p.m_PillierDroite = Quad("PillierDroite", pillars.transform, 26, 0, 12, 24, "Images/WorldMap/Pillier");
            });

            // The gauge of the monsters left to hit, at the right edge, and the "your turn" above the slings.
            GameObject gaugeGo = Obj("Gauge", view, 42, 0, PartyDepth);
            GameObject controller = Obj("Controller", gaugeGo.transform, 0, -15);
            var gauge = gaugeGo.Add<Gauge>(g =>
            {
                g.m_Controller = controller;
                g.m_DownJaugeJauge = Quad("DownJauge", controller.transform, 0, 15, 3, 30, "Images/WorldMap/Jauge");
                g.m_Eclaboussure = Quad("Eclaboussure", controller.transform, 0, 30, 4, 2, "Images/WorldMap/Eclaboussure");
                g.m_TopJauge = Quad("TopJauge", gaugeGo.transform, 0, 16, 4, 2, "Images/WorldMap/JaugeTop");
                g.m_CorJaugeJauge = Quad("CorJauge", gaugeGo.transform, 0, 0, 5, 32, "Images/WorldMap/JaugeCorps", 1);
            });
            TextMesh yourTurn = Text("TXT_YourTurn", gaugeGo.transform, -42, 15);
            yourTurn.gameObject.Add<TextMeshLocalizer>(t => t.Key = "Tuto.YourTurn");
            gaugeGo.SetActive(false);

            GameObject laser = Quad("PartyLaser", view, 0, 10, 4, MapFloor, "Images/WorldMap/Laser", PartyDepth + 1);
            laser.SetActive(false);
            GameObject glow = Quad("GlowPartyGame", view, 0, 0, MapFloor * 4 / 3, MapFloor, "Images/WorldMap/GlowPartyGame", PartyDepth + 2);
            glow.GetComponent<Renderer>().enabled = false;
            GameObject toile = Quad("Toile", view, 0, 30, MapFloor * 4 / 3, 10, "Images/WorldMap/Toile", PartyDepth + 2);
            toile.SetActive(false);
            GameObject particle = Obj("PartyParticle", view, 0, 0, PartyDepth);
            particle.Add<ParticleSystem>();
            particle.SetActive(false);

            // The boss on the top floor: its parts sway, it flinches when hit; potatoes hit it through its collider.
            GameObject boss = GameObject.Find("Boss");
            boss.Add<BossHurt>();
            foreach (var part in new[] { (BossScript.Effect.Body, 0f, 0f, 24f), (BossScript.Effect.BrasG, -16f, -4f, 10f), (BossScript.Effect.BrasD, 16f, -4f, 10f), (BossScript.Effect.Eye, 0f, 4f, 6f) })
                Quad("Boss" + part.Item1, boss.transform, part.Item2, part.Item3, part.Item4, part.Item4, "Images/WorldMap/Boss" + part.Item1, -part.Item4 / 100).Add<BossScript>(b => b.m = part.Item1);
            GameObject bossCollider = Obj("BossCollider", boss.transform, 0, 0, planeZ);
            bossCollider.transform.localScale = new Vector3(24, 24, 10);
            bossCollider.Add<BoxCollider>(b => b.isTrigger = true);
            bossCollider.Add<AudioSource>();
            bossCollider.Add<BossCollider>();
            bossCollider.SetActive(false);

            // The tutorial hand that shows the first party how to sling.
            GameObject tuto = Obj("PartyGameTuto");
            var hand = Quad("Hand", tuto.transform, 6, 4, 5, 5);
            hand.Add<Animation>();
            var tutoScript = tuto.Add<PartyGameTuto>(t =>
            {
                t.m_Hand = hand;
                t.m_TexPoint = Resources.Load<Texture2D>("Images/Tuto/HandPoint");
                t.m_TexClick = Resources.Load<Texture2D>("Images/Tuto/HandClick");
                t.m_TexDrag = Resources.Load<Texture2D>("Images/Tuto/HandDrag");
            });

            // The party's script updates after the tower's chapter selector and before the map's script
            // (the engine updates objects in scene order): on an object the scene holds between the two,
            // so that it waits for the scroll the map starts along with the party.
            GameObject party = GameObject.Find("Data");
            party.Add<AudioSource>();
            party.Add<PartyGame>(p =>
            {
                p.m_EyeSlot = eyeSlot;
                p.m_EyePrefab = Prefabs.Asset("ScWorldMap/EyeSpawner", EyeSpawnerPrefab);
                p.m_PotaSpawnerPrefab = Prefabs.Asset("ScWorldMap/PotatoesSpawner", PotatoesSpawnerPrefab);
                p.TXT_YourTurn = yourTurn;
                p.gauge = gauge;
                p.m_Laser = laser;
                p.m_Pillier = column;
                p.m_WorldMap = GameObject.Find("ScWorldMap").GetComponent<ScWorldMap>();
                p.m_GlowPartyGame = glow;
                p.m_Toile.Add(toile);
                p.m_Particle = particle;
                p.m_BossCollider = bossCollider;
                p.m_Tuto = tuto;
            });
        }

        /// <summary>A sling: it hides itself and keeps one potato on its spot, a new one a while after the last flew.</summary>
        static GameObject PotatoesSpawnerPrefab()
        {
            GameObject go = Quad("PotatoesSpawner", null, 0, 0, 1, 1);
            go.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            go.Add<PotatoesSpawner>(s => s.m_PotatoesPrefab = Prefabs.Asset("ScWorldMap/BouncingPotatoes", () =>
            {
                GameObject potato = Quad("BouncingPotatoes", null, 0, 0, 1, 1);
                potato.Add<BoxCollider>();
                potato.Add<Rigidbody>(r => r.useGravity = false);
                potato.Add<BoucingPotatoes>(p =>
                {
                    p.m_FXOnDestroy = Prefabs.Asset("ScWorldMap/PotatoesPoof", () => PointFx("PotatoesPoof", ""));
                    p.m_FXJustWinPoint = Prefabs.Asset("ScWorldMap/WinPoint", () => PointFx("WinPoint", "+1"));
                });
                return potato;
            }));
            return go;
        }

        /// <summary>A text that rises and fades out, then goes.</summary>
        static GameObject PointFx(string name, string text)
        {
            TextMesh t = Text(name, null, 0, 0, text);
            t.gameObject.Add<FX_WinPoint>();
            return t.gameObject;
        }

        /// <summary>A monster slot: hidden, it lets an eye monster down now and then and draws its thread.</summary>
        static GameObject EyeSpawnerPrefab()
        {
            GameObject go = Quad("EyeSpawner", null, 0, 0, 2, 2);
            go.Add<LineRenderer>();
            go.Add<MonsterSpawner>(s =>
            {
                s.m_Monster1Prefab = Prefabs.Asset("ScWorldMap/Monster1", () => MonsterPrefab("Monster1", false));
                s.m_Monster2Prefab = Prefabs.Asset("ScWorldMap/Monster2", () => MonsterPrefab("Monster2", false));
                s.m_Monster3Prefab = Prefabs.Asset("ScWorldMap/Monster3", () => MonsterPrefab("Monster3", true));
            });
            return go;
        }

        /// <summary>An eye monster: its body and its glow, a trigger a potato hits; the boss's ones circle round it.</summary>
        static GameObject MonsterPrefab(string name, bool circles)
        {
            GameObject go = Obj(name);
            go.transform.localScale = new Vector3(6, 6, 6);
            go.Add<BoxCollider>(b => { b.isTrigger = true; b.enabled = false; });
            Quad("Quad", go.transform, 0, 0, 1, 1, "Images/WorldMap/" + name).GetComponent<Renderer>().enabled = false;
            Quad("Glow", go.transform, 0, 0, 1.4f, 1.4f, "Images/WorldMap/EyeGlow", 0.1f).GetComponent<Renderer>().enabled = false;
            go.Add<MonsterEyes>(m =>
            {
                m.isDoingJustCircle = circles;
                m.GreenParticle = Prefabs.Asset("ScWorldMap/GreenParticle", () => Obj("GreenParticle").Add<ParticleSystem>().gameObject);
            });
            return go;
        }
    }
}
