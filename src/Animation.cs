/*
 * Loads a frame animation described by an AnimationSetup.txt file in a content folder: a frame
 * count, one texture name per frame loaded through the content manager, and one display length per
 * frame. The properties return the arrays themselves, so callers share them with this object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Globalization;

namespace Cars
{
    public class Animation
    {
        protected float[] frameLengths;
        protected Texture2D[] frameTextures;
        protected int numFrames;

        public Texture2D[] FrameTextures
        {
            get { return frameTextures; }
        }
        public float[] FrameLengths
        {
            get { return frameLengths; }
        }
        public int NumFrames
        {
            get { return numFrames; }
        }

        private string directory;

        public Animation()
        {
            numFrames = 0;
        }

        /// <summary>
        /// dir is joined directly to file names, so it must end with a separator. The file puts a
        /// discarded label line before the count, before the names and before the lengths, and
        /// numFrames stays 0 until this method runs.
        /// </summary>
        public void LoadAnimationSettings(string dir)
        {
            this.directory = dir;
            string fileName = G.ContentManager.RootDirectory + "/" + dir + "AnimationSetup.txt";

            using ( StreamReader sr = new StreamReader(fileName) )
            {
                string buffer = sr.ReadLine();
                
                buffer = sr.ReadLine();
                numFrames = Convert.ToInt32(buffer);

                frameLengths = new float[numFrames];
                frameTextures = new Texture2D[numFrames];

                buffer = sr.ReadLine();
                for ( int a = 0; a < numFrames; a++ )
                {
                    buffer = sr.ReadLine();
                    string newFileName = dir + buffer;
                    frameTextures[a] = G.TheGame.Content.Load<Texture2D>(newFileName);
                }

                buffer = sr.ReadLine();
                for ( int a = 0; a < numFrames; a++ )
                {
                    buffer = sr.ReadLine();
                    // Parsed with the invariant culture, so a length such as 0.1 reads the same
                    // under any system locale.
                    frameLengths[a] = (float)Convert.ToDouble(buffer, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
