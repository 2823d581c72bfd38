// The world map: a tower of seven floors, one a chapter, each with the markers where its level
// buttons go; the intro cinematic plays over it on the first visit.
using System.Collections.Generic;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Menus.World.Cinematic;
using UnityEngine;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The map's units: a floor is 70.2 high (the span ScWorldMap stacks chapter planes by), the camera shows one floor.</summary>
        const float MapFloor = 70.2f, MapZ = -50;
        const int MapFloors = 7;

        /// <summary>Where each level's button goes on its floor, relative to the floor's centre: "NNN#levelId" markers of Chapter_c.</summary>
        static readonly (string id, float x, float y)[][] MapLevelMarkers =
        {
            new[] { ("L1", -28f, -12f), ("L2", -6f, 4f), ("L3", 18f, -6f), ("Triangle", 36f, 6f) },
            new[] { ("L4", -20f, -8f), ("EquilTool", -5f, -1f), ("L5", 10f, 6f) },
            new[] { ("L6", -20f, -8f), ("EquilAngle", -5f, -1f), ("L7", 10f, 6f) },
            new[] { ("L8", -6f, -4f) },
            new[] { ("T5", -6f, -4f) },
            new[] { ("T6", -6f, -4f) },
            new[] { ("T7", -6f, -4f) },
        };

        static float MapFloorY(int c) => MapFloor * 0.5f + MapFloor * c;

        [Scene("ScWorldMap")]
        static void WorldMap()
        {
            Context();
            GameObject camGo = Obj("Main Camera", null, 0, MapFloorY(0), MapZ);
            camGo.tag = "MainCamera";
            Camera cam = camGo.Add<Camera>(c => { c.orthographic = true; c.orthographicSize = MapFloor / 2; c.nearClipPlane = 0.3f; c.farClipPlane = 1000; });
            Systems();

            GameObject world = Obj("World");
            GameObject tower = Obj("Tower", world.transform);
            var select = tower.Add<ChapterSelect>();
            GameObject background = Obj("BackGround", world.transform), foreground = Obj("ForeGround", world.transform);
            for (int c = 0; c < MapFloors; c++)
            {
                float y = MapFloorY(c);
                select.LTarget.Add(Obj("Target_" + c, tower.transform, 0, y, MapZ));
                Quad("C" + (c + 1), background.transform, 0, y, MapFloor * 4 / 3, MapFloor, null, 5).Add<HSVEffect>(h => h.FXType = HSVEffect.HSVEffectTarget.BG);
                Quad("C" + (c + 1), foreground.transform, 0, y, 60, 30, "Images/WorldMap/Curve", 1).GetComponent<Renderer>().enabled = false;
                GameObject b = Obj("B" + (c + 1), world.transform, 0, y);
                GameObject laser = Obj("UltraLaser", Obj("Cross_Pivot", b.transform).transform);
                laser.Add<AudioSource>();
                laser.SetActive(false);
                Obj("Spread_" + (c + 1), world.transform, 0, y + MapFloor / 2);
                Obj("Aficionado" + (c + 1), world.transform, -40, y - 25);
            }
            Obj("Shepherd", world.transform, -35, MapFloorY(0) - 20);
            // The tower's animated parts: its backdrop (blue once the game is won), the river of the
            // third floor, the hills at its foot that lag behind the camera, the volcano's glow on the
            // sixth floor, the little shapes hopping on the first.
            Quad("Backdrop", world.transform, 0, MapFloor * MapFloors / 2, MapFloor * 4 / 3, MapFloor * MapFloors, "Images/WorldMap/Backdrop", 10)
                .Add<FondZelda>(f => f.FullBlue = Resources.Load<Texture2D>("Images/WorldMap/FullBlue"));
            Quad("River", world.transform, 25, MapFloorY(2) - 20, 30, 8, "Images/WorldMap/River", 4).Add<ScrollUV>(u => u.verticalScrollSpeed = 0);
            Quad("Hills", world.transform, 0, MapFloorY(0) - 25, MapFloor * 4 / 3, 20, "Images/WorldMap/Hills", 6).Add<ParallaxItem>(h => h.ParallaxCoeff = 2);
            Quad("VolcanoGlow", world.transform, 30, MapFloorY(5) + 10, 16, 12, "Images/WorldMap/VolcanoGlow", 4).Add<VolcanScript>();
            for (int i = 0; i < 3; i++) Quad("MiniShape" + i, world.transform, 20 + 5 * i, MapFloorY(0) - 28, 3, 3, "Images/WorldMap/MiniShape", 3).Add<MiniShape>();
            Obj("Data");
            Obj("Levels");
            Obj("Fade");

            GameObject fakeScreen = Obj("FakeScreen", null, 0, MapFloorY(0), MapZ + 1);
            fakeScreen.Add<BoxCollider>(b => b.enabled = false);

            // The intro: one travelling shot down the tower to the first floor, skippable.
            var intro = Obj("Cinematic_Intro").Add<Cinematic_Intro>(i => i.m_Camera = cam);
            GameObject shot = Obj("Shoot_TravellingDown", intro.transform);
            Obj("Pos1", shot.transform, 0, MapFloorY(MapFloors - 1), MapZ);
            Obj("Pos2", shot.transform, 0, MapFloorY(0), MapZ);
            intro.m_CamSettings = shot.Add<Shoot_TravellingDown>(s => { s.m_Duration = 4; s.OrthoSize = MapFloor / 2; });
            GameObject skip = Button("BT_SkipCinematic", null, 0, 0, 9, 5, "Images/WorldMap/Skip");
            skip.Add<GUIAnchor>(a => { a.m_Cam = cam; a.m_ViewportPosition = new Vector3(0.9f, 0.07f, 1); });
            skip.Add<BT_SkipCinematic>();
            GameObject back = Button("BT_Back", null, 0, 0, 7, 7, "Images/Buttons/Retour");
            back.Add<GUIAnchor>(a => { a.m_Cam = cam; a.m_ViewportPosition = new Vector3(0.06f, 0.92f, 1); });
            back.Add<BT_Back>();
            // Plays the intro again, from the top of the tower.
            GameObject replay = Button("BT_LaunchVideoIntro", null, 0, 0, 7, 7, "Images/WorldMap/Replay");
            replay.Add<GUIAnchor>(a => { a.m_Cam = cam; a.m_ViewportPosition = new Vector3(0.94f, 0.92f, 1); });
            replay.Add<BT_LaunchVideoIntro>();

            // The top of the tower: the boss and the maelstrom until the game is finished, then the flower.
            GameObject boss = Obj("Boss", world.transform, 0, MapFloorY(MapFloors - 1));
            GameObject maelstrom = Obj("Maelstrom", world.transform, 0, MapFloorY(MapFloors - 1));
            GameObject flower = Obj("TopTowerWithFlower", world.transform, 0, MapFloorY(MapFloors - 1));
            flower.SetActive(false);

            Obj("ScWorldMap").Add<ScWorldMap>(m =>
            {
                m.m_ChapterSelect = select;
                m.m_FakeScreen = fakeScreen;
                m.m_Prefab_BTLevel = Prefabs.Asset("ScWorldMap/BT_Level", LevelButtonPrefab);
                m.Prefab_Cloud = Prefabs.Asset("ScWorldMap/Cloud", CloudPrefab);
                m.ChapterPlane = Prefabs.Asset("ScWorldMap/ChapterPlane", () => Quad("ChapterPlane", null, 0, 0, MapFloor * 4 / 3, MapFloor, null, 8));
                m.LvlPosNormal = Prefabs.Asset("ScWorldMap/LvlPosNormal", LevelPositionsPrefab);
                m.m_Boss = boss;
                m.m_Maelstrom = maelstrom;
                m.TopTowerWithFlower = flower;
                m.m_DifficultyChoice = ProfileSettings(cam);
            });
            PartyGameObjects(cam);
        }

        /// <summary>A level button: its disc, the tutorial picture, the name picture and the number.</summary>
        static GameObject LevelButtonPrefab()
        {
            GameObject go = Button("BT_Level", null, 0, 0, 6, 6);
            var level = go.Add<BT_Level>();
            go.Add<BT_Level_Popping>();
            level.m_PicTuto = Quad("PictoTuto", go.transform, 0.4f, 0.4f, 0.5f, 0.5f, null, -0.1f);
            level.m_PicName = Quad("PicName", go.transform, 0, -0.7f, 1, 0.3f, null, -0.1f);
            Text("Counter", go.transform, 0, 0);
            return go;
        }

        static GameObject CloudPrefab()
        {
            GameObject go = Obj("Cloud");
            Quad("CloudPart", go.transform, 0, 0, MapFloor * 4 / 3, MapFloor, "Images/WorldMap/Cloud").Add<CloudScript>(c => c.Delta = new Vector3(0.1f, 0, 0));
            return go;
        }

        /// <summary>The markers of each floor, Chapter_0 to Chapter_6, where ScWorldMap places the level buttons.</summary>
        static GameObject LevelPositionsPrefab()
        {
            GameObject go = Obj("LvlPosNormal");
            for (int c = 0; c < MapFloors; c++)
            {
                GameObject chapter = Obj("Chapter_" + c, go.transform, 0, MapFloorY(c));
                chapter.Add<LinkChildWithLineRenderer>();
                var markers = MapLevelMarkers[c];
                for (int i = 0; i < markers.Length; i++) Obj(i.ToString("000") + "#" + markers[i].id, chapter.transform, markers[i].x, markers[i].y);
            }
            return go;
        }
    }
}
