/*
 * Runs the title menu: after an optional logo sequence it fades in over the title background, lets
 * the pad move a highlight among four entries, and on confirm fades to an overlay before acting on
 * the choice. Update and Draw share their state through fadeLevel and fadeOutLevel. A fadeLevel
 * above 100 means the logo player owns the screen, and below 1 means the menu is fading in. A
 * fadeOutLevel of 1000 means input is live, a value between 0 and 10 means a fade-out is running,
 * and 0 or below triggers the selection. LoadContent must run before Draw shows anything, because
 * the layout comes from a setup file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace Cars
{
    public class FrontEndScreen : Screen
    {
        /// <summary>
        /// These pick which full-screen image the fade overlay in Draw uses: the title background,
        /// a black blank or a white blank.
        /// </summary>
        public static int BACK_FADE_TITLE = 0;
        public static int BACK_FADE_BLACK = 1;
        public static int BACK_FADE_WHITE = 2;
        /// <summary>
        /// Entries by index are 0 new game, 1 high scores, 2 buy and 3 exit; DoSelection,
        /// ShouldUseOpt, UpdateUserInput and Draw all rely on this order.
        /// </summary>
        public const int NUM_SELECTIONS = 4;
        
        private Texture2D[] unselectedTextures = new Texture2D[NUM_SELECTIONS];
        private Texture2D[] selectedTextures = new Texture2D[NUM_SELECTIONS];
        private ImagePlayer imagePlayer;

        /// <summary>
        /// Seconds left before the stick or d-pad may move the highlight again; it is set to 0.25
        /// after each move, so a held stick steps about four times a second.
        /// </summary>
        private float swapTimer;
        public float fadeLevel;
        public float fadeOutLevel;
        public int backFadeType;
        private int currentSelected;
        /// <summary>
        /// Layout values read from the menu setup file; Draw uses the trial start and gap in place
        /// of the normal ones when Guide.IsTrialMode is set.
        /// </summary>
        private int menuWidth;
        private int menuHeight;
        private int textStartX;
        private int textStartY;
        private int textStartXtrial;
        private int textStartYtrial;
        private int gapBetweenEntries;
        private int gapBetweenTrial;
        public bool bLoaded = false;
        public bool bFromStart;
        
        bool bTextVersion = true;
        /// <summary>
        /// Rate multiplier for the fade-in in Update; it is set to 0.5 when Exit is confirmed, and
        /// nothing in this class sets it back.
        /// </summary>
        float fadeMod = 1;

        public FrontEndScreen( Game game)
            : base( game )
        {
            currentSelected = 0;
            swapTimer = 0f;
            bLoaded = false;
            fadeLevel = 0;
            // Any value of 10 or more keeps Update in its input branch; 1000 is simply well above
            // that.
            fadeOutLevel = 1000;
            backFadeType = BACK_FADE_BLACK;
            bFromStart = false;
        }

        public void LoadContent()
        {
            string fileName = G.ContentManager.RootDirectory + "/GameSetup/MenuSetup.txt";
            
            LoadSettings(fileName);

            bLoaded = true;
        }

        private void LoadSettings(string fileName)
        {
            // Each value in the setup file follows one label line that is read and discarded,
            // including the first line before the width. Convert.ToInt32 throws FormatException on
            // a non-numeric line and gives 0 for a null line past the end of the file.
            using (StreamReader sr = new StreamReader(fileName))
            {
                string buffer = sr.ReadLine();
                
                // get the menu entry size
                buffer = sr.ReadLine();
                menuWidth = Convert.ToInt32(buffer);
                buffer = sr.ReadLine();
                menuHeight = Convert.ToInt32(buffer);
                
                // get start location
                buffer = sr.ReadLine();
                buffer = sr.ReadLine();
                textStartX = Convert.ToInt32(buffer);
                buffer = sr.ReadLine();
                textStartY = Convert.ToInt32(buffer);

                buffer = sr.ReadLine();
                buffer = sr.ReadLine();
                textStartXtrial = Convert.ToInt32(buffer);
                buffer = sr.ReadLine();
                textStartYtrial = Convert.ToInt32(buffer);

                // get gap between entries
                buffer = sr.ReadLine();
                buffer = sr.ReadLine();
                gapBetweenEntries = Convert.ToInt32(buffer);
                
                buffer = sr.ReadLine();
                buffer = sr.ReadLine();
                gapBetweenTrial = Convert.ToInt32(buffer);
            }
        }

        /// <summary>
        /// Called from Update once the fade-out reaches zero, and it acts on whichever entry was
        /// highlighted when A was pressed; Exit only raises G.RequestExit.
        /// </summary>
        private void DoSelection()
        {
            switch (currentSelected)
            {
                case 0:
                    G.TheGame.GotoLevelSelect(false, 0);
                    break;
                case 1:
                    G.TheGame.GotoHiscores();
                    break;
                case 2:
                    G.TheGame.Purchase( true );
                    break;
                case 3:
                    G.RequestExit = true;
                    break;
            }
        }

        /// <summary>
        /// Only entry 2 (buy) can be hidden: it shows only in trial mode and only when
        /// PlayerIndexExtensions.ShowBuy allows it. Every other index returns true, including -1
        /// and 4 while UpdateUserInput wraps, and that is what stops the skip loops there.
        /// </summary>
        public bool ShouldUseOpt(int i)
        {
            if (i == 2 && Guide.IsTrialMode == false)
            {
                return false;
            }
            if (!PlayerIndexExtensions.ShowBuy() && i == 2)
            {
                return false;
            }
            
            return true;
        }
        private void UpdateUserInput(GameTime gameTime, Game game)
        {
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                // X clears the stored hint progress; Save is skipped when the count is already
                // zero.
                if ( XInputHelper.GamePads[G.ControllerIdx].XPressed )
                {
                    if (G.BestTimes.HintsCompleted > 0)
                    {
                        G.BestTimes.HintsCompleted = 0;
                        G.BestTimes.Save();
                    }
                }
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {
                    // Buy opens the purchase at once without starting a fade-out, so the menu
                    // stays live behind it.
                    if (currentSelected == 2)
                    {
                        G.TheGame.Purchase(true);
                    }
                    else
                    {
                        // This starts the fade-out: Update lowers fadeOutLevel from 1 at three
                        // units per second, so about a third of a second passes before DoSelection
                        // runs.
                        fadeOutLevel = 1;
                        bFromStart = false;

                        if (currentSelected == 0)
                        {
                            backFadeType = BACK_FADE_BLACK;
                        }
                        else if (currentSelected == 1)
                        {
                            backFadeType = BACK_FADE_BLACK;
                        }
                        else if (currentSelected == 2)
                        {
                            backFadeType = BACK_FADE_TITLE;
                        }
                        else if (currentSelected == 3)
                        {
                            G.TheGame.StopHighscores(false);
                            fadeMod = 0.5f;
                            backFadeType = BACK_FADE_BLACK;
                        }
                    }
                }

                // test for menu button
                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    // B asks G.TheGame to reopen the front end with bRunLogo set and the
                    // title-background fade.
                    G.TheGame.bRunLogo = true;
                    bFromStart = false;
                    G.TheGame.StopHighscores(false);
                    G.TheGame.GotoFrontEnd(BACK_FADE_TITLE);
                }

                float swapY = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
                // Movement is read only once the repeat timer has run out; until then the else
                // branch counts it down by the frame time.
                if (swapTimer <= 0)
                {
                    if (swapY < -0.5f || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                    {
                        // Moving down skips the hidden buy entry, wraps past the last entry to 0,
                        // then skips again. For example, with buy hidden, 1 becomes 2, which is
                        // skipped to 3; from 3 the index becomes 4, which ShouldUseOpt accepts,
                        // and it then wraps to 0.
                        currentSelected++;

                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected++;
                        }

                        if (currentSelected >= NUM_SELECTIONS)
                        {
                            currentSelected = 0;
                        }

                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected++;
                        }

                        swapTimer = 0.25f;
                        // Returning here stops an up input in the same frame from undoing the
                        // move.
                        return;
                    }

                    if (swapY > 0.5f || XInputHelper.GamePads[G.ControllerIdx].UpPressed)
                    {
                        // Mirrors the down case: from 0 the index becomes -1, which ShouldUseOpt
                        // accepts, and it wraps to 3; with buy hidden, moving up from 3 gives 2,
                        // which is skipped to 1.
                        currentSelected--;

                        while ( !ShouldUseOpt(currentSelected) )
                        {
                            currentSelected--;
                        }

                        if (currentSelected < 0)
                        {
                            currentSelected = NUM_SELECTIONS - 1;
                        }

                        while (!ShouldUseOpt(currentSelected))
                        {
                            currentSelected--;
                        }

                        swapTimer = 0.25f;
                    }
                }
                else
                {
                    float timeSinceLast = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    swapTimer -= timeSinceLast;
                }
            }
        }

        /// <summary>
        /// The image player's Button.ButtonType_ImageTimer sets fadeLevel to 0. That ends the logo
        /// branch in Update and Draw and restarts the menu fade-in from a full cover.
        /// </summary>
        public override void ButtonClicked(int button, Messenger clicker)
        {
            switch (button)
            {
                case Button.ButtonType_ImageTimer:
                    fadeLevel = 0;
                    break;
                default:
                    break;
            }
        }

        public void RunLogo()
        {
            // Loads the logo image sequence and lifts fadeLevel far above 100, so Update and Draw
            // hand every frame to the image player until ButtonClicked resets fadeLevel.
            this.imagePlayer = new ImagePlayer("FrontMenu/LogoImages", this, 0);
            fadeLevel = 10000;
        }

        public override void Init()
        {
            base.Init();
        }

        public override bool Update(GameTime gameTime, Game game)
        {
            if (fadeLevel > 100)
            {
                imagePlayer.Update(gameTime);
                return false;
            }

            float timeSinceLast = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            // For the fade-in, fadeLevel climbs by fadeMod per second, so with fadeMod at 1 it
            // reaches 1 after one second.
            if (fadeLevel < 1)
            {
                fadeLevel += timeSinceLast * fadeMod;
            }

            // Input is read only while fadeOutLevel is 10 or more, so nothing can change the
            // choice once the fade-out has started.
            if ( fadeOutLevel <= 0)
            {
                DoSelection();
                return false;
            }
            else if (fadeOutLevel < 10 && fadeOutLevel > 0)
            {
                fadeOutLevel -= timeSinceLast * 3;
            }
            else
            {
                XInputHelper.Update(game);
                UpdateUserInput(gameTime, game);
            }


            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!bLoaded)
            {
                return;
            }
            
            // AlphaByte is the overlay's opacity, and 0 means no overlay. During the fade-in it is
            // (1 - fadeLevel) * 255, so a fadeLevel of 0.25 gives 191. The fade-out test comes
            // second and wins, so a fadeOutLevel of 0.4 gives 153.
            int AlphaByte = 0;

            if (fadeLevel < 1)
            {
                AlphaByte = (byte)((1.0f - fadeLevel) / 1.0F * 255);
            }
            
            if (fadeOutLevel < 1 )
            {
                AlphaByte = (int)((1.0f - fadeOutLevel) / 1.0F * 255);
            }

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // While the logo runs only the image player is drawn, and End is called before
            // returning so every Begin has a matching End.
            if (fadeLevel > 100)
            {
                imagePlayer.Render(this.batch, gameTime);
                batch.End();
                return;
            }
            
            Rectangle rect = new Rectangle(0, 0, 1280, 720 );
            batch.Draw(Images.TitleBackground, rect, new Color(255,
                255,
                255,
                255));
            
            int selHeight = menuHeight;
            int selWidth = menuWidth;

            int startX = textStartX;
            int startY = textStartY;

            int gapBetweenSel = gapBetweenEntries;

            if (Guide.IsTrialMode)
            {
                startX = textStartXtrial;
                startY = textStartYtrial;
                gapBetweenSel = gapBetweenTrial;
            }

            // work out where the first will be and get ready to draw subsequent
            // ones on top of it.
            Rectangle selRect = new Rectangle(startX,startY, selWidth, selHeight);

            for (int i = 0; i < NUM_SELECTIONS; i++)
            {
                bool useOpt = ShouldUseOpt(i);
                if (!useOpt && i == 0)
                {
                    selRect.Y = selRect.Y + selHeight;
                }

                if (useOpt)
                {
                    if (bTextVersion)
                    {
                        Vector2 Position = new Vector2(selRect.X, selRect.Y);
                        Vector2 Origin = new Vector2(0,0);
                        Color MyColour;
                        string myString;

                        if (i == 0)
                        {
                            MyColour = new Color(0, 255, 0, 255);
                            myString = "New Game";
                        }
                        else if (i == 1)
                        {
                            MyColour = Color.Yellow;
                            myString = "Highscores";
                        }
                        else if (i == 2)
                        {
                            MyColour = Color.Red;
                            myString = "Buy";
                        }
                        else
                        {
                            MyColour = Color.Blue;
                            myString = "Exit";
                        }

                        // The highlighted entry gets a >>> marker 60 pixels to its left and <<<
                        // after its label.
                        if (currentSelected == i)
                        {
                            myString = myString + " <<<";
                            batch.DrawString(Images.FontMenu, ">>>", Position - new Vector2(60, 0), MyColour, 0f, Origin, 1f, SpriteEffects.None, 0.5f);
                        }
                        batch.DrawString(Images.FontMenu, myString, Position, MyColour, 0f, Origin, 1f, SpriteEffects.None, 0.5f);
                    }
                    else if (currentSelected == i)
                    {
                        batch.Draw(selectedTextures[i], selRect, new Color(255,
                            255,
                            255,
                            255));
                    }
                    else
                    {
                        batch.Draw(unselectedTextures[i], selRect, new Color(255,
                            255,
                            255,
                            255));
                    }
                    // adjust the rectangle for the next one
                    selRect.Y = selRect.Y + selHeight + gapBetweenSel;
                }
                else
                {
                    // If the highlight sits on a hidden entry, such as buy once trial mode has
                    // ended, it moves on to the next index, which is 3 (exit) for buy.
                    if (currentSelected == i )
                    {
                        currentSelected++;
                    }
                }
            }
            
            // The overlay is drawn last so that it covers both the menu and the background at
            // AlphaByte opacity.
            if (AlphaByte > 0)
            {
                if (backFadeType == BACK_FADE_TITLE)
                {
                    batch.Draw(Images.TitleBackground, rect, new Color(255, 255, 255, AlphaByte));
                }
                else if (backFadeType == BACK_FADE_BLACK)
                {
                    batch.Draw(Images.BlankBlack, rect, new Color(255, 255, 255, AlphaByte));
                }
                else if (backFadeType == BACK_FADE_WHITE)
                {
                    batch.Draw(Images.BlankWhite, rect, new Color(255, 255, 255, AlphaByte));
                }
            }
            
            batch.End();
        }
    }
}
