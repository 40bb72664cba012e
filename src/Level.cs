/*
 * Builds one level from text setup files and keeps its screens, layers and collision outlines.
 * LoadLevel counts and loads the screen textures, reads the layer names and three medal times, and
 * creates a LevelLayer for each layer that shares the screen, name and collision arrays. It then
 * sets the finish position from the longest layer and last of all fills the shared collision array
 * from a .dat file. CreateCollisionInfo can instead trace the outlines from a texture's alpha, and
 * SaveCollisionInfo writes them with the same END LIST and END SCREEN markers. Screen checks,
 * updates and drawing go to every layer in index order.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework.Storage;


namespace Cars
{
    class Level
    {
        int numScreens;
        Texture2D[] levelScreens;
        string[] screenNames;
        /// <summary>
        /// Holds one list of convex polygons per screen, in physics units. The same array object
        /// goes to every LevelLayer, so slots filled later are seen by all of them.
        /// </summary>
        List<Vertices>[] collisionList;
        int numLayers;
        LevelLayer[] layers;
        string[] layerNames;
        /// <summary>
        /// Three medal thresholds, each 100 until LoadLevel reads them from the setup file.
        /// </summary>
        float[] medalTimes = new float[3];
        float finishPosition;

        public LevelLayer[] Layers
        {
            get { return layers; }
            set { layers = value; }
        }
        public int NumScreens
        {
            get { return numScreens; }
            set { numScreens = value; }
        }
        public float[] MedalTimes
        {
            get { return medalTimes; }
            set { medalTimes = value; }
        }
        public float FinishPosition
        {
            get { return finishPosition; }
            set { finishPosition = value; }
        }

        public Level()
        {
            numScreens = 0;
            numLayers = 0;
            finishPosition = 0;
            medalTimes[0] = 100;
            medalTimes[1] = 100;
            medalTimes[2] = 100;
        }
        /// <summary>
        /// Reads a count line, then numScreens screens. Each screen is a series of polygons written
        /// as alternating X and Y lines, each polygon closed by END LIST and the screen closed by
        /// END SCREEN. The loop runs numScreens times, so LoadLevel must have sized collisionList
        /// first.
        /// </summary>
        public void LoadCollisionInfo(StreamReader reader)
        {
            string line;
            line = reader.ReadLine();
            int lns = Convert.ToInt32(line);
            for (int i = 0; i < numScreens; i++)
            {
                collisionList[i] = new List<Vertices>();
                line = reader.ReadLine();
                // After an END LIST, the next line is either the next polygon's first X or END
                // SCREEN; a screen that starts with END SCREEN gets an empty list.
                while (line != "END SCREEN")
                {
                    Vertices tvert = new Vertices();
                    while (line != "END SCREEN" && line != "END LIST")
                    {
                        Vector2 verLine;
                        verLine = new Vector2();
                        verLine.X = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                        line = reader.ReadLine();
                        verLine.Y = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                        line = reader.ReadLine();
                        tvert.Add(verLine);
                    }
                    collisionList[i].Add(tvert);
                    line = reader.ReadLine();
                }
            }
        }
        /// <summary>
        /// Opens CollisionInfo_&lt;levelID&gt;.dat in the Level folder under the content root; for
        /// example, level 3 reads Level/CollisionInfo_3.dat.
        /// </summary>
        public void LoadCollisionInfo(int levelID)
        {
            string dirname = G.ContentManager.RootDirectory + "/" + "Level/";
            string file = dirname + "CollisionInfo_" + levelID + ".dat";
            using (StreamReader reader = new StreamReader(file))
            {
                LoadCollisionInfo(reader);

            }
        }
        /// <summary>
        /// Returns silently when no storage is available. Otherwise it writes the screen count and
        /// then each polygon's points, closed by the markers the reader expects, into the
        /// Defines.CONTAINER_NAME container.
        /// </summary>
        public void SaveCollisionInfo(int levelID)
        {
            if (!PlayerIndexExtensions.CanSaveOrLoadGame())
            {
                return;
            }
            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            string filename = "CollisionInfo_" + levelID + ".dat";
            using (Stream file = container.CreateFile(filename))
            {
                StreamWriter writer = new StreamWriter(file);
                writer.WriteLine(numScreens);
                for (int i = 0; i < numScreens; i++)
                {
                    foreach (Vertices tvert in collisionList[i])
                    {
                        for (int j = 0; j < tvert.Count; j++)
                        {
                            G.Write(writer, tvert[j]);
                        }
                        writer.WriteLine("END LIST");                        
                    }
                    writer.WriteLine("END SCREEN");
                }
                // Closing the writer flushes its buffered text into the file before the stream and
                // the container are disposed.
                writer.Close();
            }
            container.Dispose();

        }
        /// <summary>
        /// Drops the per-screen textures, outlines and names; the arrays and layers themselves stay
        /// allocated.
        /// </summary>
        public void UnLoad()
        {
            for (int i = 0; i < numScreens; i++)
            {
                levelScreens[i] = null;
                collisionList[i] = null;
                screenNames[i] = null;
            }
        }
        /// <summary>
        /// Traces the opaque pixels of the screen (alpha 128, several separate shapes, no hole
        /// detection) and splits each outline into convex pieces, because physics polygons must be
        /// convex. The first outline starts the list and the others are appended, then every piece
        /// is scaled from pixels to physics units.
        /// </summary>
        public void CreateCollisionInfo(int idx)
        {
            Texture2D levelTexture = levelScreens[idx];
            uint[] levelData = new uint[levelTexture.Width * levelTexture.Height];
            levelTexture.GetData<uint>(levelData);
            List<Vertices> vertices = PolygonTools.CreatePolygon(levelData, 
                levelTexture.Width, G.GameSettings.CONVEX_HULL_TOLERANCE, 128, true,false);

            // Break the verts into convex sections
            collisionList[idx] = BayazitDecomposer.ConvexPartition(vertices[0]);
            for (int i = 1; i < vertices.Count; i++)
            {
                List<Vertices> convexVerts;
                convexVerts = BayazitDecomposer.ConvexPartition(vertices[i]);
                for (int j = 0; j < convexVerts.Count; j++)
                {
                    
                    collisionList[idx].Add(convexVerts[j]);
                }
            }
            Vector2 sca;
            sca = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            foreach(Vertices v in collisionList[idx])
            {
                v.Scale(ref sca);
            }
            
        }
        public void CreateAllCollisionInfo()
        {
            for (int i = 0; i < numScreens; i++)
                CreateCollisionInfo(i);
        }
        /// <summary>
        /// Reads &lt;dir&gt;_LevelSetup.txt twice: the first pass only counts screen names so the
        /// arrays can be sized, and the second pass loads them. Layout: header, screen names up to
        /// _END_, a skipped line, layer count, a skipped line, layer names, a skipped line, then
        /// three medal times. Lines starting with // are skipped only around screen and layer
        /// names.
        /// </summary>
        public void LoadLevel(string dir, int levelID)
        {
            string filename = G.ContentManager.RootDirectory + "/" + dir + "_LevelSetup.txt";

            numScreens = 0;
            using (StreamReader reader = new StreamReader(filename))
            {

                string line = reader.ReadLine();
                line = reader.ReadLine();
                while (line.StartsWith("//"))
                {
                    line = reader.ReadLine();
                }
                // Counts one screen per name before _END_: names A, B and C run the loop three
                // times, so numScreens is 3.
                while (!line.StartsWith("_END_"))
                {
                    line = reader.ReadLine();
                    while (line.StartsWith("//"))
                    {
                        line = reader.ReadLine();
                    }
                    numScreens++;
                }
            }
            
            levelScreens = new Texture2D[numScreens];
            collisionList = new List<Vertices>[numScreens];
            screenNames = new string[numScreens];
            int secnum = 0;
            using (StreamReader reader = new StreamReader(filename))
            {

                string line = reader.ReadLine();
                line = reader.ReadLine();
                while (line.StartsWith("//"))
                {
                    line = reader.ReadLine();
                }
                while (!line.StartsWith("_END_"))
                {
                    String levelFile;
                    levelFile = dir + line;
                    screenNames[secnum] = line;
                    levelScreens[secnum] = G.TheGame.Content.Load<Texture2D>(levelFile);
                    line = reader.ReadLine();
                    while (line.StartsWith("//"))
                    {
                        line = reader.ReadLine();
                    }
                    secnum++;
                }
                line = reader.ReadLine();
                line = reader.ReadLine();
                numLayers = Convert.ToInt32(line);
                layers = new LevelLayer[numLayers];
                layerNames = new string[numLayers];
                line = reader.ReadLine();
                for (int i = 0; i < numLayers; i++)
                {
                    line = reader.ReadLine();
                    while (line.StartsWith("//"))
                    {
                        line = reader.ReadLine();
                    }
                    layerNames[i] = line;
                }

                // Read in the medal times
                line = reader.ReadLine();
                line = reader.ReadLine();
                // Parsed with the invariant culture, so a medal time must use a dot as its decimal
                // separator.
                medalTimes[0] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = reader.ReadLine();
                medalTimes[1] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = reader.ReadLine();
                medalTimes[2] = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            }

            // for each layer
            //      construct the filename
            //      construct a level layer object
            //      load the level layer object

            int maxnumscreens = 0;
            for (int i = 0; i < numLayers; i++)
            {
                string layerfile = G.ContentManager.RootDirectory + "/" + dir + "_LayerSetup" + layerNames[i] + ".txt";
                // collisionList is still empty here. The LoadCollisionInfo call at the end fills
                // it, and the layers see the result through the shared array.
                layers[i] = new LevelLayer(levelScreens, collisionList, screenNames, numScreens, i);
                layers[i].LoadLayer(layerfile, dir);
                int tempscr = layers[i].NumIdxs;
                if (tempscr > maxnumscreens)
                    maxnumscreens = tempscr;
            }

            // Example: if the longest layer has a NumIdxs of 10, this gives 1280 * 8 + 640 = 10880
            // pixels, which is then scaled to physics units.
            finishPosition = (1280f * (maxnumscreens - 2)) + 640f;
            finishPosition *= G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

            LoadCollisionInfo(levelID);
        }
        public void CheckScreenAddRemove(float playerX)
        {
            for (int i = 0; i < numLayers; i++)
            {
                layers[i].CheckScreenAddRemove(playerX);
            }
        }
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < numLayers; i++)
                layers[i].Update(gameTime);      
        }
        /// <summary>
        /// Every layer draws with the same offset, layer 0 first.
        /// </summary>
        public void Draw(int drawOffset)
        {
            for (int i = 0; i < numLayers; i++)
                layers[i].Draw(drawOffset);
        }
    }
}
