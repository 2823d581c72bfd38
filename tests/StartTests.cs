/*
 * Starts the game with a new data folder and checks the title screen: app.json is created, the
 * "auto" nickname appears after two waits, and quitting asks first, where no keeps the game
 * running and yes requests the quit.
 */
using System.IO;
using Host;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleScreenShowsTheNicknameAndQuitAsksFirst()
        {
            string data = Play.Start();

            Assert.Equal("Intro", Play.Scene);
            Assert.True(File.Exists(Path.Combine(data, "data", "app.json")));
            Script.Run("wait 2");
            Assert.Contains("auto", Play.Texts);

            // Quit asks; "no" stays on the title, "yes" quits.
            Script.Run("click 970 54", "wait 10");
            // (416, 384) is the dialog's no button and (608, 384) its yes.
            Script.Run("click 416 384", "wait 5");
            Assert.False(Runtime.QuitRequested);
            Assert.DoesNotContain("Do you really want to quit?", Play.Texts);
            Script.Run("click 970 54", "wait 10");
            Assert.Contains("Do you really want to quit?", Play.Texts);
            Script.Run("click 608 384", "wait 5");
            Assert.True(Runtime.QuitRequested);
        }
    }
}
