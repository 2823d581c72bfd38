/*
 * These tests drive the options screen, the map's profile settings, About, the parents' gate and
 * the parents' corner by clicks at fixed screen points. They check the scene name, the texts and
 * draws of the current frame, and the links the game opens as collected in Play.Output. The
 * settings tests then restart on the same data folder to see what was written to app.json or to
 * the profile. Quit answers yes on the title's quit dialog, so that a session ends as a player
 * ends it before such a restart.
 */
using System.IO;
using System.Linq;
using Host;
using TalreLin.Geometry.Menus.World;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Options, the profile's settings, About, the parents' gate and the parents' corner.</summary>
    public class SettingsTests
    {
        /// <summary>Quits from the title screen, answering yes.</summary>
        static void Quit()
        {
            // (970, 54) opens the quit dialog and (608, 384) is its yes button;
            // Runtime.QuitRequested records the request.
            Script.Run("click 970 54", "wait 10", "click 608 384", "wait 5");
            Assert.True(Runtime.QuitRequested);
        }

        [Fact]
        public void OptionsChangeTheLanguageAndVolumesAndKeepThemAfterARestart()
        {
            string data = Play.Start();
            Script.Run("click 970 714", "wait 40");
            Assert.Equal("ScOption", Play.Scene);
            Assert.Contains("English", Play.Texts);
            Assert.Contains("5", Play.Texts);

            // (537, 166) switches to French, the two clicks at (720, 560) bring the music label to
            // 7, and (560, 660) brings the sound effects label to 4.
            Script.Run("click 537 166", "click 720 560", "click 720 560", "click 560 660");
            Assert.Contains("Français", Play.Texts);
            Assert.Contains("Musique", Play.Texts);
            Assert.Equal(new[] { "7", "4" }, Runtime.Draws.Where(d => d.kind == "Label").Select(d => d.text));

            Script.Run("click 70 698", "wait 40");
            Assert.Equal("Intro", Play.Scene);
            Assert.Contains("Jouer", Play.Texts);
            // The window closed as a player closes it, the options screen open again with the sound lowered once more: the choices are written.
            Script.Run("click 970 714", "wait 40", "click 560 660", "quit");
            // The stored volume is the label divided by ten: the sound label lowered once more
            // from 4 to 3 is written as 0.3, and the escaped quotes show that the settings sit as
            // a JSON string inside the file.
            string app = File.ReadAllText(Path.Combine(data, "data", "app.json"));
            Assert.Contains("\\\"languageName\\\":\\\"French\\\"", app);
            Assert.Contains("\\\"soundEffectVol\\\":0.3", app);

            // Same data folder again, so the title comes back in French and the labels read 7 and
            // 3.
            Play.Start(data);
            Script.Run("wait 2");
            Assert.Contains("Jouer", Play.Texts);
            Script.Run("click 970 714", "wait 40");
            Assert.Contains("Français", Play.Texts);
            Assert.Equal(new[] { "7", "3" }, Runtime.Draws.Where(d => d.kind == "Label").Select(d => d.text));
        }

        [Fact]
        public void DifficultyAndDominantHandAreSavedWithTheProfile()
        {
            string data = Play.Start();
            // Play, then skip the intro cinematic.
            Script.Run("click 512 438", "wait 60", "click 922 714", "wait 40");
            Assert.Equal("ScWorldMap", Play.Scene);
            Assert.Contains("Normal", Play.Texts);
            Assert.Contains("Right-handed", Play.Texts);

            // A new difficulty rebuilds the map; the same one again does nothing.
            Play.Output.Clear();
            // (95, 687) picks Easy, which reloads the map through the loading scene; the second
            // click on it adds nothing, so the count stays at 2.
            Script.Run("click 95 687", "wait 60");
            Assert.Equal(new[] { "scene ScLoading", "scene ScWorldMap" }, Play.Output);
            Script.Run("click 95 687", "wait 60");
            Assert.Equal(2, Play.Output.Count);
            // The current difficulty's label beside its button's.
            Assert.Equal(2, Play.Texts.Count(t => t == "Easy"));
            Assert.Equal(1, Play.Texts.Count(t => t == "Normal"));
            // (737, 687) switches the dominant hand.
            Script.Run("click 737 687");
            Assert.Contains("Left-handed", Play.Texts);

            // Back to the title and quit, so the profile is saved before the restart reads it.
            Script.Run("click 61 61", "wait 40");
            Assert.Equal("Intro", Play.Scene);
            Quit();

            Play.Start(data);
            Script.Run("click 512 438", "wait 60", "click 922 714", "wait 40");
            Assert.Contains("Left-handed", Play.Texts);
            Assert.Equal(2, Play.Texts.Count(t => t == "Easy"));
        }

        [Fact]
        public void AboutScrollsTheCreditsPausesWhilePressedAndOpensItsLinks()
        {
            Play.Start();
            // Only the tower's about button opens it; no code of the game loads the tower, the engine's scene list does.
            Script.Run("scene ScTower", "wait 30", "click 966 51", "wait 40");
            Assert.Equal("ScAbout", Play.Scene);
            // Top reads the credits' first line again on each call, so comparing it before and
            // after waits measures the scroll: about 50 up in 30 waits.
            float Top() => Runtime.Draws.First(d => d.text == "created by").rect.y;
            float y = Top();
            Script.Run("wait 30");
            Assert.InRange(Top(), y - 51, y - 49);

            y = Top();
            // A press held anywhere on the screen freezes the credits, and releasing it lets them
            // scroll again.
            Script.Run("down 700 600", "wait 30");
            Assert.Equal(y, Top());
            Script.Run("up 700 600", "wait 30");
            Assert.True(Top() < y - 40);

            Play.Output.Clear();
            // Four link clicks; the second and the third both open the privacy page.
            Script.Run("click 256 180", "click 256 360", "click 256 450", "click 256 620");
            Assert.Equal(new[] { "url http://edugame.example/", "url http://edugame.example/privacy-policy", "url http://edugame.example/privacy-policy",
                "url https://www.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link=http%3A%2F%2Fedugameapp.example%2F&redirect_uri=http%3A%2F%2Fwww.edugameapp.example%2Ffbresponse.php" }, Play.Output);
            Script.Run("click 70 698", "wait 40");
            Assert.Equal("Intro", Play.Scene);
        }

        [Fact]
        public void AThreeSecondHoldOnTheGateOpensTheParentsCornerWhoseTabsAndLinksWork()
        {
            Play.Start();
            // (90, 54) opens the gate and the hold begins: after 95 waits the title is still
            // shown, and after 40 more the parents' corner has opened.
            Script.Run("click 90 54", "down 512 384", "wait 95");
            Assert.Equal("Intro", Play.Scene);
            Script.Run("wait 40");
            Assert.Equal("ScParentsCorner", Play.Scene);
            Assert.Contains("Guide", Play.Texts);
            Assert.Contains(Play.Texts, t => t.StartsWith("Each level asks for a figure"));

            // The privacy tab shows its page (with the policy's link) in place of the guide.
            Script.Run("up 512 384", "click 512 88");
            Assert.Contains(Play.Texts, t => t.StartsWith("The game keeps its settings"));
            Assert.DoesNotContain(Play.Texts, t => t.StartsWith("Each level asks for a figure"));

            // The credits scroll up as the window is dragged, at most 180.
            Script.Run("click 724 88", "drag 512 500 512 300 10", "wait 10");
            // The drag is 200 up, but the credits root stops at 180.
            Assert.Equal(180, GameObject.Find("TextRoot").transform.position.y);

            Play.Output.Clear();
            // The share, support and newsletter buttons, the privacy tab and its policy link; the
            // tab opens no link, so the five clicks give four entries.
            Script.Run("click 250 688", "click 400 688", "click 550 688", "click 512 88", "click 512 508");
            Assert.StartsWith("url mailto:afriend@example.com?subject=Try%20TalreLin%20Elements!&body=Hello", Play.Output[0]);
            Assert.Equal("url mailto:support@game-studio.example?subject=TalreLin%20Elements%3a%20", Play.Output[1]);
            Assert.Equal(new[] { "url http://game-studio.example/newsletter/", "url http://edugame.example/privacy-policy" }, Play.Output.Skip(2));

            Script.Run("click 70 698", "wait 40");
            Assert.Equal("Intro", Play.Scene);
        }

        [Fact]
        public void TheParentsGateClosesOnAnEarlyReleaseOrATapBesideIt()
        {
            Play.Start();
            Script.Run("click 90 54");
            Assert.Contains("Hold", Play.Texts);
            // Releasing after 60 waits, before the hold completes, closes the gate without opening
            // the corner.
            Script.Run("down 512 384", "wait 60", "up 512 384", "wait 60");
            Assert.DoesNotContain("Hold", Play.Texts);
            Assert.Equal("Intro", Play.Scene);

            // A tap outside the gate also closes it.
            Script.Run("click 90 54", "click 100 400");
            Assert.DoesNotContain("Hold", Play.Texts);
        }
    }
}
