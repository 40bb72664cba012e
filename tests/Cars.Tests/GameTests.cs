using System;
using System.IO;
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cars.Tests
{
    public class GameTests
    {
        [Fact]
        public void TheLogoLeadsToPressStartAndEnterToTheFrontEndWithScoresLoaded()
        {
            using (G game = new G())
            {
                TestSetup.HoldKeys();
                game.RunOneFrame();
                Assert.IsType<PressStartScreen>(G.CurrentScreen);

                // The logo slideshow runs, then Enter on the Press Start screen fades to the menu.
                Assert.True(TestSetup.RunUntil(game, () =>
                {
                    TestSetup.Press(game, Keys.Enter);
                    return G.CurrentScreen == G.FrontScreen;
                }, 600));
                Assert.Equal(PlayerIndex.One, G.ControllerIdx);
                Assert.True(TestSetup.RunUntil(game, () => G.Scores != null, 10));
                Assert.True(G.StorageDevice.IsConnected);

                // Down moves the highlight one entry a press; in trial Buy is shown, so it is not skipped.
                TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                TestSetup.Press(game, Keys.Down);
                Assert.Equal(1, TestSetup.Private(G.FrontScreen, "currentSelected"));
                TestSetup.Press(game, Keys.Down);
                Assert.Equal(2, TestSetup.Private(G.FrontScreen, "currentSelected"));
                TestSetup.Press(game, Keys.Up);
                TestSetup.Press(game, Keys.Up);
                Assert.Equal(0, TestSetup.Private(G.FrontScreen, "currentSelected"));

                // New Game opens the level select.
                TestSetup.Press(game, Keys.A);
                Assert.True(TestSetup.RunUntil(game, () => G.CurrentScreen is LevelSelectScreen, 120));

                // B goes back to the menu, and B there back to the logo.
                TestSetup.RunUntil(game, () => false, 90);
                TestSetup.Press(game, Keys.B);
                Assert.Same(G.FrontScreen, G.CurrentScreen);
                TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                TestSetup.Press(game, Keys.B);
                Assert.IsType<PressStartScreen>(G.CurrentScreen);
            }
        }
            [Fact]
        public void BuyReachesTheMarketplaceAndExitClosesTheGame()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using (G game = TestSetup.StartAtFrontEnd())
                {
                    TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                    TestSetup.Press(game, Keys.Down);
                    TestSetup.Press(game, Keys.Down);
                    TestSetup.Press(game, Keys.A);
                    Assert.Contains("Marketplace", output.ToString());
                    Assert.Same(G.FrontScreen, G.CurrentScreen);

                    bool exiting = false;
                    game.Exiting += (sender, args) => exiting = true;
                    TestSetup.RunUntil(game, () => G.FrontScreen.fadeLevel >= 1, 120);
                    // Up from the first entry wraps to Exit.
                    TestSetup.Press(game, Keys.Up);
                    TestSetup.Press(game, Keys.A);
                    Assert.True(TestSetup.RunUntil(game, () => exiting, 120));
                }
            }
            finally
            {
                Console.SetOut(console);
                G.RequestExit = false;
            }
        }

        [Fact]
        public void BestTimesHintsAndScoresSurviveARestartAndTheTableShowsThePlayer()
        {
            using (G game = TestSetup.StartAtFrontEnd())
            {
                G.BestTimes.HintsCompleted = 4;
                G.BestTimes.NextCar = 1;
                Assert.True(game.SetLevelResult(1, 42.5f, 2));
            }
            G.BestTimes.Times[1] = -1;
            G.BestTimes.Medals[1] = -1;
            G.BestTimes.HintsCompleted = 0;
            G.BestTimes.NextCar = 0;

            using (G game = TestSetup.StartAtFrontEnd())
            {
                Assert.Equal(42.5f, G.BestTimes.Times[1]);
                Assert.Equal(2, G.BestTimes.Medals[1]);
                Assert.Equal(4, G.BestTimes.HintsCompleted);
                Assert.Equal(1, G.BestTimes.NextCar);

                // The local table ranks the player; A turns to the online table, which in trial
                // is the buy picture with no rows, and A again back to the local one.
                game.GotoHiscores();
                TextPopup text = (TextPopup)TestSetup.Private(G.CurrentScreen, "text");
                Assert.StartsWith("1 : " + Environment.UserName, text.Lines[0]);
                TestSetup.RunUntil(game, () => false, 70);
                TestSetup.Press(game, Keys.A);
                Assert.True(string.IsNullOrWhiteSpace(text.Lines[0]));
                TestSetup.Press(game, Keys.A);
                Assert.StartsWith("1 : " + Environment.UserName, text.Lines[0]);
                TestSetup.Press(game, Keys.B);
                Assert.True(TestSetup.RunUntil(game, () => G.CurrentScreen == G.FrontScreen, 120));
            }
        }

        [Fact]
        public void StartPausesAndContinuesAndALostPadPauses()
        {
            using (G game = TestSetup.StartAtFrontEnd())
            {
                G.BestTimes.HintsCompleted = G.TOTAL_HINTS;
                game.StartGame(1);
                GamePadHelper pad = XInputHelper.GamePads[PlayerIndex.One];
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                for (int i = 0; i < 200; i++)
                    G.MainScreen.Update(frame, game);

                pad.Read(new GamePadState(), new KeyboardState(Keys.Enter));
                G.MainScreen.Update(frame, game);
                Assert.True((bool)TestSetup.Private(G.MainScreen, "bPaused"));
                Assert.NotNull(TestSetup.Private(G.MainScreen, "retryPop"));
                float paused = G.MainScreen.GoTimer;
                pad.Read(new GamePadState(), new KeyboardState());
                G.MainScreen.Update(frame, game);
                Assert.Equal(paused, G.MainScreen.GoTimer);

                pad.Read(new GamePadState(), new KeyboardState(Keys.Enter));
                G.MainScreen.Update(frame, game);
                Assert.False((bool)TestSetup.Private(G.MainScreen, "bPaused"));
                Assert.Null(TestSetup.Private(G.MainScreen, "retryPop"));

                // The second pad's slot has no pad: playing on it pauses at once.
                G.ControllerIdx = PlayerIndex.Two;
                G.MainScreen.Update(frame, game);
                G.ControllerIdx = PlayerIndex.One;
                Assert.True((bool)TestSetup.Private(G.MainScreen, "bPaused"));
            }
        }

        [Fact]
        public void MusicPlaysAndIsDuckedUnderAVoice()
        {
            using (G game = TestSetup.StartAtFrontEnd())
            {
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                for (int i = 0; i < 200; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(Microsoft.Xna.Framework.Audio.SoundState.Playing, G.SoundManager.PlayingBackground.State);
                float full = G.SoundManager.PlayingBackground.Volume;

                G.SoundManager.RequestVoice(SoundManager.VOICE_GO);
                G.SoundManager.ReduceVolFor(2);
                for (int i = 0; i < 60; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(0, (int)TestSetup.Private(G.SoundManager, "voiceQueueLength"));
                Assert.True(G.SoundManager.PlayingBackground.Volume < full);

                for (int i = 0; i < 400; i++)
                    G.SoundManager.Update(frame);
                Assert.Equal(Defines.MUSIC_VOL, G.SoundManager.PlayingBackground.Volume);
            }
        }

        [Fact]
        public void TheCrashScreenShowsTheExceptionUntilEscape()
        {
            using (CrashDebugGame game = new CrashDebugGame(new InvalidOperationException("broken level")))
            {
                bool exiting = false;
                game.Exiting += (sender, args) => exiting = true;
                game.RunOneFrame();
                game.RunOneFrame();
                Color[] pixels = new Color[1280 * 720];
                game.GraphicsDevice.GetBackBufferData(pixels);
                Assert.Contains(pixels, pixel => pixel == Color.White);

                TestSetup.HoldKeys(Keys.Escape);
                game.RunOneFrame();
                TestSetup.HoldKeys();
                Assert.True(exiting);
            }
        }
    }
}
