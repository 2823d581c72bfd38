using System;
using System.Linq;
using Host;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The world map, the chapter and level menus and the Polydex, as a player reaches them from the title.</summary>
    public class WorldTests : IDisposable
    {
        // GUI positions: Play on the title, a swipe one floor up the tower, the first level of a
        // floor (L4, L6), L8 (alone on its floor); Next at the end of a level.
        const string PlayButton = "click 512 438", FloorUp = "drag 512 200 512 500 5",
            FloorFirstLevel = "click 293 471", Level8 = "click 446 428", Next = "click 870 653";
        // In a level: the Polydex's book, its next-page arrow, the right-angle badge and the card's flip button.
        const string Book = "click 964 708", PageUp = "click 660 108", RightAngleBadge = "click 230 535", Flip = "click 752 652";
        // The level menu's third level and its back button; the chapter menu's first chapter.
        const string MenuLevel3 = "click 322 249", MenuBack = "click 32 32", MenuChapter1 = "click 512 192";

        /// <summary>L6's triangle, drawn round its three corners.</summary>
        static readonly string[] Triangle =
        {
            "down 362 450", "move 420 450", "move 480 450", "move 540 450", "move 600 450", "move 662 450", "move 620 422",
            "move 580 395", "move 540 368", "move 500 340", "move 462 250", "move 440 290", "move 420 330", "move 400 370",
            "move 380 410", "move 362 450", "up 362 450", "wait 10"
        };

        public void Dispose()
        {
            Application.isEditor = false;
        }

        /// <summary>A new player's data folder holding the old game's save: its coins and the levels of its chapters.</summary>
        static string OldSave(int coins, params string[] chapters) => Play.OldPrefs(new[]
        {
            "Slot0\tstring\tdefault_k_family_user",
            "PlayerStatus_default_k_family_user_0\tstring\t{\"m_NbCoins\":" + coins + ",\"m_ChoiceDifficulty\":\"Normal\"}"
        }.Concat(chapters.Select((levels, i) => "Players/default_k_family_user/Book1/C" + (i + 1) + "\tstring\t{\"LevelsStatus\":[" + levels + "]}")).ToArray());

        static string Won(params string[] ids) => string.Join(",", ids.Select(id => "{\"ID\":\"" + id + "\",\"Locked\":false,\"Won\":true,\"Star1\":true}"));

        const string L3ForTwenty = "{\"ID\":\"L1\",\"Locked\":false,\"Won\":true,\"Star1\":true},{\"ID\":\"L2\",\"Locked\":false},{\"ID\":\"L3\",\"Locked\":true,\"CoinsPrice\":20}";

        static LevelStatus Status(string chapter, string level) =>
            ProgressionStatusManager.Instance.Status.chapters.Single(c => c.id == chapter).levels.Single(l => l.id == level);

        static Polydex Polydex => LevelController.instance.Polydex;

        /// <summary>The names of the badges whose buttons the book's page shows.</summary>
        static string[] PageBadges() => ButtonManager.Instance.buttons
            .OfType<BadgeButton>().Where(b => b.active).Select(b => b.m_Badge.GetName()).ToArray();

        [Fact]
        public void MapDrawsTheProgressionUnderCloudsScrollsUpAFloorAndPlaysItsLevel()
        {
            Play.Start(OldSave(0, Won("L1", "L2", "L3")));
            Script.Run(PlayButton, "wait 100");

            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.False(Cinematic_Intro.Instance.IsPlaying);
            Assert.Equal(BT_Level.LvState.Finished, Play.Button("L3").m_State);
            Assert.Equal(BT_Level.LvState.Open, Play.Button("L4").m_State);
            Assert.Equal(BT_Level.LvState.Closed, Play.Button("L5").m_State);
            // The floors above the second are not reached: under clouds, with no buttons.
            Assert.Null(GameObject.Find("CloudChap_1"));
            Assert.NotNull(GameObject.Find("CloudChap_2"));
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<BT_Level>(), b => b.m_CurrentChapterNumber >= 2);

            Script.Run(FloorUp, "wait 60");
            var select = UnityEngine.Object.FindObjectOfType<ChapterSelect>();
            Assert.Equal(1, select.Target);
            Assert.False(select.m_IsScrolling);
            Assert.True(Play.Button("L4").m_Clickable);

            Script.Run(FloorFirstLevel, "wait 60");
            Assert.Equal("ScPlayLevel", Play.Scene);
            Assert.Equal("L4", LevelController.instance.level.name);
            Assert.Equal(1, ProgressionStatusManager.Instance.Status.LastChapterPlayed);
        }

        [Fact]
        public void CoinLockedLevelIsBoughtFromTheLevelMenuThenTheChapterMenuTakesTheMapsPlace()
        {
            Play.Start(OldSave(25, L3ForTwenty));
            Script.Run(PlayButton, "wait 100", "click 446 340", "wait 60");
            Script.Run(Play.Circle);
            // The next level has a price and is locked: Next leads to the level menu.
            Script.Run(Next, "wait 60");
            Assert.Equal("ScMenuLevel", Play.Scene);
            Assert.Contains("x 20", Play.Texts);
            Assert.Contains("x 25", Play.Texts);
            Assert.Equal(4, Runtime.Draws.Count(d => d.texture == "StarOk" && d.rect.width > 0));
            Assert.Single(Runtime.Draws, d => d.texture == "cadenas");

            Script.Run(MenuLevel3, "wait 5");
            Assert.Equal("ScMenuLevel", Play.Scene);
            Assert.Empty(Runtime.Draws.Where(d => d.texture == "cadenas"));
            Assert.Contains("x 5", Play.Texts);
            Assert.False(Status("C1", "L3").locked);
            Assert.Equal(5, ProgressionStatusManager.Instance.Status.Coins);

            Script.Run(MenuLevel3, "wait 60");
            Assert.Equal("ScPlayLevel", Play.Scene);
            Assert.Equal("L3", LevelController.instance.level.name);

            // Back from the level goes to the menus, and the title's Play now opens the chapter menu.
            Script.Run("click 32 54", "wait 10", "click 133 195", "wait 60", MenuBack, "wait 60");
            Assert.Equal("ScMenuChapter", Play.Scene);
            Assert.Contains("C1   2/4", Play.Texts);
            Assert.Contains("C2   0/3", Play.Texts);
            Script.Run(MenuBack, "wait 60", PlayButton, "wait 60");
            Assert.Equal("ScMenuChapter", Play.Scene);
        }

        [Fact]
        public void CoinLockedLevelStaysLockedWithoutEnoughCoins()
        {
            Application.isEditor = true;
            Play.Start(OldSave(10, L3ForTwenty));
            // The developer menu's "Proof Normal": the chapter menu of the normal book.
            Play.Console("prod");
            Script.Run("click 150 470", "wait 60");
            Assert.Equal("ScMenuChapter", Play.Scene);
            Script.Run(MenuChapter1, "wait 60");
            Assert.Equal("ScMenuLevel", Play.Scene);

            Script.Run(MenuLevel3, "wait 60");
            Assert.Equal("ScMenuLevel", Play.Scene);
            Assert.Single(Runtime.Draws, d => d.texture == "cadenas");
            Assert.Contains("x 10", Play.Texts);
            Assert.True(Status("C1", "L3").locked);
            Assert.Equal(10, ProgressionStatusManager.Instance.Status.Coins);
        }

        [Fact]
        public void BadgesOfAReachedTutorialLevelAreInTheBookAndTheirCardFlips()
        {
            Play.Start(OldSave(0, Won("L1", "L2", "L3"), Won("L4", "L5"), Won("L6", "L7")));
            Script.Run(PlayButton, "wait 100", FloorUp, "wait 60", FloorUp, "wait 60", FloorUp, "wait 60", Level8, "wait 360");
            Assert.Equal("L8", LevelController.instance.level.name);

            // The book opens on its goal page; two pages on, the triangles: L6's badge and L8's two-sided one.
            Script.Run(Book, "wait 10", PageUp, "wait 5", PageUp, "wait 30");
            Assert.True(Polydex.IsOpened());
            Assert.Equal(new[] { "Polydex.Reciprocal_TriRect_Angle_Name", "Polydex.TriBase_Points_Name", "Polydex.TriRect_Angle_Name" }, PageBadges().OrderBy(n => n));

            Script.Run(RightAngleBadge, "wait 30");
            GameObject card = GameObject.Find("BadgeCard(Clone)");
            Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 0), card.transform.rotation) < 1);

            Script.Run(Flip, "wait 30");
            Assert.True(Quaternion.Angle(Quaternion.Euler(90, 0, 180), card.transform.rotation) < 1);
            Assert.Equal("Right angle of a right triangle", card.transform.Find("CardVerso/CardName").GetComponent<TextMesh>().text);
            Assert.Contains(ButtonManager.Instance.buttons.OfType<BadgeButton>(),
                b => b.m_IsSelected && !b.m_Badge.IsRecto());
        }

        [Fact]
        public void BadgeWonInItsLevelFliesIntoTheBookAndIsShownOnce()
        {
            Play.Start(OldSave(0, Won("L1", "L2", "L3"), Won("L4", "L5")));
            Script.Run(PlayButton, "wait 100", FloorUp, "wait 60", FloorUp, "wait 60", FloorFirstLevel, "wait 660");
            Assert.Equal("L6", LevelController.instance.level.name);

            Script.Run(Triangle);
            GameObject badge = UnityEngine.Object.FindObjectsOfType<BadgeView>().Single().gameObject;
            Assert.Equal("TriBase_Points", badge.GetComponent<BadgeView>().info.m_Rule1);
            Script.Run("wait 100");
            Assert.False(badge.activeSelf);
            Assert.Equal(LevelController.State.Won, LevelController.instance.state);

            // The book opens on the badge just won, once in its page though the map and the level both added it.
            Script.Run(Book, "wait 10");
            Assert.Equal(new[] { "Polydex.TriBase_Points_Name" }, PageBadges());
            Assert.Single(ButtonManager.Instance.buttons.OfType<BadgeButton>(),
                b => b.m_IsSelected && b.m_Badge.GetName() == "Polydex.TriBase_Points_Name");
        }
    }
}
