/*
 * Shows the popup used after a level ends or when play is paused. It draws a title, the score text
 * and a vertical list of actions. The finished code selects both the title and the actions: below
 * -1 means failed, -1 means paused, 0 means complete, and 1 to 3 mean bronze, silver or gold.
 * UpdateSelections runs in the constructor and again on every Update. It rebuilds the action lines
 * and maps each action to a list index, using -1 for actions not offered. PassButtonPress ignores
 * input for a short delay, hands it to any nested popup, and on the A button runs the action whose
 * index matches the current selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Cars
{
    public class RetryPopup : SelectionPopup
    {
        ImagePlayer imagePlayer;
        int topheight;
        Texture2D topPic;
        string scoreString;

        /// <summary>
        /// Seconds of input lockout remaining.
        /// </summary>
        float pressTimer;
        int currentLevel;
        /// <summary>
        /// Each index is the list position of its action, or -1 when that action is not offered.
        /// </summary>
        int newIdx;
        int retryIdx;
        int buyIdx;
        int exitIdx;

        /// <summary>
        /// Stores the finished code passed to the constructor.
        /// </summary>
        int finished;
        public int CurrentLevel { get { return currentLevel; } set { currentLevel = value; } }

        public RetryPopup(Texture2D top, string sc, int imPlay, int fin)
        {
            topheight = 230;
            topPic = top;
            scoreString = sc;
            finished = fin;

            title = "";

            UpdateSelections();

            SetCentreAndMargin(350, 210);
            // For the first 0.8 seconds of updates, PassButtonPress returns false without acting.
            pressTimer = 0.8f;
        }

        void UpdateSelections()
        {
            // Example: a failed level (finished -2) in trial mode with buying offered gives Retry,
            // Buy, Exit. That sets retryIdx 0, buyIdx 1, exitIdx 2 and newIdx -1.
            if (finished < -1)// not finished level
            {
                newIdx = -1;
                // Guide.IsTrialMode is the XNA trial-licence flag. Buy is listed only when it is
                // set and ShowBuy also returns true.
                if (Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy())
                {
                    SetNumberOfLines(3);
                    numSelections = 3;
                    lines[0] = "Retry";
                    lines[1] = "Buy";
                    lines[2] = "Exit";

                    retryIdx = 0;
                    buyIdx = 1;
                    exitIdx = 2;
                    return;
                }
                else
                {
                    SetNumberOfLines(2);
                    numSelections = 2;
                    lines[0] = "Retry";
                    lines[1] = "Exit";

                    retryIdx = 0;
                    buyIdx = -1;
                    exitIdx = 1;
                    return;
                }
            }
            else
            {
                if (Guide.IsTrialMode && PlayerIndexExtensions.ShowBuy())
                {
                    SetNumberOfLines(4);
                    numSelections = 4;
                    lines[0] = "New Level";
                    lines[1] = "Retry";
                    lines[2] = "Buy";
                    lines[3] = "Exit";

                    newIdx = 0;
                    retryIdx = 1;
                    buyIdx = 2;
                    exitIdx = 3;
                }
                else
                {
                    SetNumberOfLines(3);
                    numSelections = 3;
                    lines[0] = "New Level";
                    lines[1] = "Retry";
                    lines[2] = "Exit";

                    newIdx = 0;
                    retryIdx = 1;
                    buyIdx = -1;
                    exitIdx = 2;
                }

                // A paused game keeps newIdx 0 but relabels that entry. PassButtonPress then
                // resumes play instead of going to level select.
                if (finished == -1)
                    lines[0] = "Continue";
            }
        }

        public override bool PassButtonPress(int button, GameTime gameTime)
        {
            if (pressTimer > 0.0f)
                return false;

            // An open nested popup takes every button press first.
            if (nextPopup != null)
                return base.PassButtonPress(button, gameTime);
            
            if (numSelections > 0 && button == Button.ButtonType_A)
            {
                // Actions not offered hold -1, so they match only a selection of -1. Each handled
                // action returns false. Anything unhandled falls through to the base class.
                if (currentSelected == retryIdx)
                {
                    G.MainScreen.Retry();
                    return false;
                }
                else if (currentSelected == newIdx)
                {
                    // A negative finished value resumes the paused game. A value of 0 or above
                    // opens level select with currentLevel.
                    if (finished < 0)
                        G.MainScreen.Continue();
                    else
                        G.TheGame.GotoLevelSelect(true, currentLevel);
                    return false;
                }
                else if (currentSelected == exitIdx)
                {
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLACK);
                    return false;
                }
                else if (currentSelected == buyIdx)
                {
                    G.TheGame.Purchase(false);
                    return false;
                }
            }
            return base.PassButtonPress(button, gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // The lines are rebuilt every update, so the Buy entry appears or disappears as the
            // trial state changes. The current selection is left as it is.
            UpdateSelections();

            if(imagePlayer != null)
                imagePlayer.Update(gameTime);

            float et = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The timer can end slightly below zero. Only values above zero block input.
            if (pressTimer > 0.0f)
                pressTimer -= et;

            base.Update(gameTime);
        }

        public override void Render(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The background is stretched over a fixed 1280x720 area.
            Rectangle r = new Rectangle(0, 0, 1280, 720);

            spriteBatch.Draw(topPic, r, new Color(255, 255, 255, 255));

            Vector2 origin = new Vector2(0.0f, 0.0f);
            int ytext = 60;
            int xtext = 500;
            int ypos = 200;

            Vector2 pos = new Vector2(xtext, ypos);
            Color colour = Color.Yellow;

            string s = "Level Complete!";
            // Codes of 0, and any above 3, keep the default "Level Complete!" title in yellow.
            // Bronze uses the RGB colour (180,105,0).
            if (finished == -1)
                s = "    Paused";
            else if (finished == 1)//bronze
            {
                s = "Bronze Medal!";
                colour.R = 180; colour.G = 105; colour.B = 0;
            }
            else if (finished == 2)//silver
            {
                s = "Silver Medal!";
                colour = Color.Silver;
            }
            else if (finished == 3)//gold
            {
                s = "Gold Medal!";
                colour = Color.Gold;
            }
            else if (finished < -1)// not finished level
                s = "Level Failed!";

            spriteBatch.DrawString(Images.FontMenu, s, pos, colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);

            // Rows after the title step 70 px, or 60 when four actions are listed. Action rows
            // step 60 px, or 55 with four. Example with four actions: title 200, score 260, New
            // Level 320, Retry 375, Buy 430, Exit 485.
            pos.Y += 70;
            if(numSelections > 3)
                pos.Y -= 10;

            colour = Color.Cyan;
            spriteBatch.DrawString(Images.FontMenu, scoreString, pos - new Vector2(70, 0), colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);

            pos.Y += 70;
            if (numSelections > 3)
                pos.Y -= 10;

            // An action is drawn only if its index is 0 or more. The selected one gets ">>>" 60 px
            // to its left and " <<<" appended.
            if (newIdx >= 0)
            {
                colour = Color.Green;
                // This reads lines[0] so that a paused game shows "Continue". The other entries
                // use fixed text.
                string ss = lines[0];
                if (currentSelected == newIdx)
                {
                    ss = ss + " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", pos - new Vector2(60, 0), colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, ss, pos, colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                pos.Y += ytext;
                if (numSelections > 3)
                    pos.Y -= 5;
            }

            if (retryIdx >= 0)
            {
                colour = Color.Magenta;
                string ss = "Retry";
                // Retry, Buy and Exit are indented 30 px relative to the first action.
                Vector2 writepos = pos + new Vector2(30,0);
                if (currentSelected == retryIdx)
                {
                    ss = ss + " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", writepos - new Vector2(60, 0), colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, ss, writepos, colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                pos.Y += ytext;
                if (numSelections > 3)
                    pos.Y -= 5;
            }

            if (buyIdx >= 0)
            {
                colour = Color.Blue;
                string ss = "Buy";
                Vector2 writepos = pos + new Vector2(30, 0);
                if (currentSelected == buyIdx)
                {
                    ss = ss + " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", writepos - new Vector2(60, 0), colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, ss, writepos, colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                pos.Y += ytext;
                if (numSelections > 3)
                    pos.Y -= 5;
            }

            // Exit is drawn in every case, since every layout includes it.
            colour = Color.Red;
            {
                string ss = "Exit";
                Vector2 writepos = pos + new Vector2(30, 0);
                if (currentSelected == exitIdx)
                {
                    ss = ss + " <<<";
                    spriteBatch.DrawString(Images.FontMenu, ">>>", writepos - new Vector2(60, 0), colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
                }
                spriteBatch.DrawString(Images.FontMenu, ss, writepos, colour, 0.0f, origin, 1.0f, SpriteEffects.None, 0.5f);
            }

            // The nested popup and the image player are drawn after the base buttons, so they
            // appear on top.
            RenderButtons(spriteBatch, gameTime);

            if (nextPopup != null)
                nextPopup.Render(spriteBatch, gameTime);

            if(imagePlayer != null)
                imagePlayer.Render(spriteBatch, gameTime);
        }
    }
}
