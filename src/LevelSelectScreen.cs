/*
 * Shows the nine-row level menu, steers it from the chosen gamepad, and starts the picked level
 * after a short fade. Update runs in one of three modes driven by two float fields: a logo
 * slideshow while fadeLevel is above 100, a fade-in while fadeLevel is below 1, and a fade-out
 * once a confirmed pick drops fadeOutLevel from its idle value of 1000 to 1. Input is read only
 * while fadeOutLevel is idle, and when the fade-out reaches zero DoSelection turns the row into a
 * StartGame call. Draw renders the rows with best times and medal or lock icons, then lays a
 * full-screen overlay whose opacity follows both fades. LoadContent must run before Draw paints
 * anything.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Cars
{
    public class LevelSelectScreen : Screen
    {


        /**** member vars ****/

        // these are to designate which background image should be drawn, there are multiple screens that need different background images
        public static int BACK_FADE_LOADING = 0;
        /// <summary>
        /// Draw compares backFadeType against these values to pick the overlay image: the loading
        /// picture, black or white. The constructor starts on black, so the first fade-in uncovers
        /// the menu from black.
        /// </summary>
        public static int BACK_FADE_BLACK = 1;
        public static int BACK_FADE_WHITE = 2;

        /// <summary>
        /// Rows 0 to 7 are levels and row 8 is Exit; moving past either end wraps to the other.
        /// </summary>
        public const int NUM_SELECTIONS = 9;

        private ImagePlayer imagePlayer;
        /// <summary>
        /// Seconds left before the stick or d-pad may move the highlight again; each move sets it
        /// to 0.25, so a held direction steps about four rows a second.
        /// </summary>
        private float swapTimer;

        /// <summary>
        /// Fade-in progress from 0 to 1 at fadeMod per second; a value above 100 means the logo
        /// slideshow owns Update and Draw.
        /// </summary>
        public float fadeLevel;
        /// <summary>
        /// 1000 means idle and accepting input. A pick sets it to 1, Update lowers it by 3 per
        /// second, and at zero or below DoSelection runs.
        /// </summary>
        public float fadeOutLevel;
        public int backFadeType;
        /// <summary>
        /// Highlighted row, 0 to NUM_SELECTIONS - 1.
        /// </summary>
        private int currentSelected;
        private int menuWidth;
        private int menuHeight;
        private int textStartX;
        private int textStartY;
        private int gapBetweenEntries;
        /// <summary>
        /// Draw returns at once until LoadContent sets this.
        /// </summary>
        public bool bLoaded;
        /// <summary>
        /// Multiplier on the fade-in rate; at 1 the fade-in takes one second.
        /// </summary>
        private float fadeMod;

        /**** public methods ****/

        public LevelSelectScreen(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            currentSelected = 0;
            swapTimer = 0;
            bLoaded = false;
            fadeLevel = 0;
            // Any value of 10 or more counts as idle, so Update reads input and Draw shows no
            // fade-out.
            fadeOutLevel = 1000;
            backFadeType = BACK_FADE_BLACK;
            fadeMod = 1;

            // Rows start at (170, 100) and step down by menuHeight + gapBetweenEntries, 60 pixels,
            // so row 8 sits at y 580.
            textStartX = 170;
            textStartY = 100;

            menuHeight = 40;
            menuWidth = 400;
            gapBetweenEntries = 20;
        }

        /// <summary>
        /// Only marks the screen ready; Draw draws nothing before this is called.
        /// </summary>
        public void LoadContent()
        {
            bLoaded = true;
        }


        // the user has selected a button (selected, so far)


        private void DoSelection()
        {
            // Runs from Update once the fade-out has finished. The final-challenge fields are
            // cleared first, so row 7 is the only row that leaves FinalChallengeLevel set.
            G.TheGame.FinalChallengeLevel = 0;
            G.TheGame.FinalChallengeTime = 0;
            // Rows do not map to StartGame in order. Row 1 starts 3, row 2 starts 4 and row 3
            // starts 2. Rows 0, 4, 5 and 6 fall to the default and start row + 1, so row 4 starts
            // 5. Row 7 starts 3 with FinalChallengeLevel 3.
            switch (currentSelected)
            {
                case 1:
                    G.TheGame.StartGame(3);
                    break;
                case 2:
                    G.TheGame.StartGame(4);
                    break;
                case 3:
                    // The first pick of row 3 plays voice 9. HintsCompleted then jumps to 10 and
                    // is saved, so the test fails on later picks, and the music is lowered for 19
                    // seconds.
                    if (G.BestTimes.HintsCompleted < 10)
                    {
                        G.SoundManager.RequestVoice(9);
                        G.BestTimes.HintsCompleted = 10;
                        G.BestTimes.Save();
                        G.SoundManager.ReduceVolFor(19f);
                    }
                    G.TheGame.StartGame(2);
                    break;
                case 7:
                    G.TheGame.FinalChallengeLevel = 3;
                    G.TheGame.StartGame(3);
                    break;
                case 8:
                    // Exit returns to the front end with a black fade and starts no game.
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLACK);
                    break;
                default:
                    G.TheGame.StartGame(currentSelected + 1);
                    break;
            }
        }

        /// <summary>
        /// Picks the row to highlight from a level number. A value above 6 gives row 7, 2 gives row
        /// 4, 3 gives row 2 and 4 gives row 3. Any other value, such as 0, 1, 5 or 6, is used as
        /// the row itself. The result is not clamped, so the caller must pass 0 or more.
        /// </summary>
        public void SetSelectFromLevel(int prevLev)
        {
            
            if (prevLev > 6)
            {
                currentSelected = 7;
            }
            else if (prevLev == 2)
            {
                currentSelected = 4;
            }
            else if (prevLev == 3)
            {
                currentSelected = 2;
            }
            else if (prevLev == 4)
            {
                currentSelected = 3;
            }
            else
            {
                currentSelected = prevLev;
            }
        }

        /// <summary>
        /// Decides whether a row can be played. Exit is never locked, and trial mode locks every
        /// row above 1. Otherwise each row unlocks once the Times entries it checks are not
        /// negative. Row 0 has no condition and is always open.
        /// </summary>
        public bool IsIndexLocked(int idx)
        {
            if (idx == 8)
            {
                return false;
            }
            if (Guide.IsTrialMode)
            {
                if (idx > 1)
                {
                    return true;
                }
            }
            // Rows 1 and 2 need Times[0], and rows 4 and 5 need Times[1]. Row 3 opens when either
            // Times[2] or Times[3] is not negative, and row 6 when either Times[4] or Times[5] is.
            // Row 7 opens only when all of Times[3] to Times[6] are.
            if (idx == 1)
            {
                if (G.BestTimes.Times[0] < 0)
                {
                    return true;
                }
            }
            else if (idx == 2)
            {
                if (G.BestTimes.Times[0] < 0)
                {
                    return true;
                }
            }
            else if (idx == 3)
            {
                if (G.BestTimes.Times[2] < 0 && G.BestTimes.Times[3] < 0)
                {
                    return true;
                }
            }
            else if (idx == 4)
            {
                if (G.BestTimes.Times[1] < 0)
                {
                    return true;
                }
            }
            else if (idx == 5)
            {
                if (G.BestTimes.Times[1] < 0)
                {
                    return true;
                }
            }
            else if (idx == 6)
            {
                if (G.BestTimes.Times[4] < 0 && G.BestTimes.Times[5] < 0)
                {
                    return true;
                }
            }
            else if (idx == 7)
            {
                if (G.BestTimes.Times[3] < 0 || G.BestTimes.Times[5] < 0 || G.BestTimes.Times[4] < 0 || G.BestTimes.Times[6] < 0)
                {
                    return true;
                }
            }

            return false;
        }

        // GET GAMEPADSTATE FROM XINPUTHELPER
        // USED TO GET INPUT IN THE level select SCREEN
        // ALLOWS THE USER TO SELECT A BUTTON
        private void UpdateUserInput(GameTime gameTime, Microsoft.Xna.Framework.Game game)
        {
            // Reads only the pad stored in G.ControllerIdx; while it is unplugged nothing moves
            // and swapTimer does not count down.
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                // select button
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {
                    // A on a locked row never starts anything. In trial mode it plays the buy
                    // voice and opens the purchase flow; in the full game it plays the more-levels
                    // voice.
                    if (IsIndexLocked(currentSelected))
                    {
                        if (Guide.IsTrialMode)
                        {
                            // A negative LowVolumeTime means no ReduceVolFor period is running, so
                            // a prompt is not stacked on another voice. Purchase runs either way.
                            if (G.SoundManager.LowVolumeTime < 0)
                            {
                                G.SoundManager.RequestVoice(SoundManager.VOICE_BUY);
                                G.SoundManager.ReduceVolFor(7f);
                            }
                            G.TheGame.Purchase(false);
                        }
                        else
                        {
                            if (G.SoundManager.LowVolumeTime < 0)
                            {
                                G.SoundManager.RequestVoice(SoundManager.VOICE_MORELEVELS);
                            }
                        }
                    }
                    else
                    {
                        // Starting the fade-out also stops input until DoSelection runs, because
                        // Update reads input only while fadeOutLevel is 10 or more.
                        fadeOutLevel = 1f;
                        switch (currentSelected)
                        {
                            case 8:
                                // Exit fades to black; a level row fades to the loading picture.
                                backFadeType = BACK_FADE_BLACK;
                                break;
                            default:
                                backFadeType = BACK_FADE_LOADING;
                                break;
                        }
                    }
                }
                // B leaves at once, with no fade-out.
                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
                }

                // for scrolling menu items
                float magnitude = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
                // A stick Y beyond half travel or the d-pad steps one row, and a negative Y moves
                // to the next row. Steps wrap: down from row 8 gives row 0, and up from row 0
                // gives row 8.
                if (swapTimer <= 0)
                {
                    if (magnitude < -0.5f || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                    {
                        currentSelected++;
                        if (currentSelected >= NUM_SELECTIONS)
                        {
                            currentSelected = 0;
                        }
                        swapTimer = 0.25f;
                    }
                    else if (magnitude > 0.5f || XInputHelper.GamePads[G.ControllerIdx].UpPressed)
                    {
                        currentSelected--;
                        if (currentSelected < 0)
                        {
                            currentSelected = NUM_SELECTIONS - 1;
                        }
                        swapTimer = 0.25f;
                    }
                }
                else
                {
                    // The countdown runs only on frames where no step was taken, so the next step
                    // comes 0.25 s after this one.
                    float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    swapTimer -= time;
                }
            }
        }

        // button clicked, either selected, returned by the dialogBox, or asked from a GameButton elsewhere
        public override void ButtonClicked(int button, Messenger clicker)
        {
            // An ImageTimer button resets fadeLevel to 0. That takes Update and Draw out of the
            // logo branch, which needs a value above 100, and starts the menu fade-in. Other
            // buttons are ignored.
            switch (button)
            {
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0;
                    break;
            }
        }

        public void RunLogo()
        {
            // Setting fadeLevel above 100 hands Update and Draw to this image player until
            // ButtonClicked resets it.
            imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);

            fadeLevel = 10000;
        }

        /**** overridden methods from the GameState class ****/

        public override void Init()
        {
            base.Init();
        }

        // updates the level select
        public override bool Update(GameTime gameTime, Microsoft.Xna.Framework.Game game)
        {
            // On the first visit HintsCompleted is 0. This queues voice 0, bumps the counter to 1
            // and saves it so later frames skip this step, and lowers the music for 11 seconds.
            if (G.BestTimes.HintsCompleted < 1)
            {
                G.SoundManager.RequestVoice(G.BestTimes.HintsCompleted);
                G.BestTimes.HintsCompleted++;
                G.BestTimes.Save();
                G.SoundManager.ReduceVolFor(11f);
            }
            // During the logo nothing else runs: no fades and no input.
            if (fadeLevel > 100f)
            {
                imagePlayer.Update(gameTime);
                return false;
            }
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // fadeLevel climbs past 1 and then stops changing; at 60 fps with fadeMod 1 that takes
            // about 60 frames.
            if (fadeLevel < 1f)
            {
                fadeLevel += time * fadeMod;
            }
            // Checked before the countdown, so DoSelection runs on the frame after fadeOutLevel
            // first reaches zero or below.
            if (fadeOutLevel <= 0f)
            {
                DoSelection();
                return false;
            }
            // Starting from 1, the fade-out lasts about a third of a second at 3 per second.
            // Values of 10 and up are the idle state, in which input is read instead.
            if (fadeOutLevel < 10f && fadeOutLevel > 0f)
            {
                fadeOutLevel -= time * 3f;
            }
            else
            {
                XInputHelper.Update(game);

                UpdateUserInput(gameTime, game);
            }
            return false; // stop updating this screen
        }

        public override void Draw(GameTime gameTime)
        {
            if (!bLoaded)
            {
                return;
            }
            // alpha is the opacity of the overlay drawn over the menu at the end; 0 means no
            // overlay.
            int alpha = 0;
            if (fadeLevel < 1f)
            {
                // The fade-in uncovers the menu: fadeLevel 0.25 gives (1 - 0.25) * 255, which
                // truncates to 191.
                alpha = (byte)((1f - fadeLevel) / 1f * 255f); // fade in
            }
            if (fadeOutLevel < 1f)
            {
                // The fade-out covers the menu again and takes priority over the fade-in;
                // fadeOutLevel 0.6 gives 102.
                alpha = (int)((1f - fadeOutLevel) / 1f * 255f); // fade out
            }
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The logo takes the whole frame, and the menu and overlay are skipped.
            if (fadeLevel > 100f)
            {
                imagePlayer.Render(batch, gameTime);
                batch.End();
                return;
            }
            Vector2 textPosition;
            Vector2 origin = new Vector2(0, 0);
            int i;

            Rectangle screen = new Rectangle(0, 0, 1280, 720);
            // A black 1280 by 720 fill is drawn first as the menu background.
            batch.Draw(Images.BlankBlack, screen,      // background image
                new Color(255, 255, 255, 255));  // background color

            int lineHeight = menuHeight;
            int startColumn = textStartX;
            int startRow = textStartY;
            int gap = gapBetweenEntries;

            textPosition = new Vector2(startColumn, startRow);
            for (i = 0; i < NUM_SELECTIONS; i++)
            {
                string levStr = "";
                string extraStr = "Basic Training";
                Color drawColor = Color.Cyan;
                // bestTimeIdx picks which Times and Medals entry the row shows. Rows 1, 2 and 3
                // read entries 2, 3 and 1, and every other row reads its own index.
                int bestTimeIdx = i;

                if (i == 1)
                {
                    drawColor = new Color(0, 255, 0, 255);
                    extraStr = "Loops And Jumps";
                    bestTimeIdx = 2;
                }
                if (i == 2)
                {
                    drawColor = Color.Yellow;
                    extraStr = "The Grid";
                    bestTimeIdx = 3;
                }
                if (i == 3)
                {
                    drawColor = Color.Red;
                    extraStr = "Advance Training";
                    bestTimeIdx = 1;
                }
                if (i == 4)
                {
                    drawColor = Color.Blue;
                    extraStr = "Rock Hopping";
                }
                if (i == 5)
                {
                    drawColor = Color.Magenta;
                    extraStr = "The Matrix";
                }
                if (i == 6)
                {
                    drawColor = Color.Cyan;
                    extraStr = "Castle Of Hard";
                }
                if (i == 7)
                {
                    drawColor = new Color(0, 255, 0, 255);
                    extraStr = "Final Challenge";
                }
                if (i == 8)
                {
                    drawColor = Color.Yellow;
                }

                // Exit is drawn alone at x 550 and gets no time or icon.
                if (i == 8) // last line, exit
                {
                    textPosition.X = 550;
                    levStr = "Exit";
                    if (currentSelected == i)
                    {
                        levStr += " <<<";
                    }
                }
                else
                {
                    // levStr is still empty here, so row 1 becomes "Level 2 - Loops And Jumps".
                    levStr += "Level " + (i+1) + " - " + extraStr;
                }
                batch.DrawString(Images.FontMenu, levStr, textPosition, drawColor,
                            0, origin, 1, SpriteEffects.None, 0.5f);

                // draw the pointing arrow
                if (currentSelected == i)
                {
                    // The arrow sits 60 pixels left of the label.
                    batch.DrawString(Images.FontMenu, ">>>", textPosition - new Vector2(60, 0), drawColor,
                        0, origin, 1, SpriteEffects.None, 0.5f);
                }
                // The time column sits at x 780, with the icon 40 pixels to its left at x 740.
                if (i < 8)
                {
                    textPosition.X = 780f;
                    string levTimeStr = G.TimeToString(G.BestTimes.Times[bestTimeIdx]);
                    if (currentSelected == i)
                    {
                        levTimeStr += " <<<";
                    }

                    batch.DrawString(Images.FontMenu, levTimeStr, textPosition, drawColor,
                            0, origin, 1, SpriteEffects.None, 0.5f);

                    // draw medals
                    Vector2 pos = textPosition - new Vector2(40, 0);
                    // Icons are chosen in this order: the trial lock, then the normal lock, then a
                    // medal by Medals value. A value of 1 is bronze, 2 is silver and any higher
                    // value is gold; 0 or less draws nothing.
                    if (Guide.IsTrialMode && i > 1)
                    {
                        batch.Draw(Images.LockedBuy, pos, drawColor);
                    }
                    else if (IsIndexLocked(i))
                    {
                        batch.Draw(Images.Locked, pos, drawColor);
                    }
                    else if (G.BestTimes.Medals[bestTimeIdx] > 0)
                    {
                        if (G.BestTimes.Medals[bestTimeIdx] == 1)
                        {
                            batch.Draw(Images.MedalBronze, pos, Color.White);
                        }
                        else if (G.BestTimes.Medals[bestTimeIdx] == 2)
                        {
                            batch.Draw(Images.MedalSilver, pos, Color.White);
                        }
                        else
                        {
                            batch.Draw(Images.MedalGold, pos, Color.White);
                        }
                    }

                }

                // X is reset because the Exit row and the time column move it; each row then moves
                // down 60 pixels.
                textPosition.X = textStartX;
                textPosition.Y += (lineHeight + gap);
            }
            // The overlay is drawn last so it covers the whole menu, and its image follows
            // backFadeType.
            if (alpha > 0)
            {
                if (backFadeType == BACK_FADE_LOADING)
                {
                    batch.Draw(Images.LoadingScreen, screen,      // background image
                    new Color(255, 255, 255, alpha));  // background color
                }
                else if (backFadeType == BACK_FADE_BLACK)
                {
                    batch.Draw(Images.BlankBlack, screen,      // background image
                    new Color(255, 255, 255, alpha));  // background color

                }
                else if (backFadeType == BACK_FADE_WHITE)
                {
                    batch.Draw(Images.BlankWhite, screen,      // background image
                    new Color(255, 255, 255, alpha));  // background color
                }
            }


            batch.End();
        }
    }
}
