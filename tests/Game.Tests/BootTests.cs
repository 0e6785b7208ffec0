/*
 * Runs the game through Run with scripted steps ("wait", "tap", "show") and checks the screens it
 * prints. The first test starts with no saved data and expects the First screen. It then adds
 * TotalPlayTime to the saved PlayerPrefs, relaunches, and expects the Menu and the skins list. The
 * second test goes from First screen Play through the tutorial pages, forward and back, and into a
 * classic match, then checks the saved play and tutorial counters.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1 and 2: the scene starts, a new player goes from the First screen through the tutorial into a match.</summary>
    public class BootTests
    {
        [Fact]
        public void NewPlayerSeesFirstScreenAndReturningPlayerTheMenu()
        {
            var run = new Run();
            run.Play("wait 1", "show");
            Assert.Contains("Canvas/FirstScreen/playButton", run.Screen);
            Assert.DoesNotContain("Canvas/MenuScreen/playButton", run.Screen);
            Assert.DoesNotContain("Canvas/SkinScreen", run.Screen);
            int sessions = run.Int("AppSessionCount");
            Assert.True(sessions > 0);

            // Putting a TotalPlayTime key into the saved prefs is what makes the next launch open
            // on the Menu instead of the First screen. Replace acts on every "{", so the file must
            // hold one flat object with no nested braces.
            File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), File.ReadAllText(Path.Combine(run.Data, "PlayerPrefs.json")).Replace("{", "{ \"TotalPlayTime\": 42.0,"));
            run.Play("wait 1", "show", "tap Canvas/MenuScreen/skinsButton", "show");
            // Output is split on the "--- t=" header that starts each shown screen, so element 0
            // is the text before the first show. That makes [1] the Menu before the skins tap,
            // while Screen holds the last screen, the skins list.
            string menu = run.Output.Split("--- t=")[1];
            Assert.Contains("Canvas/MenuScreen/playButton", menu);
            Assert.DoesNotContain("Canvas/FirstScreen/playButton", menu);
            Assert.DoesNotContain("Canvas/SkinScreen", menu);
            Assert.Contains("Skin1/conditionArea/conditionText: Kill 3 players in a single game", run.Screen);
            Assert.True(run.Int("AppSessionCount") > sessions);
        }

        [Fact]
        public void FirstScreenPlayGoesThroughTheTutorialIntoAClassicMatch()
        {
            var run = new Run();
            const string Pages = "Canvas/TutorialScreen/Pages/";
            run.Play("wait 1", "tap Canvas/FirstScreen/playButton", "show",
                $"tap {Pages}Page1/NextButton", $"tap {Pages}Page2/NextButton", "show", $"tap {Pages}Page3/PrevButton", "show",
                $"tap {Pages}Page2/PrevButton", "show", "tap Canvas/TutorialScreen/ActionButton", "wait 4", "show");
            // The screens follow the taps in order: [1] is page 1 after Play, [2] is page 3 after
            // two Next taps, and [3] and [4] are pages 2 and 1 after each Prev. The fifth show,
            // taken after the action button and 4 seconds, is run.Screen.
            var screens = run.Output.Split("--- t=");
            Assert.Contains("Page1/Text", screens[1]);
            Assert.Contains("actionMobileButtonText: Play", screens[1]);
            Assert.DoesNotContain("PrevButton", screens[1]);
            Assert.Contains("Page3/Text", screens[2]);
            Assert.DoesNotContain("NextButton", screens[2]);
            Assert.Contains("Page2/Text", screens[3]);
            Assert.Contains("Page1/Text", screens[4]);
            Assert.Contains("Canvas/GameScreen/aliveCount: 10", run.Screen);
            Assert.Contains("(player)", run.Screen);
            Assert.Equal(1, run.Int("TotalPlayCount"));
            Assert.Equal(1, run.Int("TutorialShowed"));
        }
    }
}
