/*
 * Shows one page of seven best-overall-time entries and lets the pad move between pages and cycle
 * the table mode. bLocal, bAroundUser and currentPage decide what is shown: UpdateScores refills
 * from the mode's starting page after A changes the mode, and NewPage refills after paging. Both
 * write the rank and gamertag into text and the score into scoreText row by row, and DrawScores
 * lays these out in two columns. Update fades in and reads input while fadeOutLevel stays at its
 * idle 1000; after B it fades out over one second and then returns to the front end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class HiscoresScreen : Screen
    {
        /// <summary>
        /// Rows per page; every fill writes exactly this many rows and blanks those with no entry,
        /// so rows from an earlier page do not stay on screen.
        /// </summary>
        public const int PAGE_SIZE = 7;
        private TextPopup text;
        private TextPopup scoreText;
        private TextPopup scoreLevelsText;
        public float fadeLevel;
        public float fadeOutLevel;
        public float backgroundfadeLevel;
        /// <summary>
        /// When bLocal is false, bAroundUser chooses between the page holding the user and the top
        /// page of the online table.
        /// </summary>
        protected bool bLocal;
        protected bool bAroundUser;
        /// <summary>
        /// Set for the online table when it has fewer than 5 entries; Draw then lays
        /// HiscoresWarning over the header.
        /// </summary>
        protected bool bShowWarning;
        protected int currentPage;
        protected float swapTimer;

        public HiscoresScreen( Game game)
            : base( game )
        {
            fadeLevel = 0;
            fadeOutLevel = 1000;
            backgroundfadeLevel = 0;
            bAroundUser = true;
            bLocal = true;
            bShowWarning = false;
            currentPage = 0;
        }

        public void LoadContent()
        {
            text = new TextPopup();
            // Both popups get 20 lines, which is more than the 7 a page writes and the 10 the
            // trial branch blanks.
            text.SetNumberOfLines(20);
            scoreText = new TextPopup();
            scoreText.SetNumberOfLines(20);
            text.SetWidth(1000);
            text.SetHeight(600);
            scoreText.SetWidth(1000);
            scoreText.SetHeight(600);
            bLocal = true;
        }
        
        private void UpdateUserInput(GameTime gameTime, Game game)
        {
            float swapY = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY;
            // Down always tries the next page, and NewPage steps back when that page is empty, so
            // paging past the end leaves the last page shown. Up stops at page 0, and the timer is
            // only reset when a move happens.
            if (swapTimer <= 0)
            {
                if (swapY < -0.5f || XInputHelper.GamePads[G.ControllerIdx].DownPressed)
                {
                    currentPage++;
                    NewPage();
                    swapTimer = 0.25f;
                }

                if (swapY > 0.5f || XInputHelper.GamePads[G.ControllerIdx].UpPressed)
                {
                    if (currentPage > 0)
                    {
                        currentPage--;
                        NewPage();
                        swapTimer = 0.25f;
                    }
                }
            }

            if ( XInputHelper.GamePads[G.ControllerIdx].BPressed  )
            {
                // B starts the one-second fade-out that Update handles.
                fadeOutLevel = 1;
                backgroundfadeLevel = 1;
            }

            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                // A cycles through local, online around the user, online top, and back to local.
                if (bLocal)
                {
                    bLocal = false;
                    bAroundUser = true;
                }
                else if (bAroundUser)
                {
                    bAroundUser = false;
                }
                else
                {
                    bLocal = true;
                }

                bool doUpdate = true;

                // In trial mode the online table is not filled: rows 0 to 9 are blanked and Draw
                // shows NoHiscoresBuy. Because bAroundUser is cleared, the next A goes back to
                // local, so trial play toggles between only two modes.
                if (!bLocal && Guide.IsTrialMode)
                {
                    bAroundUser = false;
                    doUpdate = false;
                    for (int i = 0; i < 10; i++)
                    {
                        text.AddText("", i);
                        scoreText.AddText("", i);
                    }
                }
                if (doUpdate)
                {
                    UpdateScores();
                }
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public void NewPage()
        {
            TopScoreEntry[] page = new TopScoreEntry[PAGE_SIZE];
            // Null when no gamer is signed in on this controller, which sends the fill to the full
            // list.
            SignedInGamer us = Gamer.SignedInGamers[G.ControllerIdx];

            if (bLocal && 
                us != null)
            {
                G.Scores.fillPageFromFilteredList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, currentPage, page, us);
            }
            else
            {
                G.Scores.fillPageFromFullList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, currentPage, page);
            }

            // An empty first row means the page is past the end: the increment is undone, the
            // previous rows are kept, and the page is clamped at 0.
            if (page[0] == null)
            {
                currentPage--;

                if (currentPage < 0)
                {
                    currentPage = 0;
                }

                return;
            }

            for (int i = 0; i < PAGE_SIZE; i++)
            {
                if (page[i] != null)
                {
                    string scoreString = page[i].RankAtLastPageFill.ToString() + " : " + page[i].Gamertag;
                    text.AddText(scoreString, i);
                    scoreString = G.ScoreToString(page[i].Score);
                    scoreText.AddText(scoreString, i);
                }
                else
                {
                    text.AddText("", i);
                    scoreText.AddText("", i);
                }
            }
        }

        public void UpdateScores()
        {
            // With no scores object yet, the rows are left as they are.
            if (G.Scores == null)
            {
                return;
            }

            bShowWarning = false;
            SignedInGamer us = Gamer.SignedInGamers[G.ControllerIdx];
            TopScoreEntry[] page = new TopScoreEntry[PAGE_SIZE];

            if (bLocal)
            {
                if (us != null)
                {
                    try
                    {
                        // If finding the user's page in the local list throws, the catch falls
                        // back to the top page.
                        currentPage = G.Scores.fillPageThatContainsGamertagFromFilteredList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, page, us);                        
                    }
                    catch
                    {
                        G.Scores.fillPageFromFullList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, 0, page);
                        currentPage = 0;
                    }
                }
                else
                {
                    G.Scores.fillPageFromFullList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, 0, page);
                    currentPage = 0;
                }
            }
            else
            {
                // The around-user page is used only when the user has an entry in the full list.
                // Otherwise the top page is shown and bAroundUser is cleared, so Draw picks the
                // top-scores header.
                if (bAroundUser && us != null && G.Scores.containsEntryForGamertag((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, us.Gamertag))
                {
                    int personstart = G.Scores.fillPageThatContainsGamertagFromFullList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, page, us.Gamertag);

                    if (personstart == 0)
                    {
                        bAroundUser = false;// if user is on first page, stop displaying as user page
                    }

                    // The returned value becomes currentPage so that later paging continues from
                    // there; 0 means the user's page is the top page.
                    currentPage = personstart;
                }
                else
                {
                    G.Scores.fillPageFromFullList((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME, 0, page);
                    currentPage = 0;
                    bAroundUser = false;// if user has no score, then they are displaying top 5 not top5 around user.
                }

                // if less than 5 people in total, then don't offer to show top5 around user. Cause it is the same as top5 for everyone.
                // and show user a warning about it
                if (G.Scores.getFullListSize((int)FrontEndMenuGame.HighscoreTypes.BEST_OVERALL_TIME) < 5)
                {
                    bShowWarning = true;
                }
            }

            for (int i = 0; i < PAGE_SIZE; i++)
            {
                if (page[i] != null)
                {
                    string scoreString = page[i].RankAtLastPageFill.ToString() + " : " + page[i].Gamertag;
                    text.AddText(scoreString, i);
                    scoreString = G.ScoreToString(page[i].Score);
                    scoreText.AddText(scoreString, i);
                }
                else
                {
                    text.AddText("", i);
                    scoreText.AddText("", i);
                }
            }
        }

        public override bool Update(GameTime gameTime, Game game)
        {
            float timeSinceLast = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (fadeLevel < 1)
            {
                fadeLevel += timeSinceLast;
            }

            // The repeat timer counts down every frame, even while input is not being read.
            if (swapTimer >= 0)
            {
                swapTimer -= timeSinceLast;
            }

            // When the fade-out ends, the screen returns to the front end with a black fade.
            if (fadeOutLevel <= 0)
            {
                G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_BLACK);
                G.FrontScreen.bFromStart = false;
                return false;
            }
            else if (fadeOutLevel < 10 && fadeOutLevel > 0)
            {
                // Falls by one unit per second, from the 1 that B sets down to 0.
                fadeOutLevel -= timeSinceLast;
            }
            else
            {
                XInputHelper.Update(game);
                UpdateUserInput(gameTime, game);

            }

            return false;
        }

        public void DrawScores(SpriteBatch batch)
        {
            Vector2 origin = new Vector2(0, 0);
            int i;
            // Rows start at y 150 and advance by the font line spacing minus 1; names are drawn at
            // x 200 and scores at x 630.
            int y = 150;

            Color[] colors = new Color[6];
            colors[0] = new Color(0,255,0);
            colors[1] = Color.Yellow;
            colors[2] = Color.Red;
            colors[3] = Color.Blue;
            colors[4] = Color.Magenta;
            colors[5] = Color.Cyan;

            // The colour index starts at 1 and cycles through 1 to 5, then 0, so rows read yellow,
            // red, blue, magenta, cyan, green, then yellow again.
            int spos = 1;
            for (i = 0; i < text.NumLines; i++)
            {
                // Rows whose name line is null are skipped without moving y or the colour.
                if (text.Lines[i] != null)
                {
                    Vector2 position = new Vector2(200, y);
                    batch.DrawString(Images.FontMenu, text.Lines[i], position, colors[spos], 0f, origin, 1f, SpriteEffects.None, 0.5f);
                    
                    position = new Vector2(630, y);
                    if (scoreText.Lines[i] != null)
                    {
                        batch.DrawString(Images.FontMenu, scoreText.Lines[i], position, colors[spos], 0f, origin, 1f, SpriteEffects.None, 0.5f);
                    }
                    y += Images.FontMenu.LineSpacing - 1;
                    spos ++;
                    if (spos > 5)
                    {
                        spos = 0;
                    }
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // AlphaByte fades the header image. It is fadeLevel * 255 while fading in, so 0.5
            // gives 127, and fadeOutLevel * 255 once B has set that below 10, with the later test
            // taking over. The score rows are always drawn at full opacity.
            int AlphaByte = 255;
            if (fadeLevel < 1)
            {
                AlphaByte = (byte)(fadeLevel / 1 * 255);
            }

            if (fadeOutLevel < 10)
            {
                AlphaByte = (int)(fadeOutLevel / 1 * 255);
            }

            G.Device.Clear(Color.White);
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Rectangle rect = new Rectangle(0, 0, 1280, 720);
            // An opaque black base, so the faded header images show against black.
            batch.Draw(Images.BlankBlack, rect, new Color(255, 255, 255, 255));

            bool signedIn = false;

            // The online tables need a signed-in gamer who is allowed online sessions; otherwise
            // NoHiscoresGold is shown.
            SignedInGamer us = Gamer.SignedInGamers[G.ControllerIdx];
            if ( us != null )
            if (us.Privileges.AllowOnlineSessions)
            {
                signedIn = true;
            }

            rect = new Rectangle(0, 0, 1280, 720);
            if ( bLocal )
            {
            	batch.Draw(Images.HiscoresLocalScreen, rect, new Color(255, 255, 255, AlphaByte));
                DrawScores(batch);
            }
            else
            {
                // Trial mode is tested first, so a trial player sees NoHiscoresBuy whether or not
                // they are signed in.
                if (Guide.IsTrialMode)
                {
                    batch.Draw(Images.NoHiscoresBuy, rect, new Color(255, 255, 255, AlphaByte));
                }
                else if (!signedIn )
                {
                    batch.Draw(Images.NoHiscoresGold, rect, new Color(255, 255, 255, AlphaByte));
                }
                else
                {
                    if ( bAroundUser )
                    {
                        batch.Draw(Images.HiscoresOnlineScreen, rect, new Color(255, 255, 255, AlphaByte));
                    }
                    else
                    {
                        batch.Draw(Images.HiscoresTopOnlineScreen, rect, new Color(255, 255, 255, AlphaByte));
                    }

                    if (bShowWarning)
                    {
                        batch.Draw(Images.HiscoresWarning, rect, new Color(255, 255, 255, AlphaByte));
                    }

                    DrawScores(batch);
                }
            }

            batch.End();
        }
    }
}
