/*
 * Reads the game's tuning values and the table of level placements from text files, converting
 * pixel-based values into physics units as it goes. LoadGameSettings must run before
 * LoadPlacementInfo, because the distances, the gravity and the collision shapes are all scaled by
 * the factor it reads first. Each placement pairs a key colour with a texture, and its collision
 * shape is traced from that texture's pixels. FindPlacement later maps a colour back to its entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace Cars
{
    /// <summary>
    /// Placement data for an enemy: the folder its texture and setup file are loaded from, and a
    /// vector from the placement file whose X sets the horizontal gap a following enemy keeps from
    /// the player.
    /// </summary>
    public class EnemyInfo : PlacementInfo
    {
        public String DIRECTORY_NAME;
        public Vector2 VECTOR_PARAMETER;

        public EnemyInfo()
        {
            TYPE = TYPE_ENEMY;
        }
    }

    public class GameSettings
    {
        /// <summary>
        /// Pixels per physics unit and its reciprocal, both set from a single value in the settings
        /// file.
        /// </summary>
        public float SCALE_PHYSICS_TO_GRAPHICS;
        public float SCALE_GRAPHICS_TO_PHYSICS;

        public float PHYSICS_SCREEN_WIDTH;
        public float GRAPHICS_SCREEN_WIDTH;
        public float PHYSICS_SCREEN_HEIGHT;
        public float GRAPHICS_SCREEN_HEIGHT;
        public float PHYSICS_GRAVITY;

        /// <summary>
        /// Distances in physics units, each read as a count of screen widths and multiplied by
        /// PHYSICS_SCREEN_WIDTH.
        /// </summary>
        public float DISTANCE_AHEAD_TO_ADD_SCREENS;
        public float DISTANCE_AHEAD_TO_REMOVE_SCREENS;
        public float DISTANCE_BEHIND_TO_ADD_SCREENS;
        public float DISTANCE_BEHIND_TO_REMOVE_SCREENS;
 
        public float CONVEX_HULL_TOLERANCE;
        public bool ENABLE_COLOUR_SWITCHING;
        public bool DRAW_COST_INFO;
        public int NUM_EXPLOSION_TYPES;
        public int NUM_BULLET_TYPES;

        public Color BACKGROUND_CLEAR_COLOUR;

        /// <summary>
        /// Sized from the count in the placement file; slots with an unrecognised type stay null,
        /// so readers must check each entry.
        /// </summary>
        public PlacementInfo[] Placements;
        public int NumPlacements;

        public void LoadGameSettings(String fileName)
        {
            // The graphics size is fixed rather than read; the physics size is derived from it
            // once the scale is known.
            GRAPHICS_SCREEN_WIDTH = 1280.0f;
            GRAPHICS_SCREEN_HEIGHT = 720.0f;
            using (StreamReader sr = new StreamReader(fileName))
            {
                // The file alternates a label line with a value line, and each first ReadLine
                // skips the label, so the values must appear in exactly this order.
                String line = sr.ReadLine();

                line = sr.ReadLine();
                SCALE_PHYSICS_TO_GRAPHICS = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                // Example: a scale of 32 pixels per unit gives 0.03125 here, so the 1280 by 720
                // screen becomes 40 by 22.5 physics units.
                SCALE_GRAPHICS_TO_PHYSICS = 1.0f / SCALE_PHYSICS_TO_GRAPHICS;
                PHYSICS_SCREEN_WIDTH = GRAPHICS_SCREEN_WIDTH * SCALE_GRAPHICS_TO_PHYSICS;
                PHYSICS_SCREEN_HEIGHT = GRAPHICS_SCREEN_HEIGHT * SCALE_GRAPHICS_TO_PHYSICS;

                line = sr.ReadLine();
                line = sr.ReadLine();
                // Gravity is given in pixel units and converted, so 320 at a scale of 32 becomes
                // 10.
                PHYSICS_GRAVITY = SCALE_GRAPHICS_TO_PHYSICS * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = sr.ReadLine();
                line = sr.ReadLine();
                CONVEX_HULL_TOLERANCE = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                
                line = sr.ReadLine();
                line = sr.ReadLine();
                // A value of 1.5 screens at the example scale gives 1.5 times 40, which is 60
                // physics units.
                DISTANCE_AHEAD_TO_ADD_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                
                line = sr.ReadLine();
                line = sr.ReadLine();
                DISTANCE_AHEAD_TO_REMOVE_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                
                line = sr.ReadLine();
                line = sr.ReadLine();
                DISTANCE_BEHIND_TO_ADD_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                
                line = sr.ReadLine();
                line = sr.ReadLine();
                DISTANCE_BEHIND_TO_REMOVE_SCREENS = PHYSICS_SCREEN_WIDTH * (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = sr.ReadLine();
                // One label line precedes four lines, read as red, green, blue and alpha bytes;
                // Convert.ToByte throws for a value outside 0 to 255.
                line = sr.ReadLine();
                BACKGROUND_CLEAR_COLOUR.R = Convert.ToByte(line);
                line = sr.ReadLine();
                BACKGROUND_CLEAR_COLOUR.G = Convert.ToByte(line);
                line = sr.ReadLine();
                BACKGROUND_CLEAR_COLOUR.B = Convert.ToByte(line);
                line = sr.ReadLine();
                BACKGROUND_CLEAR_COLOUR.A = Convert.ToByte(line);
                
                line = sr.ReadLine();
                line = sr.ReadLine();
                // Convert.ToBoolean accepts True or False in any letter case and throws on any
                // other text.
                ENABLE_COLOUR_SWITCHING = Convert.ToBoolean(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                DRAW_COST_INFO = Convert.ToBoolean(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                NUM_EXPLOSION_TYPES = Convert.ToInt32(line);

                line = sr.ReadLine();
                line = sr.ReadLine();
                NUM_BULLET_TYPES = Convert.ToInt32(line);
             }
        }

        public PlacementInfo FindPlacement(Color col)
        {
            // Linear search by exact colour, alpha included. With duplicate colours the first
            // entry wins, null slots are skipped, and no match returns null.
            for (int i = 0; i < NumPlacements; i++)
            {
                if (Placements[i] != null && Placements[i].COLOUR == col)
                {
                    return Placements[i];
                }
            }

            return null;
        }

        public void LoadPlacementInfo(String fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                String line = sr.ReadLine();
                // A label line, then the number of entries.
                line = sr.ReadLine();

                NumPlacements = Convert.ToInt32(line);
                Placements = new PlacementInfo[NumPlacements];

                for (int i = 0; i < NumPlacements; i++)
                {
                    line = sr.ReadLine();
                    // Each entry is a label line, the key colour read by G.ReadColor, then a label
                    // line and a type keyword, PHYSICS or ENEMY.
                    Color c = G.ReadColor(sr);

                    line = sr.ReadLine();
                    line = sr.ReadLine();

                    if (line == "PHYSICS")
                    {
                        PhysicsInfo PI = new PhysicsInfo();
                        PI.COLOUR = c;

                        line = sr.ReadLine(); //"IMAGE NAME"
                        line = sr.ReadLine();
                        PI.IMAGE_NAME = line;
                        
                        line = sr.ReadLine(); //"DENSITY"
                        line = sr.ReadLine();
                        PI.DENSITY = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                        
                        String texfilename = "Physics/" + PI.IMAGE_NAME;
                        PI.TEXTURE = G.TheGame.Content.Load<Texture2D>(texfilename);

                        Placements[i] = PI;

                    }
                    else if (line == "ENEMY")
                    {
                        EnemyInfo EI = new EnemyInfo();
                        EI.COLOUR = c;

                        line = sr.ReadLine(); //"DIRECTORY NAME"
                        line = sr.ReadLine();
                        EI.DIRECTORY_NAME = line;

                        line = sr.ReadLine(); //"Vector Parameter"
                        EI.VECTOR_PARAMETER = G.ReadVector2(sr);

                        String directory = "Enemies/" + EI.DIRECTORY_NAME + "/";
                        String szName = directory  + "EnemyTexture";
                        // Only the texture is loaded here; density, health and behaviour come
                        // later from EnemySetup.txt in the same folder, when an Enemy is set up.
                        EI.TEXTURE = G.TheGame.Content.Load<Texture2D>(szName);

                        Placements[i] = EI;
                    }
                    else
                    {
                        Placements[i] = null;
                    }

                    if (Placements[i] != null)
                    {
                        // The collision shape is traced from the texture: Farseer's PolygonTools
                        // builds an outline from the pixel data, which is then cut into convex
                        // pieces because Farseer polygon fixtures must be convex.
                        uint[] data = new uint[Placements[i].TEXTURE.Width * Placements[i].TEXTURE.Height];

                        Placements[i].TEXTURE.GetData(data);

                        Vertices textureVertices = PolygonTools.CreatePolygon(data, Placements[i].TEXTURE.Width);
                        List<Vertices> vertlist = BayazitDecomposer.ConvexPartition(textureVertices);
                        Placements[i].COLLISION = vertlist;
                        // The outline is in pixels measured from the texture's top-left corner.
                        // Scaling each piece in place, which also changes the list already stored
                        // in COLLISION, moves it into physics units while keeping that corner as
                        // the body origin.
                        Vector2 scalefactor = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);

                        foreach (Vertices v in vertlist)
                        {
                            v.Scale(ref scalefactor);
                        }
                    }
                }
            }
        }
    }
}
