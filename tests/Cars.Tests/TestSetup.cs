using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Cars;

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
            if (game == null)
                return;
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

        static G game;
        static Thread gameThread;
        static BlockingCollection<Action> work = new BlockingCollection<Action>();

        // MonoGame keeps graphics state in statics that a second game in one process does not
        // reset, and its GL context belongs to the thread that made it: so every test drives this
        // one game, started once through its own Initialize and LoadContent, on one thread.
        public static G Game
        {
            get
            {
                OnGameThread(() =>
                {
                    if (game == null)
                    {
                        game = new G();
                        game.RunOneFrame();
                    }
                });
                return game;
            }
        }

        // Runs the test's body on the game's thread, handing back its failure.
        public static void OnGameThread(Action body)
        {
            if (Thread.CurrentThread == gameThread)
            {
                body();
                return;
            }
            lock (work)
            {
                if (gameThread == null)
                {
                    gameThread = new Thread(() =>
                    {
                        foreach (Action next in work.GetConsumingEnumerable())
                            next();
                    });
                    gameThread.IsBackground = true;
                    gameThread.Start();
                }
            }
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                failure.Throw();
        }

        // The game as Press Start leaves it: the first pad chosen, the storage device selected and
        // the saves loaded, at the front end.
        public static G StartAtFrontEnd()
        {
            HoldKeys();
            Game.bRunLogo = false;
            Game.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLACK);
            G.ControllerIdx = PlayerIndex.One;
            Game.SelectDevice();
            Game.RunOneFrame();
            return Game;
        }

        public static object Private(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
