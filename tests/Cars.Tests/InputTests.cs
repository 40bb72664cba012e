/*
 * Checks that GamePadHelper.Read merges a pad state with a keyboard state, and that a press stays
 * latched until its property is read once. It also checks that only PlayerIndex.One takes keyboard
 * input.
 */
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cars.Tests
{
    public class InputTests
    {
        [Fact]
        public void APressIsReportedOnceEvenWhenReadTwiceInATick()
        {
            GamePadHelper pad = new GamePadHelper(PlayerIndex.One);
            pad.Read(new GamePadState(), new KeyboardState(Keys.A));
            // The screen's own reading in the same tick loses nothing.
            pad.Read(new GamePadState(), new KeyboardState(Keys.A));
            Assert.True(pad.APressed);
            // Reading a press property uses it up, so the second read gives false.
            Assert.False(pad.APressed);
            Assert.False(pad.BPressed);

            // Held is no new press.
            pad.Read(new GamePadState(), new KeyboardState(Keys.A));
            Assert.False(pad.APressed);

            // A press nobody read is dropped when the key comes up.
            pad.Read(new GamePadState(), new KeyboardState(Keys.Enter));
            pad.Read(new GamePadState(), new KeyboardState());
            // Enter stands for Start, but it was released before anyone read it.
            Assert.False(pad.StartPressed);

            // The pad's D-pad and the keyboard's arrow keys count together in one read.
            pad.Read(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.DPadDown), new KeyboardState(Keys.Up));
            Assert.True(pad.DownPressed);
            Assert.True(pad.UpPressed);
        }

        [Fact]
        public void TheKeyboardDrivesOnlyTheFirstPad()
        {
            GamePadHelper first = new GamePadHelper(PlayerIndex.One);
            // With no pad, the keyboard alone makes the first player count as connected.
            first.Read(new GamePadState(), new KeyboardState(Keys.Left, Keys.I));
            Assert.True(first.IsConnected());
            Assert.Equal(-1.0f, first.ThumbStickLeftX);
            Assert.Equal(1.0f, first.ThumbStickRightY);
            Assert.Equal(0.0f, first.ThumbStickLeftY);

            GamePadHelper second = new GamePadHelper(PlayerIndex.Two);
            second.Read(new GamePadState(), new KeyboardState(Keys.Enter, Keys.Left));
            // The second player ignores the keyboard entirely.
            Assert.False(second.IsConnected());
            Assert.False(second.StartPressed);
            Assert.Equal(0.0f, second.ThumbStickLeftX);
        }
    }
}
