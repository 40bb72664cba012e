using System;
using System.IO;
using System.Reflection;
using Cars;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cars.Tests
{
    public class LevelTests
    {
        static int ticks;
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));

        // The colour key to hold on each screen of a level: upper case where a bridge or a wall needs it,
        // lower case where the floor takes any colour and the key only closes a hint.
        static readonly string[] Plans =
        {
            null,
            "aaAbBxXaAaaAxxxXxXxXxXxxXxXxXxxXxxxxxx",
            "xxXxXaAxxXxXbBbBxXxx",
            "bbbbbBbbbbBbbbbb",
            "bbbBaaAxxXbBbbbb",
            "aaAxxXxXbBxxXaAaaa",
            "bbBaAaaAxXaAaaAbBbbb",
            "xxXbBbBaAbbBxXxXaAaaaa",
        };

        static G Start()
        {
            G game = TestSetup.StartAtFrontEnd();
            // As the level select does before it starts a level.
            game.FinalChallengeLevel = 0;
            game.FinalChallengeTime = 0;
            for (int i = 0; i < G.BestTimes.Times.Length; i++)
            {
                G.BestTimes.Times[i] = 0;
                G.BestTimes.Medals[i] = 0;
            }
            return game;
        }

        // One tick of the level with the given keys down; every 30th is drawn too, since the final challenge moves
        // on to its next level in Draw.
        static void Step(G game, params Keys[] keys)
        {
            ticks++;
            XInputHelper.GamePads[PlayerIndex.One].Read(new GamePadState(), new KeyboardState(keys));
            G.MainScreen.Update(Frame, game);
            if (ticks % 30 == 0)
            {
                G.MainScreen.Draw(Frame);
            }
        }

        // Holds right, tapping the colour key of the screen ahead, until done or out of frames.
        static void Drive(G game, int level, Func<bool> done, int frames)
        {
            for (int f = 0; f < frames && !done(); f++)
            {
                string plan = Plans[G.TheGame.FinalChallengeLevel > 0 ? G.TheGame.FinalChallengeLevel : level];
                float x = G.MainScreen.PlayerCar.Position.X;
                char key = plan[Math.Clamp((int)((x - 2) / 128), 0, plan.Length - 1)];
                if (!char.IsUpper(key))
                    key = plan[Math.Clamp((int)((x + 20) / 128), 0, plan.Length - 1)];
                Keys colour = char.ToUpper(key) == 'A' ? Keys.A : char.ToUpper(key) == 'B' ? Keys.B : Keys.X;
                if (f % 2 == 0)
                    Step(game, Keys.Right, colour);
                else
                    Step(game, Keys.Right);
            }
        }

        // A property of the level being played; the level and its manager are internal to the game.
        static object LevelProperty(string name)
        {
            object levels = TestSetup.Private(G.MainScreen, "levels");
            object level = levels.GetType().GetProperty("TheLevel").GetValue(levels);
            return level.GetType().GetProperty(name).GetValue(level);
        }

        [Fact]
        public void LevelOneDrivesThroughItsHintsToTheFinishAndEarnsTheMedalItsTimesGive()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                G.BestTimes.HintsCompleted = 0;
                game.StartGame(1);
                float[] medalTimes = (float[])LevelProperty("MedalTimes");
                Assert.True(medalTimes[0] > medalTimes[1] && medalTimes[1] > medalTimes[2]);

                Drive(game, 1, () => G.BestTimes.Times[0] > 0, 60 * 400);

                // Hints 0 to 8 all came up on the way, each closed by its own button.
                Assert.Equal(9, G.BestTimes.HintsCompleted);
                float time = G.BestTimes.Times[0];
                Assert.True(time > 0);
                int medal = time < medalTimes[2] ? 3 : time < medalTimes[1] ? 2 : time < medalTimes[0] ? 1 : 0;
                Assert.Equal(medal, G.BestTimes.Medals[0]);
                Assert.True(medal > 0);
            });
        }

        [Fact]
        public void PaidLevelsAndTheFinalChallengeReachTheirFinish()
        {
            TestSetup.OnGameThread(() =>
            {
                FieldInfo trial = typeof(Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static);
                trial.SetValue(null, false);
                try
                {
                    G game = Start();
                    G.BestTimes.HintsCompleted = 10;
                    foreach (int level in new[] { 2, 4, 5, 6, 7 })
                    {
                        game.StartGame(level);
                        Drive(game, level, () => G.BestTimes.Times[level - 1] > 0, 60 * 300);
                        Assert.True(G.BestTimes.Times[level - 1] > 0, "level " + level);
                        G.MainScreen.World.Clear();
                    }
                    Assert.Equal(13, G.BestTimes.HintsCompleted);

                    G.TheGame.FinalChallengeLevel = 3;
                    game.StartGame(3);
                    Drive(game, 3, () => G.BestTimes.Times[7] > 0, 60 * 900);
                    Assert.Equal(7, G.TheGame.FinalChallengeLevel);
                    Assert.True(G.BestTimes.Times[7] > 0);
                    // The popup and the HUD show the running time that is recorded.
                    Assert.Equal(G.TimeToString(G.BestTimes.Times[7]), TestSetup.Private(TestSetup.Private(G.MainScreen, "retryPop"), "scoreString"));
                    Assert.Equal(G.TimeToString(G.BestTimes.Times[7]), G.MainScreen.TimeToString());
                }
                finally
                {
                    trial.SetValue(null, true);
                }
            });
        }

        [Fact]
        public void LevelThreePlacesItsObjectsAndTheEnemiesMoveShootAndFallToRockets()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                G.BestTimes.HintsCompleted = 13;
                game.StartGame(3);
                Drive(game, 3, () => G.MainScreen.PlayerCar.Position.X > 470, 60 * 30);
                LevelLayer objects = ((LevelLayer[])LevelProperty("Layers"))[4];
                // Screen 2's image holds the crate and screen 4's the floating and the following enemy.
                Assert.Equal("Physics", ((Placement[])TestSetup.Private(objects, "objectLists"))[2].GetType().Name);
                Enemy[] enemies = { null, null };
                for (Placement p = ((Placement[])TestSetup.Private(objects, "objectLists"))[4]; p != null; p = p.Next)
                {
                    enemies[((Enemy)p).Position.Y < 33 ? 0 : 1] = (Enemy)p;
                }
                Vector2 followerStart = enemies[1].Position;

                bool shot = false;
                for (int f = 0; f < 60 * 3; f++)
                {
                    Step(game);
                    for (DynamicObject d = G.MainScreen.DynamicObjectListHead; d != null; d = d.Next)
                    {
                        shot |= d is Projectile;
                    }
                }
                Assert.True(shot);
                Assert.True(Vector2.Distance(followerStart, enemies[1].Position) > 1);

                // The right stick fires rockets at the nearest enemy until both explode.
                for (int f = 0; f < 60 * 20 && (enemies[0].PhysicsBody != null || enemies[1].PhysicsBody != null); f++)
                {
                    Enemy target = enemies[0].PhysicsBody != null ? enemies[0] : enemies[1];
                    Vector2 aim = Vector2.Normalize(target.GetCentrePosition() - G.MainScreen.PlayerCar.GetCentrePosition());
                    XInputHelper.GamePads[PlayerIndex.One].Read(new GamePadState(new GamePadThumbSticks(Vector2.Zero, new Vector2(aim.X, -aim.Y)), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad()), new KeyboardState());
                    G.MainScreen.Update(Frame, game);
                }
                Assert.Null(enemies[0].PhysicsBody);
                Assert.Null(enemies[1].PhysicsBody);
            });
        }

        [Fact]
        public void OnlyTheBridgesColourHoldsTheCarAndAFallRespawnsItAtTheStart()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                G.BestTimes.HintsCompleted = 13;
                // Red over the green bridge of screen 2 falls through and starts again.
                game.StartGame(1);
                float furthest = 0;
                bool respawned = false;
                for (int f = 0; f < 60 * 20 && !respawned; f++)
                {
                    Step(game, Keys.Right, f % 2 == 0 ? Keys.B : Keys.None);
                    float x = G.MainScreen.PlayerCar.Position.X;
                    furthest = Math.Max(furthest, x);
                    respawned = furthest > 260 && x < 100;
                }
                Assert.True(respawned);
                Assert.True(furthest < 384);

                // Green crosses it.
                for (int f = 0; f < 60 * 20 && G.MainScreen.PlayerCar.Position.X < 400; f++)
                {
                    Step(game, Keys.Right, f % 2 == 0 ? Keys.A : Keys.None);
                }
                Assert.True(G.MainScreen.PlayerCar.Position.X >= 400);
                Assert.True(G.MainScreen.PlayerCar.Position.Y < 60);
            });
        }

        [Fact]
        public void AWheelBrokenForLongerThanItsResetTimeRespawnsTheCar()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                game.StartGame(1);
                Car car = G.MainScreen.PlayerCar;
                // The chassis torn 120 units from its wheels: broken, but not yet for a whole second.
                car.Chasis.Position = new Vector2(200, 18);
                car.CheckBroken(0.6f);
                Assert.Equal(200f, car.Position.X);
                car.CheckBroken(0.6f);
                Assert.Equal(new Vector2(80, 18), car.Position);
            });
        }

        [Fact]
        public void ScreensAreAddedAheadOfTheCarAndRemovedBehindIt()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                game.StartGame(1);
                LevelLayer[] layers = (LevelLayer[])LevelProperty("Layers");
                bool[] added = (bool[])TestSetup.Private(layers[0], "idxAddedToWorld");
                // At the start (x 80) the screens within 1.5 screens either side are in the world.
                Assert.Equal(new[] { true, true, true, false }, added[0..4]);

                layers[0].CheckScreenAddRemove(1000);
                // Screens 0 to 2 are more than 2.5 screens behind and go; 7 to 9 come in; 3 and 10 stay out.
                Assert.Equal(new[] { false, false, false, false, false, false, false, true, true, true, false }, added[0..11]);

                // Screen 7 stays until it is 2.5 screens behind.
                layers[0].CheckScreenAddRemove(1200);
                Assert.True(added[7]);
                layers[0].CheckScreenAddRemove(1300);
                Assert.False(added[7]);

                // A screen that comes back does not place its objects a second time.
                game.StartGame(3);
                LevelLayer objects = ((LevelLayer[])LevelProperty("Layers"))[4];
                Placement crate = ((Placement[])TestSetup.Private(objects, "objectLists"))[2];
                objects.CheckScreenAddRemove(1000);
                objects.CheckScreenAddRemove(80);
                Assert.True(((bool[])TestSetup.Private(objects, "idxAddedToWorld"))[2]);
                Assert.Same(crate, ((Placement[])TestSetup.Private(objects, "objectLists"))[2]);
                Assert.Null(crate.Next);
            });
        }

        [Fact]
        public void HitsCostHealthUntilTheEnemyExplodesAndTheCarRespawns()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = Start();
                game.StartGame(3);
                Enemy enemy = new Enemy();
                enemy.Setup((EnemyInfo)G.GameSettings.FindPlacement(new Color(255, 0, 255, 255)), new Vector2(300, 30));
                Projectile rocket = new Projectile();
                // Health 2 survives two hits of one and goes on the third.
                enemy.HitByProjectile(rocket);
                enemy.HitByProjectile(rocket);
                Assert.NotNull(enemy.PhysicsBody);
                enemy.HitByProjectile(rocket);
                Assert.Null(enemy.PhysicsBody);

                // The car's five health takes five hits; the sixth starts it again.
                Car car = G.MainScreen.PlayerCar;
                car.Chasis.Position = new Vector2(300, 18);
                for (int i = 0; i < 5; i++)
                {
                    car.HitByProjectile(rocket);
                }
                Assert.Equal(300f, car.Position.X);
                car.HitByProjectile(rocket);
                Assert.Equal(80f, car.Position.X);
            });
        }
    }
}
