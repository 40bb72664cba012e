/*
 * Shows the press-start picture and waits for Start on any of the four gamepads. The pad that
 * presses it becomes G.ControllerIdx, and fadeOutLevel drops from its idle 1000 to 1. Update then
 * fades the picture out over one second, revealing the title background underneath. At zero it
 * moves to the front end, sets bFromStart there and calls SelectDevice. A fadeLevel above 100, set
 * by RunLogo, hands Update and Draw to an image player until ButtonClicked resets it to 0.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace Cars
{
    public class PressStartScreen : Screen
    {
        /**** member vars ****/

        
        private ImagePlayer imagePlayer;

        /// <summary>
        /// Fade-in of the picture from 0 to 1 over one second; above 100 while a slideshow runs.
        /// </summary>
        public float fadeLevel;
        /// <summary>
        /// 1000 means idle and reading input. Start sets it to 1, and Update lowers it by 1 per
        /// second.
        /// </summary>
        public float fadeOutLevel;
        /// <summary>
        /// Any value above 0 makes Draw paint the title background under the picture; it is set
        /// together with the fade-out.
        /// </summary>
        public float backgroundfadeLevel;



        /**** public methods ****/

        public PressStartScreen(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            fadeLevel = 0;
            fadeOutLevel = 1000;
            backgroundfadeLevel = 0;
        }

        public void LoadContent()
        {

        }

        private void UpdateUserInput(GameTime gameTime, Microsoft.Xna.Framework.Game game)
        {
            // Checks pads One to Four in order; if several press Start in the same frame, the last
            // of them becomes the controller.
            for (PlayerIndex playerIdx = PlayerIndex.One; playerIdx <= PlayerIndex.Four; playerIdx++)
            {
                if (XInputHelper.GamePads[playerIdx].IsConnected() && XInputHelper.GamePads[playerIdx].StartPressed) 
                {
                    G.ControllerIdx = playerIdx;
                    fadeOutLevel = 1f;
                    backgroundfadeLevel = 1f;
                }
            }
            
        }

        // button clicked, either selected, returned by the dialogBox, or asked from a GameButton elsewhere
        public override void ButtonClicked(int button, Messenger clicker)
        {
            switch (button)
            {
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0;
                    break;
            }
        }


        /// <summary>
        /// showCom selects the completion pictures, with the music turned down to 0.2, instead of
        /// the logo pictures.
        /// </summary>
        public void RunLogo(bool showCom)
        {
            if (showCom)
            {
                imagePlayer = new ImagePlayer("FrontMenu/CompletePics", this, 0);
                G.SoundManager.ChangeVolume(0.2f);
                G.SoundManager.PlayIntro(36);
            }
            else
            {
                imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);
            }
            fadeLevel = 10000;
        }

        /**** overridden methods from the GameState class ****/

        public override void Init()
        {
            base.Init();
        }

        // updates the menu
        public override bool Update(GameTime gameTime, Microsoft.Xna.Framework.Game game)
        {
            // While the slideshow runs nothing else updates.
            if (fadeLevel > 100f)
            {
                imagePlayer.Update(gameTime);
                return false;
            }
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (fadeLevel < 1f)
            {
                fadeLevel += time;
            }
            if (fadeOutLevel <= 0f)
            {
                G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                G.FrontScreen.bFromStart = true;
                G.TheGame.SelectDevice();
                return false;
            }
            // Input is read only while fadeOutLevel is 10 or more, so Start counts once.
            if (fadeOutLevel < 10f && fadeOutLevel > 0f)
            {
                fadeOutLevel -= time;
            }
            else
            {
                XInputHelper.Update(game);

                UpdateUserInput(gameTime, game);
            }
            return false; // stop updating 
        }

        public override void Draw(GameTime gameTime)
        {
            // alpha is the opacity of the press-start picture itself, not of an overlay. The
            // fade-in gives fadeLevel * 255, so 0.5 gives 127. The fade-out gives fadeOutLevel *
            // 255, falling from 255 to 0 and letting the background show through.
            int alpha = 255;
            if (fadeLevel < 1f)
            {
                alpha = (byte)((fadeLevel / 1f) * 255f); // fade in
            }
            if (fadeOutLevel < 10f)
            {
                alpha = (int)((fadeOutLevel / 1f) * 255f); // fade out
            }
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Once Start has been pressed, the background is drawn even while the slideshow runs.
            if (backgroundfadeLevel > 0f)
            {
                Rectangle screen = new Rectangle(0, 0, 1280, 720);
                batch.Draw(Images.TitleBackground, screen,      // background image
                    new Color(255, 255, 255, 255));  // background color
            }

            if (fadeLevel > 100f)
            {
                imagePlayer.Render(batch, gameTime);
                batch.End();
                return;
            }
            
            Rectangle screen2 = new Rectangle(0, 0, 1280, 720);
            batch.Draw(Images.PressStartScreen, screen2,      // background image
                new Color(255, 255, 255, alpha));  // background color
            batch.End();
        }
    }
}
