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
    }
}
