/*
 * Drives the title screen, stage select, options, pause and storage handling through GameRun.Play
 * scripts. Results are checked by counting textures in the printed draw lists and by reading the
 * static managers. LastScreen and Count are the helpers that cut and search those dumps.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Solroto;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Xunit;

namespace TheGame.Tests
{
    /// <summary>
    /// The menus, driven through Game1 with a pad script as a player would.
    /// </summary>
    public class MenuTests
    {
        /// <summary>The draw list of the last 'screen' in the output.</summary>
        public static string LastScreen(string output)
        {
            // Ordinal search avoids culture rules. With no dump in the output, LastIndexOf gives
            // -1 and Substring throws.
            return output.Substring(output.LastIndexOf("screen:", StringComparison.Ordinal));
        }

        public static int Count(string screen, string texture)
        {
            // The pattern needs two spaces before the name and a space after it at a line start.
            // So only draw entries whose texture is exactly that name count, and a longer name
            // with the same start does not.
            return Regex.Matches(screen, "^  " + texture + " ", RegexOptions.Multiline).Count;
        }

        [Fact]
        public void TheGameStartsOnTheTitleScreen()
        {
            string screen = LastScreen(GameRun.Play(GameRun.ToTitle + "screen\n"));
            Assert.Contains("titleScreenA_1 0,0 1280x720", screen);
            Assert.Contains("StageSelect_64X64 206,348", screen);
            // Booting to the title picks a storage device.
            Assert.NotNull(ScoreManager.StorageDevice);
        }

        [Fact]
        public void NewGameAsksFirstThenUnlocksTheFirstLevels()
        {
            // B on the question goes back to the title with nothing reset.
            string output = GameRun.Play(GameRun.ToTitle + "A\n60\nB\n60\nscreen\nA\n60\nA\n60\nscreen\n");
            // Everything before the last dump, covering the title after B on the question.
            string title = output.Substring(0, output.LastIndexOf("screen:", StringComparison.Ordinal));
            Assert.DoesNotContain("warningPopUp", title);
            Assert.DoesNotContain("mainMenuMISSION1", title);
            string stages = LastScreen(output);
            Assert.Contains("mainMenuMISSION1", stages);
            // A page holds 16 level slots. Five unlocked levels (LEVEL01a–d and LEVEL02a) show
            // soldier counts, and the other 11 show locks.
            Assert.Equal(5, Count(stages, "soldierCount_64x64"));
            Assert.Equal(11, Count(stages, "lockOverlay"));
            // Unplayed levels show no grade.
            Assert.Equal(0, Count(stages, "GradeLetter_128x128"));
            foreach (string level in new[] { "LEVEL01a.level", "LEVEL01d.level", "LEVEL02a.level" })
                Assert.True(Game1.ScoreManager.GetScoreInfo(level).Unlocked);
            Assert.False(Game1.ScoreManager.GetScoreInfo("LEVEL02b.level").Unlocked);
        }

        [Fact]
        public void ContinueLoadsTheSaveAndShowsGradesAndPages()
        {
            // Only the four LEVEL05 levels are unlocked, each with two soldiers.
            GameRun.Save(name => Tuple.Create(name.StartsWith("LEVEL05"), 2));
            // Marks LEVEL05a as played with grade C.
            File.WriteAllText(GameRun.SaveFile, File.ReadAllText(GameRun.SaveFile)
                .Replace("Name=\"LEVEL05a.level\" Score=\"NotPlayed\"", "Name=\"LEVEL05a.level\" Score=\"C\""));
            // Continue, dump page one, RightShoulder to page two (LEVEL05–08), then A on a locked
            // slot.
            string output = GameRun.Play(GameRun.ToTitle + "DPadDown\n5\nA\n60\nscreen\nRightShoulder\n5\nscreen\nDPadDown\n5\nA\n60\nscreen\n", false);
            string[] screens = output.Split("screen:");
            // Page one holds no unlocked level, so all 16 slots are locked.
            Assert.Equal(16, Count(screens[1], "lockOverlay"));
            Assert.Contains("mainMenuMISSION2", screens[2]);
            Assert.Equal(4, Count(screens[2], "soldierCount_64x64"));
            Assert.Equal(1, Count(screens[2], "GradeLetter_128x128"));
            Assert.Equal(Grade.C, Game1.ScoreManager.GetScoreInfo("LEVEL05a.level").Grade);
            // A on a locked level does nothing.
            Assert.Contains("mainMenuMISSION2", screens[3]);
        }

        [Fact]
        public void OptionsChangeBrightnessContrastAndVolumes()
        {
            // Options is two entries down. The four rows are moved right, left, left and right 20
            // steps each, then B goes back.
            GameRun.Play(GameRun.ToTitle + "DPadDown\n5\nDPadDown\n5\nA\n60\nDPadRight*20\nDPadDown\nDPadLeft*20\nDPadDown\nDPadLeft*20\nDPadDown\nDPadRight*20\nB\n60\n");
            Assert.True(BaseGame.GraphicsManager.Brightness > 0);
            Assert.True(BaseGame.GraphicsManager.Contrast < 0);
            Assert.True(BaseGame.SoundManager.SfxVolume < 0.5f);
            Assert.True(BaseGame.SoundManager.MusicVolume > 0.1f);
            Assert.IsType<TitleScreen>(BaseGame.GameStateManager.Peek());
        }

        [Fact]
        public void TutorialAndActionListOpenFromTheStageSelectAndClose()
        {
            // X opens the tutorial video and B closes it. Y opens the action list and B closes it.
            // A last B leaves the stage select.
            string output = GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\nX\n60\nscreen\nB\n60\nY\n60\nscreen\nB\n60\nB\n60\nscreen\n");
            string[] screens = output.Split("screen:");
            Assert.Contains("video:tutorial 594,109 640x480", screens[1]);
            Assert.Contains("actionList", screens[2]);
            Assert.DoesNotContain("tutorial", screens[2]);
            Assert.Contains("titleScreenA_1", screens[3]);
            Assert.DoesNotContain("actionList", screens[3]);
        }

        [Fact]
        public void TheUnlockCheatOpensEveryLevel()
        {
            // The plus joins buttons held together. Continue then shows the first page.
            string screen = LastScreen(GameRun.Play(GameRun.ToTitle + "LeftTrigger+RightTrigger+LeftStick\n10\nDPadDown\n5\nA\n60\nscreen\n"));
            Assert.Equal(0, Count(screen, "lockOverlay"));
            Assert.Equal(16, Count(screen, "menuCheckMark"));
        }

        [Fact]
        public void PauseResumesOrQuitsThroughTheStageSelectToTheTitle()
        {
            // Launches the level right of the first one. Start pauses and B resumes. Start again,
            // then X quits to the stage select, and B returns to the title.
            string output = GameRun.Play(GameRun.ToTitle + "A\n60\nA\n60\nDPadRight\n5\nA\n260\nStart\n30\nscreen\nB\n30\nscreen\nStart\n30\nX\n60\nscreen\nB\n60\nscreen\n");
            string[] screens = output.Split("screen:");
            Assert.Contains("pausePOPUP 554,303", screens[1]);
            Assert.DoesNotContain("pausePOPUP", screens[2]);
            Assert.Contains("actionModeHelper", screens[2]);
            Assert.Contains("mainMenuMISSION1", screens[3]);
            Assert.DoesNotContain("actionModeHelper", screens[4]);
            Assert.IsType<TitleScreen>(BaseGame.GameStateManager.Peek());
        }

        [Fact]
        public void WithoutAStorageDeviceTheGameSaysSoOnceAndGoesOn()
        {
            GameRun.NewStorage();
            // A folder under /dev/null cannot be made, so no storage device is found.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", "/dev/null/none");
            // Cleared so the message depends on this run alone.
            ScoreManager.NoDevice = false;
            // False keeps the environment variable set above, since NewStorage would overwrite it.
            string output = GameRun.Play(GameRun.ToTitle + "DPadDown\n5\nA\n60\nscreen\n", false);
            Assert.Single(Regex.Matches(output, "message box: Storage Device Error"));
            Assert.Null(ScoreManager.StorageDevice);
            Assert.Contains("titleScreenA_1", LastScreen(output));
        }

        [Fact]
        public void ExitOnTheTitleScreenEndsTheProgram()
        {
            // DPadUp selects Exit. The game ends before it reads the "screen" line, so no dump is
            // printed.
            string output = GameRun.Play(GameRun.ToTitle + "DPadUp\n5\nA\n120\nscreen\n");
            Assert.True(Game1.Quit);
            Assert.DoesNotContain("screen:", output);
        }
    }
}
