/*
 * Drives the real game through its front end and play screen, sending key presses through
 * TestSetup and stepping frames with RunUntil until a condition holds or a frame limit runs out.
 * The tests walk from the logo to the menu and move around it, buy and exit, reload best times and
 * scores after a restart, pause and resume, and duck the music under a voice. All of them share
 * the one game from TestSetup, so some restore the statics they change before returning. The last
 * test starts the Release build as a separate process to see the crash screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cars.Tests
{
    public class GameTests
    {
        [Fact]
        public void TheLogoLeadsToPressStartAndEnterToTheFrontEndWithScoresLoaded()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.Game;
                TestSetup.HoldKeys();
                // Clearing the device makes the front end select one again, which the wait for a
                // non-null StorageDevice below depends on.
                G.StorageDevice = null;
                // With bRunLogo set, the path starts with the logo slideshow, which is why the
                // limit for reaching the menu is as long as 600 frames.
                game.bRunLogo = true;
                game.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                Assert.IsType<PressStartScreen>(G.CurrentScreen);

                // The logo slideshow runs, then Enter on the Press Start screen fades to the menu.
                Assert.True(TestSetup.RunUntil(game, () =>
                {
                    // Enter is pressed on every stepped frame, so whichever frame the Press Start
                    // screen first takes input on gets a press.
                    TestSetup.Press(game, Keys.Enter);
                    return G.CurrentScreen == G.FrontScreen;
                }, 600));
                // A keyboard press is taken as controller One.
                Assert.Equal(PlayerIndex.One, G.ControllerIdx);
                Assert.True(TestSetup.RunUntil(game, () => G.StorageDevice != null, 10));
                Assert.NotNull(G.Scores);

                // Down moves the highlight one entry a press; in trial Buy is shown, so it is not skipped.
                TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                TestSetup.Press(game, Keys.Down);
                Assert.Equal(1, TestSetup.Private(G.FrontScreen, "currentSelected"));
                TestSetup.Press(game, Keys.Down);
                Assert.Equal(2, TestSetup.Private(G.FrontScreen, "currentSelected"));
                TestSetup.Press(game, Keys.Up);
                TestSetup.Press(game, Keys.Up);
                Assert.Equal(0, TestSetup.Private(G.FrontScreen, "currentSelected"));

                // X clears the hint progress.
                G.BestTimes.HintsCompleted = 3;
                TestSetup.Press(game, Keys.X);
                Assert.Equal(0, G.BestTimes.HintsCompleted);

                // New Game opens the level select.
                TestSetup.Press(game, Keys.A);
                Assert.True(TestSetup.RunUntil(game, () => G.CurrentScreen is LevelSelectScreen, 120));

                // B goes back to the menu, and B there back to the logo.
                TestSetup.RunUntil(game, () => false, 90);
                TestSetup.Press(game, Keys.B);
                // B takes effect within the Press call itself, with no frames run between the
                // press and this check.
                Assert.Same(G.FrontScreen, G.CurrentScreen);
                TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                TestSetup.Press(game, Keys.B);
                Assert.IsType<PressStartScreen>(G.CurrentScreen);
            });
        }
            [Fact]
        public void BuyReachesTheMarketplaceAndExitClosesTheGame()
        {
            TestSetup.OnGameThread(() =>
            {
                // The buy path writes to the console, so the output is captured to look for
                // "Marketplace" and restored in finally.
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    G game = TestSetup.StartAtFrontEnd();
                    TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                    // Two Downs from entry 0 reach entry 2, which the first test shows is not
                    // skipped in trial; A there takes the buy path.
                    TestSetup.Press(game, Keys.Down);
                    TestSetup.Press(game, Keys.Down);
                    TestSetup.Press(game, Keys.A);
                    Assert.Contains("Marketplace", output.ToString());
                    Assert.Same(G.FrontScreen, G.CurrentScreen);

                    bool exiting = false;
                    // The game's Exiting event sets the flag that the wait below looks for.
                    game.Exiting += (sender, args) => exiting = true;
                    TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                    // Up from the first entry wraps to Exit.
                    TestSetup.Press(game, Keys.Up);
                    TestSetup.Press(game, Keys.A);
                    Assert.True(TestSetup.RunUntil(game, () => exiting, 120));
                }
                finally
                {
                    Console.SetOut(console);
                    // The Exit entry leaves the game asking to exit, and the shared game has to
                    // keep running for the tests after this one.
                    G.RequestExit = false;
                }
            });
        }

        [Fact]
        public void BestTimesHintsAndScoresSurviveARestartAndTheTableShowsThePlayer()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.StartAtFrontEnd();
                // The stored values are overwritten before SetLevelResult, so the result for level
                // 1 (time 42.5, medal 2) is accepted and saved. The values are overwritten again
                // after it, so only a reload can restore them.
                G.BestTimes.Times[1] = -1;
                G.BestTimes.HintsCompleted = 4;
                G.BestTimes.NextCar = 1;
                Assert.True(game.SetLevelResult(1, 42.5f, 2));
                G.BestTimes.Times[1] = -1;
                G.BestTimes.Medals[1] = -1;
                G.BestTimes.HintsCompleted = 0;
                G.BestTimes.NextCar = 0;

                // Starting again loads what was saved.
                TestSetup.StartAtFrontEnd();
                Assert.Equal(42.5f, G.BestTimes.Times[1]);
                Assert.Equal(2, G.BestTimes.Medals[1]);
                Assert.Equal(4, G.BestTimes.HintsCompleted);
                Assert.Equal(1, G.BestTimes.NextCar);

                // The local table ranks the player; A turns to the online table, which in trial
                // is the buy picture with no rows, and A again back to the local one.
                game.GotoHiscores();
                TextPopup text = (TextPopup)TestSetup.Private(G.CurrentScreen, "text");
                // The local table's first line is rank 1 followed by the player's name, which is
                // Environment.UserName here.
                Assert.StartsWith("1 : " + Environment.UserName, text.Lines[0]);
                // Seventy frames are run before A, so the press reaches a table that accepts
                // input.
                TestSetup.RunUntil(game, () => false, 70);
                TestSetup.Press(game, Keys.A);
                Assert.True(string.IsNullOrWhiteSpace(text.Lines[0]));
                TestSetup.Press(game, Keys.A);
                Assert.StartsWith("1 : " + Environment.UserName, text.Lines[0]);
                TestSetup.Press(game, Keys.B);
                Assert.True(TestSetup.RunUntil(game, () => G.CurrentScreen == G.FrontScreen, 120));
            });
        }

        [Fact]
        public void StartPausesAndContinuesAndALostPadPauses()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.StartAtFrontEnd();
                G.BestTimes.HintsCompleted = G.TOTAL_HINTS;
                game.StartGame(1);
                // A 1/60 second frame is used. Two hundred updates run the level well past its
                // start before pausing is tried.
                GamePadHelper pad = XInputHelper.GamePads[PlayerIndex.One];
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                for (int i = 0; i < 200; i++)
                    G.MainScreen.Update(frame, game);

                // Enter through the pad helper acts as Start: one frame with it down pauses and
                // opens the retry popup. The next frame with it up must leave the GoTimer
                // unchanged.
                pad.Read(new GamePadState(), new KeyboardState(Keys.Enter));
                G.MainScreen.Update(frame, game);
                Assert.True((bool)TestSetup.Private(G.MainScreen, "bPaused"));
                Assert.NotNull(TestSetup.Private(G.MainScreen, "retryPop"));
                float paused = G.MainScreen.GoTimer;
                pad.Read(new GamePadState(), new KeyboardState());
                G.MainScreen.Update(frame, game);
                Assert.Equal(paused, G.MainScreen.GoTimer);

                // A fresh press after the release resumes play and removes the popup.
                pad.Read(new GamePadState(), new KeyboardState(Keys.Enter));
                G.MainScreen.Update(frame, game);
                Assert.False((bool)TestSetup.Private(G.MainScreen, "bPaused"));
                Assert.Null(TestSetup.Private(G.MainScreen, "retryPop"));

                // The second pad's slot has no pad: playing on it pauses at once.
                G.ControllerIdx = PlayerIndex.Two;
                G.MainScreen.Update(frame, game);
                // Controller One is restored straight after the one update, so later tests read
                // the pad that exists.
                G.ControllerIdx = PlayerIndex.One;
                Assert.True((bool)TestSetup.Private(G.MainScreen, "bPaused"));
            });
        }

        [Fact]
        public void MusicPlaysAndIsDuckedUnderAVoice()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.StartAtFrontEnd();
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                // Two hundred frames give the background music time to start and reach full
                // volume.
                for (int i = 0; i < 200; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, G.SoundManager.PlayingBackground.State);
                float full = G.SoundManager.PlayingBackground.Volume;

                // Requesting a voice and calling ReduceVolFor lowers the music. Sixty frames
                // later, the voice queue is empty and the volume is below full.
                G.SoundManager.RequestVoice(SoundManager.VOICE_GO);
                G.SoundManager.ReduceVolFor(2);
                for (int i = 0; i < 60; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(0, (int)TestSetup.Private(G.SoundManager, "voiceQueueLength"));
                Assert.True(G.SoundManager.PlayingBackground.Volume < full);

                // After 400 more frames, the music is back at exactly Defines.MUSIC_VOL.
                for (int i = 0; i < 400; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(Defines.MUSIC_VOL, G.SoundManager.PlayingBackground.Volume);
            });
        }

        [Fact]
        public void AnUnhandledExceptionShowsTheCrashScreenInsteadOfVanishing()
        {
            // The Release build runs the crash screen; started where its data files are missing,
            // the game throws at once.
            string exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../src/bin/Release/net10.0/Cars"));
            // The path climbs five folders from the test output to the Release build, so that
            // build has to exist before this test runs.
            Assert.True(File.Exists(exe), "build the Release configuration first: " + exe);
            ProcessStartInfo start = new ProcessStartInfo(exe);
            // An empty temporary working folder keeps the game's data files out of reach, so it
            // throws during start-up.
            start.WorkingDirectory = Directory.CreateTempSubdirectory().FullName;
            start.RedirectStandardOutput = true;
            using (Process crashed = Process.Start(start))
            {
                // If the process is still running after five seconds, it did not vanish, so the
                // crash screen is up; it is then killed.
                Assert.False(crashed.WaitForExit(5000));
                crashed.Kill();
            }
        }
    }
}
