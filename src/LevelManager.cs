/*
 * Keeps at most one loaded Level and loads it from a directory derived from the level number. It
 * forwards screen add/remove checks, updates and draws to that level, and does nothing for any of
 * them while no level is loaded.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Cars
{
    class LevelManager
    {
        int numLevels = 1;
        int currentLevel = 2;
        Level theLevel = null;

        public int NumLevels { get { return numLevels; } set { numLevels = value; } }
        public int CurrentLevel { get { return currentLevel; } set { currentLevel = value; } }
        public Level TheLevel { get { return theLevel; } }
        /// <summary>
        /// Returns 1000000 when no level is loaded, so callers always get a number.
        /// </summary>
        public float FinishPosition { get { if (theLevel == null) { return 1000000.0f; } else return theLevel.FinishPosition; } }


        public LevelManager()
        {
        } // End of LevelManager (...)

        /// <summary>
        /// Calling this again with no level loaded does nothing.
        /// </summary>
        public void Unload( )
        {
            if (theLevel != null)
            {
                theLevel.UnLoad();
            }

            theLevel = null;
        }

        /// <summary>
        /// The level number becomes a two-digit folder: 7 gives "Level/Level07/", and 12 gives
        /// "Level/Level12/".
        /// </summary>
        public void LoadLevel(int level)
        {
            currentLevel = level;

            theLevel = new Level();

            string dir = "Level/Level";

            // Load from the big level directory
            if (currentLevel < 10)
            {
                dir += "0";
            }
            dir = dir + currentLevel + "/";
            theLevel.LoadLevel(dir, level);
        }

        public void AddScreensOnPlayerPosition(float playerPosX)
        {
            if (theLevel == null)
            {
                return;
            }

            theLevel.CheckScreenAddRemove(playerPosX);
        }
        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (theLevel == null)
            {
                return;
            }
            theLevel.Update(gameTime);
        } // End of Update (...)

        public void Draw(int drawOffset)
        {
            if (theLevel == null)
            {
                return;
            }

            theLevel.Draw(drawOffset);
        }
    } // End of LevelManager
}
