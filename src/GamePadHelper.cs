/*
 * The state of one controller slot. Sticks give the pad's position. A press of a button is seen
 * by Update when the button goes down and is then reported once: the first ...Pressed read takes
 * it, so a second Update in the same tick loses nothing and a press read twice in one tick (Start
 * opening and closing the pause) counts once. A press nobody read is dropped when the button comes
 * up. The helper for PlayerIndex.One also reads the keyboard through a Keymap, so the game plays
 * without a pad.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class GamePadHelper
    {
        PlayerIndex player;
        Keymap keymap;
        List<GamePadKeys> pressed = new List<GamePadKeys>();

        GamePadState padNow;
        GamePadState padBefore;
        KeyboardState keysNow;
        KeyboardState keysBefore;

        public GamePadHelper(PlayerIndex player)
        {
            this.player = player;
            if (player == PlayerIndex.One)
            {
                keymap = new Keymap();
                keymap.Add(GamePadKeys.Start, Keys.Enter);
                keymap.Add(GamePadKeys.Back, Keys.Escape);
                keymap.Add(GamePadKeys.A, Keys.A);
                keymap.Add(GamePadKeys.B, Keys.B);
                keymap.Add(GamePadKeys.X, Keys.X);
                keymap.Add(GamePadKeys.Y, Keys.Y);
                keymap.Add(GamePadKeys.Up, Keys.Up);
                keymap.Add(GamePadKeys.Down, Keys.Down);
                keymap.Add(GamePadKeys.Left, Keys.Left);
                keymap.Add(GamePadKeys.Right, Keys.Right);
                keymap.Add(GamePadKeys.ThumbstickLeftXMin, Keys.Left);
                keymap.Add(GamePadKeys.ThumbstickLeftXMax, Keys.Right);
                keymap.Add(GamePadKeys.ThumbstickLeftYMin, Keys.Down);
                keymap.Add(GamePadKeys.ThumbstickLeftYMax, Keys.Up);
                keymap.Add(GamePadKeys.ThumbstickRightXMin, Keys.J);
                keymap.Add(GamePadKeys.ThumbstickRightXMax, Keys.L);
                keymap.Add(GamePadKeys.ThumbstickRightYMin, Keys.K);
                keymap.Add(GamePadKeys.ThumbstickRightYMax, Keys.I);
            }
        }

        public void Update(Game game)
        {
            Read(GamePad.GetState(player), keymap == null ? new KeyboardState() : Keyboard.GetState());
        }

        // Takes a reading of the pad and the keyboard and notes the buttons that went down.
        public void Read(GamePadState pad, KeyboardState keys)
        {
            padBefore = padNow;
            keysBefore = keysNow;
            padNow = pad;
            keysNow = keys;
            Note(Buttons.A, GamePadKeys.A);
            Note(Buttons.B, GamePadKeys.B);
            Note(Buttons.X, GamePadKeys.X);
            Note(Buttons.Start, GamePadKeys.Start);
            Note(Buttons.DPadUp, GamePadKeys.Up);
            Note(Buttons.DPadDown, GamePadKeys.Down);
        }

        void Note(Buttons button, GamePadKeys key)
        {
            bool down = Down(padNow, keysNow, button, key);
            if (!down)
                pressed.Remove(key);
            else if (!Down(padBefore, keysBefore, button, key) && !pressed.Contains(key))
                pressed.Add(key);
        }

        bool Down(GamePadState pad, KeyboardState keys, Buttons button, GamePadKeys key)
        {
            return pad.IsButtonDown(button) || (keymap != null && keys.IsKeyDown(keymap.Get(key)));
        }

        public bool IsConnected()
        {
            return padNow.IsConnected || keymap != null;
        }

        public float ThumbStickLeftX
        {
            get { return Stick(padNow.ThumbSticks.Left.X, GamePadKeys.ThumbstickLeftXMin, GamePadKeys.ThumbstickLeftXMax); }
        }
        public float ThumbStickLeftY
        {
            get { return Stick(padNow.ThumbSticks.Left.Y, GamePadKeys.ThumbstickLeftYMin, GamePadKeys.ThumbstickLeftYMax); }
        }
        public float ThumbStickRightX
        {
            get { return Stick(padNow.ThumbSticks.Right.X, GamePadKeys.ThumbstickRightXMin, GamePadKeys.ThumbstickRightXMax); }
        }
        public float ThumbStickRightY
        {
            get { return Stick(padNow.ThumbSticks.Right.Y, GamePadKeys.ThumbstickRightYMin, GamePadKeys.ThumbstickRightYMax); }
        }

        public bool APressed { get { return pressed.Remove(GamePadKeys.A); } }
        public bool BPressed { get { return pressed.Remove(GamePadKeys.B); } }
        public bool XPressed { get { return pressed.Remove(GamePadKeys.X); } }
        public bool StartPressed { get { return pressed.Remove(GamePadKeys.Start); } }
        public bool UpPressed { get { return pressed.Remove(GamePadKeys.Up); } }
        public bool DownPressed { get { return pressed.Remove(GamePadKeys.Down); } }

        // The pad's stick position, or full travel while a bound key is held.
        float Stick(float pad, GamePadKeys min, GamePadKeys max)
        {
            if (keymap != null && keysNow.IsKeyDown(keymap.Get(min)))
                return -1.0f;
            if (keymap != null && keysNow.IsKeyDown(keymap.Get(max)))
                return 1.0f;
            return pad;
        }
    }
}
