/*
 * A full-screen tutorial hint. It draws a background picture across the 1280x720 screen, then its
 * wrapped text, then pad icons for the buttons that finish the hint. Input is ignored for the
 * first 0.1 seconds after creation. After that, a matching button press or a strong sideways
 * left-stick move calls G.MainScreen.HintDone. The hint type selects both which icons appear and
 * which inputs are accepted.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class HintPopup : TextPopup
    {
        private int topheight;
        private Texture2D backPic;
        /// <summary>
        /// Seconds left before input is accepted and icons are shown. Update counts it down by
        /// elapsed game time, so it may end slightly below zero.
        /// </summary>
        private float pressTimer;
        /// <summary>
        /// A Button type: either a single pad button, which the hint waits for directly, or one of
        /// the combined types RGB, RG, RB and GB.
        /// </summary>
        private int type;

        public float PressTimer
        {
            get { return pressTimer; }
            set { pressTimer = value; }
        }
        public HintPopup(Texture2D pic, int tp)
        {
            topheight = 230;
            backPic = pic;
            // Gives the text area (260, 190, 760, 340) on the 1280x720 screen, with 20 rows to
            // fill.
            SetCentreAndMargin(260, 190);
            pressTimer = 0.1f;
            type = tp;
            SetNumberOfLines(20);           
        }

        public override bool PassThumbStick(float X, float Y,bool bRight, GameTime gameTime)
        {
            // While the timer runs the move is swallowed, so popups further down the chain get
            // nothing either.
            if (pressTimer > 0)
                return false;

            if ((type == Button.ButtonType_LeftStick) && (!bRight))
            {
                // If left thumbstick has been used...
                if ((X > 0.8f) || (X < -0.8f))
                {
                    // Only horizontal travel past 0.8 in either direction counts; vertical
                    // movement never completes a left-stick hint.
                    G.MainScreen.HintDone();
                }
            }
            // The move is still offered to this popup's buttons and to the chain after HintDone.
            return base.PassThumbStick(X,Y,bRight,gameTime);
        }


        public override bool PassButtonPress(int button, GameTime gameTime)
        {
            if (pressTimer > 0)
                return false;

            // If another popup is open, let it handle the press.
            if (nextPopup != null)
            {
                // When a popup is open beyond this one, hint matching is skipped and the press
                // goes to the buttons and the chain.
                return base.PassButtonPress(button, gameTime);
            }

            // Combined hints accept any one of the buttons whose icons they show: RGB takes A, B
            // or X, RG takes A or B, RB takes B or X, and GB takes A or X.
            switch (type)
            {
                case Button.ButtonType_RGB:
                    if ((button == Button.ButtonType_A) || (button == Button.ButtonType_B) || (button == Button.ButtonType_X))
                    {
                        G.MainScreen.HintDone();
                        return false;
                    }
                    break;
                case Button.ButtonType_RG:
                    if ((button == Button.ButtonType_B) || (button == Button.ButtonType_A))
                    {
                        G.MainScreen.HintDone();
                        return false;
                    }
                    break;
                case Button.ButtonType_RB:
                    if ((button == Button.ButtonType_B) || (button == Button.ButtonType_X))
                    {
                        G.MainScreen.HintDone();
                        return false;
                    }
                    break;
                case Button.ButtonType_GB:
                    if ((button == Button.ButtonType_A) || (button == Button.ButtonType_X))
                    {
                        G.MainScreen.HintDone();
                        return false;
                    }
                    break;
            }

            // Single-button hints use the button as their type. For example, ButtonType_B
            // finishes on a B press.
            if ((type == button) && (pressTimer <= 0))
            {
                G.MainScreen.HintDone();
                return false;
            }

            // Presses that are not accepted fall through to this popup's buttons and then to the
            // chain.
            return base.PassButtonPress(button, gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The countdown only runs while the timer is positive; Update also forwards to the
            // next popup, so the chain keeps updating.
            if (pressTimer > 0)
            {
                pressTimer -= elapsed;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw them
        /// </summary>
        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle pos = new Rectangle(0, 0, 1280, 720);
 

            // Drawn first so the text and icons from the base Render land on top of it.
            spriteBatch.Draw(backPic, pos,
                              new Color(255, 255, 255, 255));

            base.Render(spriteBatch, gameTime);

            // Icons appear only once input is accepted, in step with the timer checks above.
            if (pressTimer <= 0)
            {
                if (type == Button.ButtonType_A)
                {
                    // Icons are 80 pixels square at y 510; a single icon at x 600 is centred on
                    // 640, the middle of the 1280-wide screen.
                    Rectangle rectangle1 = new Rectangle(600, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonA, rectangle1, new Color(255, 255, 255, 255));

                }
                if (type == Button.ButtonType_B)
                {
                    Rectangle rectangle1 = new Rectangle(600, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonB, rectangle1, new Color(255, 255, 255, 255));

                }
                if (type == Button.ButtonType_X)
                {
                    Rectangle rectangle1 = new Rectangle(600, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonX, rectangle1, new Color(255, 255, 255, 255));

                }
                if (type == Button.ButtonType_RGB)
                {
                    // Three icons at 480, 600 and 720 span 480 to 800, again centred on 640.
                    Rectangle rectangle1 = new Rectangle(480, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonB, rectangle1, new Color(255, 255, 255, 255));

                    rectangle1 = new Rectangle(600, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonA, rectangle1, new Color(255, 255, 255, 255));

                    rectangle1 = new Rectangle(720, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonX, rectangle1, new Color(255, 255, 255, 255));
                }
                if (type == Button.ButtonType_RG)
                {
                    // Two icons at 540 and 660 span 540 to 740, centred on 640.
                    Rectangle rectangle1 = new Rectangle(540, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonB, rectangle1, new Color(255, 255, 255, 255));

                    rectangle1 = new Rectangle(660, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonA, rectangle1, new Color(255, 255, 255, 255));
                }
                if (type == Button.ButtonType_RB)
                {
                    Rectangle rectangle1 = new Rectangle(540, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonB, rectangle1, new Color(255, 255, 255, 255));

                    rectangle1 = new Rectangle(660, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonX, rectangle1, new Color(255, 255, 255, 255));
                }
                if (type == Button.ButtonType_GB)
                {
                    Rectangle rectangle1 = new Rectangle(540, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonA, rectangle1, new Color(255, 255, 255, 255));

                    rectangle1 = new Rectangle(660, 510, 80, 80);
                    spriteBatch.Draw(Images.ButtonX, rectangle1, new Color(255, 255, 255, 255));
                }
                if (type == Button.ButtonType_LeftStick)
                {
                    Rectangle rectangle1 = new Rectangle(600, 510, 80, 80);
                    spriteBatch.Draw(Images.LeftStick, rectangle1, new Color(255, 255, 255, 255));

                }
            }

        }
    }
}
