/*
 * Checks that the shipped setup text files load into values the game can use. The pure file checks
 * read GameSettings.txt and MenuSetup.txt straight from the test output folder. The other checks
 * run inside TestSetup.OnGameThread and rely on the game's loaded settings and images. Those
 * checks cover placements found by key colour, traced into physics outlines, and button tokens in
 * popup text turned into icons. Private loaders and fields are reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Cars;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Cars.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// The path is built from the test binaries' folder, so FasterContent/GameSetup has to be
        /// copied next to them for these tests to find anything.
        /// </summary>
        private static string Shipped(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "FasterContent", "GameSetup", name);
        }

        [Fact]
        public void ShippedGameSettingsScaleTenPixelsToAUnitAndKeepTheCarsScreenInTheWorld()
        {
            GameSettings settings = new GameSettings();
            settings.LoadGameSettings(Shipped("GameSettings.txt"));

            // 128 by 72 units is a 1280 by 720 screen at ten pixels a unit, the same screen size
            // the menu layout check below assumes.
            Assert.Equal(128f, settings.PHYSICS_SCREEN_WIDTH);
            Assert.Equal(72f, settings.PHYSICS_SCREEN_HEIGHT);
            // Gravity is read in pixels and pulls down the screen in units.
            Assert.Equal(20f, settings.PHYSICS_GRAVITY);
            // A screen is added before it is removed on either side, and the car's own screen is
            // always within the behind distance.
            Assert.True(settings.DISTANCE_BEHIND_TO_ADD_SCREENS >= settings.PHYSICS_SCREEN_WIDTH);
            Assert.True(settings.DISTANCE_BEHIND_TO_REMOVE_SCREENS > settings.DISTANCE_BEHIND_TO_ADD_SCREENS);
            Assert.True(settings.DISTANCE_AHEAD_TO_REMOVE_SCREENS > settings.DISTANCE_AHEAD_TO_ADD_SCREENS);
            // An alpha of 255 means the background clear colour is fully opaque.
            Assert.Equal(255, settings.BACKGROUND_CLEAR_COLOUR.A);
            Assert.True(settings.ENABLE_COLOUR_SWITCHING);
            Assert.False(settings.DRAW_COST_INFO);
            // Enemies explode with type 1, projectiles with type 0.
            Assert.Equal(2, settings.NUM_EXPLOSION_TYPES);
            Assert.Equal(1, settings.NUM_BULLET_TYPES);
        }

        [Fact]
        public void ShippedMenuSetupPutsTheFourEntriesOnScreenInBothModes()
        {
            // Only the private LoadSettings runs, called through reflection, so the menu's layout
            // fields can be checked without showing the screen; the constructor gets null.
            FrontEndScreen screen = new FrontEndScreen(null);
            typeof(FrontEndScreen).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(screen, new object[] { Shipped("MenuSetup.txt") });

            int width = Field(screen, "menuWidth");
            int height = Field(screen, "menuHeight");
            // Each row is x, y and gap between entries, the first for the normal menu and the
            // second for the trial menu.
            int[][] layouts =
            {
                new[] { Field(screen, "textStartX"), Field(screen, "textStartY"), Field(screen, "gapBetweenEntries") },
                new[] { Field(screen, "textStartXtrial"), Field(screen, "textStartYtrial"), Field(screen, "gapBetweenTrial") },
            };
            foreach (int[] layout in layouts)
            {
                // The highlight marker sits 60 pixels left of an entry.
                Assert.InRange(layout[0] - 60, 0, 1280 - width);
                // Four entries of height h with three gaps g take 4h + 3g pixels; for example h =
                // 40 and g = 20 take 220, so the first entry may start no lower than y = 500.
                Assert.InRange(layout[1], 0, 720 - (4 * height + 3 * layout[2]));
            }
        }

        [Fact]
        public void PlacementsTraceTheirTexturesIntoPhysicsUnitsAndAreFoundByKeyColour()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.Game;

                // Orange is the crate's key colour; FindPlacement returns the base type, so the
                // cast to PhysicsInfo also checks the kind of placement.
                PhysicsInfo crate = (PhysicsInfo)G.GameSettings.FindPlacement(new Color(255, 128, 0, 255));
                Assert.Equal(PlacementInfo.TYPE_PHYSICS, crate.TYPE);
                // The 40-pixel crate becomes a 4-unit body with its corner at the origin.
                float maxX = 0, maxY = 0;
                foreach (Vertices piece in crate.COLLISION)
                {
                    foreach (Vector2 point in piece)
                    {
                        // The 4.1 bound leaves a little room for the traced outline; a wrong scale
                        // such as 40 or 0.4 units would fail here or at the check that follows the
                        // loop.
                        Assert.InRange(point.X, 0f, 4.1f);
                        Assert.InRange(point.Y, 0f, 4.1f);
                        maxX = Math.Max(maxX, point.X);
                        maxY = Math.Max(maxY, point.Y);
                    }
                }
                // Both maximums above 3.8 show the outline spans almost the whole 4 units, not
                // just part of the texture.
                Assert.True(maxX > 3.8f && maxY > 3.8f);

                // Cyan maps to an enemy whose directory, vector parameter and collision outline
                // all come from the setup files.
                EnemyInfo follower = (EnemyInfo)G.GameSettings.FindPlacement(new Color(0, 255, 255, 255));
                Assert.Equal("Alien2", follower.DIRECTORY_NAME);
                Assert.Equal(new Vector2(240, 0), follower.VECTOR_PARAMETER);
                Assert.NotEmpty(follower.COLLISION);
                // A colour with no placement gives null rather than throwing.
                Assert.Null(G.GameSettings.FindPlacement(Color.Black));
            });
        }

        [Fact]
        public void EachButtonTokenInAPopupsTextFileShowsItsOwnIcon()
        {
            TestSetup.OnGameThread(() =>
            {
                G game = TestSetup.Game;
                // AddTextFrom reads from a path, so the test text goes into a temporary file that
                // is deleted once it has been read.
                string file = Path.GetTempFileName();
                File.WriteAllText(file, "Press (A) or (B) then (X) (Y) and (START)\n");
                TextPopup popup = new TextPopup();
                popup.SetWidth(1000);
                popup.SetNumberOfLines(2);
                popup.AddTextFrom(file, 0, 0, true);
                File.Delete(file);

                List<Texture2D> icons = new List<Texture2D>();
                // The popup keeps its buttons as a linked list through Next; the icons are
                // collected in that order and must match the order of the tokens in the text.
                for (Button button = popup.ButtonList; button != null; button = button.Next)
                    icons.Add(button.Image);
                Assert.Equal(new[] { Images.ButtonA, Images.ButtonB, Images.ButtonX, Images.ButtonY, Images.ButtonStart }, icons);
            });
        }

        /// <summary>
        /// Reads a private instance int field; a misspelt name makes GetField return null, and the
        /// test then fails with a NullReferenceException.
        /// </summary>
        private static int Field(object target, string name)
        {
            return (int)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
