using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars.Tests
{
    static class TestSetup
    {
        // Saves go to a folder of this run's own, and the game reads its data beside the tests.
        [ModuleInitializer]
        internal static void Init()
        {
            string data = Path.Combine(Path.GetTempPath(), "cars-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        // Holds the keys down in the keyboard that the window reads, as a player would.
        public static void HoldKeys(params Keys[] keys)
        {
            List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            down.Clear();
            down.AddRange(keys);
        }

        // Runs frames of the game until the condition holds or the frames run out.
        public static bool RunUntil(Game game, Func<bool> condition, int frames)
        {
            for (int i = 0; i < frames && !condition(); i++)
                game.RunOneFrame();
            return condition();
        }

        // A key pressed for a few frames and let go, then time for the menus' repeat delay to pass.
        public static void Press(Game game, Keys key)
        {
            HoldKeys(key);
            for (int i = 0; i < 3; i++)
                game.RunOneFrame();
            HoldKeys();
            for (int i = 0; i < 16; i++)
                game.RunOneFrame();
        }

        // The game as Press Start leaves it: the first pad chosen, the storage device selected and
        // the saves loaded, at the front end.
        public static G StartAtFrontEnd()
        {
            G game = new G();
            HoldKeys();
            game.bRunLogo = false;
            game.RunOneFrame();
            G.ControllerIdx = PlayerIndex.One;
            game.SelectDevice();
            game.RunOneFrame();
            return game;
        }

        public static object Private(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
