/*
 * Plays a timed slideshow of full-screen 1280x720 pictures listed in a text file under the content
 * root, then tells its Messenger it has finished. LoadData reads the list and sets up the first
 * picture. Each Render call draws the current picture and counts its timer down by the frame time,
 * so the sequence only advances while it is rendered. When the timer drops below zero, NextStage
 * moves to the next picture, and after the last one it sends Button.ButtonType_ImageTimer to the
 * messenger. Pictures flagged as fading over the top are drawn over the previous picture instead
 * of fading in from nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
using System.Globalization;

namespace Cars
{
    public class ImagePlayer : Popup
    {
        /// <summary>
        /// Receives ButtonClicked(Button.ButtonType_ImageTimer, this) once the last picture has
        /// finished.
        /// </summary>
        protected Messenger messageTo;
        protected string imageDirectory;
        protected Texture2D[] images;
        protected bool[] fadeOverTop;
        /// <summary>
        /// Display length of each picture in seconds, read from the list file.
        /// </summary>
        protected float[] imagesTimes;
        private int stage;
        /// <summary>
        /// Counts down from the current picture's time to zero; 0 to 1 at the end is the fade-out
        /// and the first fadeTime seconds are the fade-in.
        /// </summary>
        public float timer;
        public float MaxFadeTime;
        private int numImages;
        private float fadeTime;
        public ImagePlayer(string directory, Messenger to, int imageIdx)
        {
            messageTo = to;
            imageDirectory = directory;
            stage = 0;
            numImages = 0;
            timer = -1;
            fadeTime = 1.0f;
            MaxFadeTime = 2.0f;
            LoadData(directory, imageIdx);
        }
        public void NextStage()
        {
            stage++;
            if( stage >= numImages )
            {
                messageTo.ButtonClicked(Button.ButtonType_ImageTimer, this);
                return;
            }
            timer = imagesTimes[stage];
            // A quarter of the display time, capped at MaxFadeTime, so a 4 s picture fades for 1 s
            // while a 12 s one fades for 2 s.
            fadeTime = timer / 4.0f;
            if (fadeTime > MaxFadeTime)
            {
                fadeTime = MaxFadeTime;
            }
        }
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Render(spriteBatch, gameTime);
            if (stage >= numImages)
            {
                return;
            }
            Rectangle rectangle = new Rectangle(0, 0, 1280, 720);
            bool bDrawUnder = false;
            float alpha = 1.0f;
            bool bOverTop = false;
            // When the next picture fades over this one, this picture stays fully opaque to the
            // end instead of fading out.
            if( stage < (numImages - 1) && fadeOverTop[stage+1] )
            {
                bOverTop = true;
            }
            // Doubling only widens the window in which the previous picture is drawn underneath;
            // alpha still reaches 1 after fadeTime.
            float calcFadeTime = fadeTime;
            if ( bOverTop )
            {
                calcFadeTime *= 2.0f;
            }
            // The timer counts down, so this is the tail of the picture: with fadeTime 2, timer 1
            // gives alpha 0.5.
            if (timer < fadeTime && !bOverTop)
            {
                alpha = timer / fadeTime;
                if (alpha < 0.0f)
                {
                    alpha = 0.0f;
                }
            }
            else if( timer > (imagesTimes[stage] - calcFadeTime) )
            {
                // Fade-in from the start: with time 8 and fadeTime 2, timer 7 gives alpha 0.5 and
                // timer 6 gives alpha 1.
                alpha = (imagesTimes[stage] - timer) / fadeTime;
                if (alpha < 0.0f)
                {
                    alpha = 0.0f;
                }
                if( alpha > 1.0f )
                {
                    alpha = 1.0f;
                }
                if (stage > 0 && fadeOverTop[stage])
                {
                    bDrawUnder = true;
                }
            }
            if( bDrawUnder )
            {
                Color whiteColor = new Color(255, 255, 255, 255);
                // The previous picture is drawn opaque beneath, so the current one blends over it
                // rather than over the background.
                spriteBatch.Draw(images[stage - 1], rectangle, whiteColor);
            }
            int bAlpha = (byte)(alpha * 255.0f);
            Color fadeColor = new Color(255, 255, 255, bAlpha);
            spriteBatch.Draw(images[stage], rectangle, fadeColor);
            float timeFloat = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timer -= timeFloat;
            if( timer < 0.0f )
            {
                NextStage();
            }
            RenderButtons(spriteBatch, gameTime);
        }
        /// <summary>
        /// Expects a count line, then for each picture a name line and a seconds line parsed with
        /// the invariant culture. The prefix character stays in the content name, so "^car" with
        /// imageIdx 2 loads "dir/^car2". An empty name line throws on str[0], and a count of 0
        /// throws on imagesTimes[0].
        /// </summary>
        public void LoadData(string directory, int imageIdx)
        {
            string filename = G.ContentManager.RootDirectory + "/" + directory + "/picinfo.txt";
            using( StreamReader sr = new StreamReader(filename) )
            {
                string str = sr.ReadLine();
                numImages = Convert.ToInt32(str);
                images = new Texture2D[numImages];
                imagesTimes = new float[numImages];
                fadeOverTop = new bool[numImages];
                for (int i = 0; i < numImages; i++)
                {
                    str = sr.ReadLine();
                    string thisGraphicName = directory + "/" + str;
                    if (str[0] == '^')
                    {
                        fadeOverTop[i] = true;
                        thisGraphicName += imageIdx;
                    }
                    else if (str[0] == '_')
                    {
                        fadeOverTop[i] = true;
                    }
                    else
                    {
                        fadeOverTop[i] = false;
                    }
                    images[i] = G.ContentManager.Load<Texture2D>(thisGraphicName);
                    str = sr.ReadLine();
                    imagesTimes[i] = (float)Convert.ToDouble(str, CultureInfo.InvariantCulture);
                }
            }
            stage = 0;
            timer = imagesTimes[0];
            // The first picture uses a third of its time, capped at 2 s, e.g. 3 s gives 1 s and 9
            // s gives 2.
            fadeTime = timer / 3.0f;
            if (fadeTime > 2.0f)
            {
                fadeTime = 2.0f;
            }
        }
    }
}
