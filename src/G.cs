/*
 * Runs a racing game. One G instance uses static fields to hold the shared services: graphics,
 * content, sound, camera, settings, storage and online score sync. It also owns the screens and
 * routes each Update and Draw to the current one. Initialize rebuilds every screen and is run
 * again to reset the game, and LoadContent relies on those screen objects already existing.
 * SetLevelResult packs levels completed and total time into one integer, adds it to a score list
 * saved in a storage container, and shares it through the sync manager for Live-signed-in players.
 * Storage selection is asynchronous: SelectDevice starts it and Update finishes it before scores
 * are loaded.
 */
#define DEBUG

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;


namespace Cars
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class G : Defines
    {
        //Various members the G class is responsible for maintaining
        protected static ContentManager contentManager = null;
        protected static GraphicsDeviceManager graphics = null;
        protected static SoundManager soundManager = new SoundManager();
        protected static Camera camera = new Camera();

        static public GraphicsDevice Device
        {
            get { return G.graphics.GraphicsDevice; }
        }

        //Online Sync
        static protected OnlineDataSyncManager syncManager = null;
        static protected TopScoreListContainer scores = null;

        //Hints
        static public int TOTAL_HINTS = 13;
        /// <summary>
        /// Per-level best times and medals, indexed by level number; SetLevelResult updates and
        /// saves them, and InitHighScores loads them.
        /// </summary>
        static protected BestTimeInfo bestTimes = new BestTimeInfo();
        /// <summary>
        /// Filled by SetupHints, which writes indices 0 to 12, exactly the thirteen slots
        /// TOTAL_HINTS allocates.
        /// </summary>
        static public Hintinfo[] Hints = new Hintinfo[TOTAL_HINTS];

        public static BestTimeInfo BestTimes
        {
            get { return bestTimes; }
        }

        public static SoundManager SoundManager
        {
            get { return G.soundManager; }
        }
        /// <summary>
        /// Becomes true only through the ControllerIdx setter; InitHighScores starts online sharing
        /// only once it is set, because it looks up the signed-in gamer by that index.
        /// </summary>
        static private bool contIdxSet = false;


        private static GameSettings gameSettings = new GameSettings();

        public static GameSettings GameSettings
        {
            get { return G.gameSettings; }
        }
        public static ContentManager ContentManager
        {
            get { return G.contentManager; }
        }

        public static TopScoreListContainer Scores
        {
            get { return scores; }
        }
        
        public static OnlineDataSyncManager SyncManager
        {
            get { return G.syncManager; }
        }
        
        public static Camera Camera
        {
            get { return G.camera; }
        }

           


        #region Attributes
        public bool bRunLogo;
        public bool bFirstRun;
        IAsyncResult result;
        private static StorageDevice storageDevice;
        private bool waitingForSelect = false;

        public bool bHighscoresRunning;
        /// <summary>
        /// Frame countdown to a deferred save. Update decrements it only while it is positive and
        /// the main screen is not current, saves when it reaches zero, then parks it at -100, the
        /// same idle value the constructor sets.
        /// </summary>
        public int HighscoreSaveTimer;
        public int FinalChallengeLevel;
        public float FinalChallengeTime;

        private static Screen currentScreen;
        private static MainScreen mainScreen;
        private static FrontEndScreen frontScreen;
        private static PressStartScreen startScreen;
        private static HiscoresScreen hiscoresScreen;
        private static LevelSelectScreen levelScreen;
        private SpriteBatch spriteBatch;

        private static PlayerIndex controllerIdx;//Xbox 360 Controller Index
        /// <summary>
        /// Fixed seed 123, so the sequence of values is identical on every run.
        /// </summary>
        public Random GeneralRandom = new Random(123);

        /// <summary>
        /// Checked at the start of each Update, which calls Exit but still runs the rest of that
        /// frame.
        /// </summary>
        public static bool RequestExit = false;



        #endregion

        #region Properties
        public static StorageDevice StorageDevice
        {
            get { return storageDevice; }
            set { storageDevice = value; }
        }
        static public PlayerIndex ControllerIdx
        {
            get { return G.controllerIdx; }
            set 
            { 
                G.controllerIdx = value;
                G.contIdxSet = true;
            } 
        }

        public static Screen CurrentScreen
        {
            get { return currentScreen; }
        }
        public static FrontEndScreen FrontScreen
        {
            get { return frontScreen; }
        }

        public static MainScreen MainScreen
        {
            get { return mainScreen; }
        }
        #endregion
        
        static private G theGame;
        public static G TheGame
        {
            get { return G.theGame; }
            set { G.theGame = value; }
        }
        public G()
        {
            mainScreen = null;//Added for RX ship
            // Registers gamer services so that Gamer.SignedInGamers and Guide can be used by the
            // score, storage and purchase code.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            G.theGame = this;
            bRunLogo = true;

            G.graphics = new GraphicsDeviceManager(this);
            
            // Requests a 1280 by 720 back buffer before the graphics device is created.
            G.graphics.PreferredBackBufferWidth = 1280;
            G.graphics.PreferredBackBufferHeight = 720;

            // This second content manager and the game's own Content share one root, so
            // G.ContentManager.RootDirectory also locates the text setup files read in
            // LoadContent.
            G.contentManager = new ContentManager(this.Services);
            G.contentManager.RootDirectory = "FasterContent";
            base.Content.RootDirectory = "FasterContent";

            
            this.waitingForSelect = false;
            storageDevice = null;
            bHighscoresRunning = false;
            HighscoreSaveTimer = -100;

            this.SetupHints();

            FinalChallengeLevel = 0;
            FinalChallengeTime = 0.0f;//Done when every game starts, incase we go direct to front end from the Ship

            bFirstRun = true;
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        /// 
        public void ClearAll()
        {
            // Resets the game by rebuilding every screen through Initialize, the same path
            // GotoFrontEnd and GotoLevelSelect take.
            this.Initialize();
        }


        protected override void Initialize()
        {
            // Initialize can run many times, so the previous main screen and all content of the
            // game's Content manager are released before new screen objects replace them.
            if (G.mainScreen != null)
            {
                mainScreen.UnLoad();
            }
            G.TheGame.Content.Unload();
            
            G.mainScreen = new MainScreen(this);

            mainScreen.Init();

            G.frontScreen = new FrontEndScreen(this);
            frontScreen.Init();
            G.startScreen = new PressStartScreen(this);
            startScreen.Init();
            G.hiscoresScreen = new HiscoresScreen(this);
            hiscoresScreen.Init();
            G.levelScreen = new LevelSelectScreen(this);
            levelScreen.Init();

            // The sync manager is created and added to Components once only; later resets keep it,
            // so sharing that has already started survives them.
            if (G.syncManager == null)
            {
                G.syncManager = new OnlineDataSyncManager(0, this);
                Components.Add(syncManager);
            }
    
            // Only the first pass runs the logo on the press-start screen; clearing bRunLogo makes
            // every later reset land on the front end.
            if (this.bRunLogo)
            {
                startScreen.RunLogo(false);
                bRunLogo = false;
                G.currentScreen = G.startScreen;
            }
            else
            {
                G.currentScreen = G.frontScreen;
            }
            
            // Runs last, after all screen fields are assigned, since LoadContent dereferences each
            // of them.
            base.Initialize();
        }

        public void SetupHints()
        {
            // Hints 0 to 8 leave Level at its default and 9 to 12 set it to 2. Within each group
            // Dist rises in order, and only some entries set PressTimer.
            Hints[0] = new Hintinfo();
            Hints[0].Text = "Welcome to drive fast think faster. You have 3 cars to play with. A red one, a green one and a blue one. You can switch between them using the coloured buttons.";
            Hints[0].Dist = 0.0f;
            Hints[0].PressTimer = 3.0f;
            Hints[0].Type = Button.ButtonType_VOICE;

            Hints[1] = new Hintinfo();
            Hints[1].Text = "Use the left stick to set the throttle of your car.";
            Hints[1].Dist = 0.3f;
            Hints[1].PressTimer = 0.5f;
            Hints[1].Type = Button.ButtonType_VOICE;


            Hints[2] = new Hintinfo();
            Hints[2].Text = "Only the green car can drive on the green track. Press the green (A) button to switch to the green car.";
            Hints[2].Dist = 1.8f;
            Hints[2].Type = Button.ButtonType_A;

            Hints[3] = new Hintinfo();
            Hints[3].Text = "Press the red (B) button to drive on the red track.";
            Hints[3].Dist = 3.8f;
            Hints[3].Type = Button.ButtonType_B;





            Hints[4] = new Hintinfo();
            Hints[4].Text = "And press the blue (X) button to drive on the blue track.";
            Hints[4].Dist = 5.8f;
            Hints[4].Type = Button.ButtonType_X;

            Hints[5] = new Hintinfo();
            Hints[5].Text = "Press red, green or blue button to choose a track.";
            Hints[5].Dist = 7.8f;
            Hints[5].Type = Button.ButtonType_RGB;

            Hints[6] = new Hintinfo();
            Hints[6].Text = "Sometimes only one way is a good idea. If you get stuck you can always reverse by using the left stick.";
            Hints[6].Dist = 10.0f;
            Hints[6].Type = Button.ButtonType_VOICE;

            

            Hints[7] = new Hintinfo();
            Hints[7].Text = "And sometimes only one way is a bad idea. Press red (B) or blue (X) To avoid the green track";
            Hints[7].Dist = 14.0f;
            Hints[7].Type = Button.ButtonType_VOICE;

            
            Hints[8] = new Hintinfo();
            Hints[8].Text = "Well Thats All You Need To Know About For Now. Good Luck + Fast Driving!";
            Hints[8].PressTimer = 2.0f;
            Hints[8].Dist = 36.0f;
            Hints[8].Type = Button.ButtonType_VOICE;
            
            
            Hints[9] = new Hintinfo();
            Hints[9].Text = "Sometimes the colored tracks run together and the colors mix.";
            Hints[9].PressTimer = 1.0f;
            Hints[9].Level = 2;
            Hints[9].Dist = 0.0f;
            Hints[9].Type = Button.ButtonType_A;

            Hints[10] = new Hintinfo();
            Hints[10].Text = "Press red or blue to drive on the magenta track.";
            Hints[10].Level = 2;
            Hints[10].Dist = 1.8f;
            Hints[10].Type = Button.ButtonType_RB;

            Hints[11] = new Hintinfo();
            Hints[11].Text = "Press blue or green to drive on the cyan track.";
            Hints[11].Level = 2;
            Hints[11].Dist = 3.8f;
            Hints[11].Type = Button.ButtonType_GB;


            Hints[12] = new Hintinfo();
            Hints[12].Text = "Press red or green to drive on the yellow track.";
            Hints[12].Level = 2;
            Hints[12].Dist = 5.8f;
            Hints[12].Type = Button.ButtonType_RG;
        }

        public void SelectDevice()
        {
            try
            {
                // Opens the storage selector for the chosen controller. If this throws,
                // waitingForSelect stays false and no device is chosen; otherwise Update polls
                // result every frame.
                this.result = StorageDevice.BeginShowSelector(G.ControllerIdx, null, null);
            }
            catch
            {
                return;
            }


            waitingForSelect = true;
        }

        public void StopHighscores(bool bExitgame)
        {
            // Does nothing unless InitHighScores started sharing.
            if (bHighscoresRunning == false)
                return;
            if (bExitgame)
            {
                // When exiting, Exit is handed to the sync manager as a callback, so the game
                // closes only when stop invokes it rather than immediately.
                G.syncManager.stop(new AfterStopDelegate(() => G.TheGame.Exit()), true);
            }
            else
            {
                G.syncManager.stop(null, false);
            }
            bHighscoresRunning = false;

        }

        public void SaveHighscores()
        {
            // Saving is skipped without storage access or a loaded list; otherwise CreateFile
            // replaces the highscores file with the whole list each time.
            if (!PlayerIndexExtensions.CanSaveOrLoadGame()) return;//Always check the isolated storage box
            if (G.scores == null) return;
            StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);

            string filename = Defines.HIGHSCORES_FILE;
            using (Stream stream = container.CreateFile(filename))
            {
                BinaryWriter out_w = new BinaryWriter(stream);
                scores.save(out_w);
                out_w.Close();
            }
            container.Dispose();
        }
        public static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
        {
            // Blocks the calling thread until the container opens, turning the asynchronous open
            // into a synchronous call; callers on the game loop stall for that long.
            IAsyncResult result = storageDevice.BeginOpenContainer(saveGameName, null, null);

            // Wait for the WaitHandle to become signaled.
            result.AsyncWaitHandle.WaitOne();

            StorageContainer container = storageDevice.EndOpenContainer(result);

            // Close the wait handle.
            result.AsyncWaitHandle.Close();
            return container;
        }

        
        public static string TimeToString(float secsF)
        {
            string output = "";
            // Negative times print a placeholder instead of digits.
            if (secsF < 0)
            {
                output += "    ##.## Seconds ";
                return output;
            }

            // Truncates rather than rounds. For 125.5: hundredth is 12550, secs is 125 and remain
            // is 50, and the secs > 99 branch yields "  125.50 Seconds ".
            int hundredth = (int)(secsF * 100);
            int secs = (int)secsF;

            int remain = hundredth - secs * 100;
            if (secs < 0)
                secs = 0;

            // Fewer digits get more leading spaces; nothing is added above 999 seconds.
            if (secs > 999)
                output += secs + "." + remain.ToString("00") + " Seconds ";
            else if (secs > 99)
                output += "  " + secs + "." + remain.ToString("00") + " Seconds ";
            else if (secs > 9)
                output += "    " + secs + "." + remain.ToString("00") + " Seconds ";
            else 
                output += "     " + secs + "." + remain.ToString("00") + " Seconds ";
            return output;
        }

        public static string ScoreLevelsToString(int score)       
        {
            // Returns only the leading part of a packed score, which SetLevelResult sets to the
            // count of levels not yet completed.
            int lev = score / 1000000;
            string output = "" + lev;
            return output;
        }
        

        public static string ScoreToString(int score)
        {
            
            // Reverses SetLevelResult's packing. For score = 1000000 × (NUM_LEVELS − 3) + 12550:
            // lev is NUM_LEVELS − 3, the remainder becomes 125.5 seconds, and lev turns back into
            // 3 completed levels, giving "3 Levels " plus TimeToString(125.5).
            int lev = score / 1000000;
            score -= 1000000 * lev;

            float secsF = score * 0.01f;
            lev = Defines.NUM_LEVELS - lev;
            string output = "" + lev;
            // A count of 1 or less uses the singular word with extra spaces, keeping the text
            // width close to the plural form.
            if (lev > 1)
            {
                output += " Levels ";
            }
            else
            {
                output = "  " + output + "  Level";
            }
            output += TimeToString(secsF);
            return output;
        }

        public void InitHighScores()
        {
            try
            {
                if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                {
                    G.scores = null;
                }
                else
                {
                    bool bCreateNewSaveFile = true;
                    // Loads the saved list if the file exists. Otherwise it starts a new container
                    // with one list, the list AddLifeHighscore writes to as index 0.
                    StorageContainer container = G.OpenContainer(G.StorageDevice, Defines.CONTAINER_NAME);
                    string filename = Defines.HIGHSCORES_FILE;

                    if (container.FileExists(filename))
                    {
                        using (Stream s = container.OpenFile(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            BinaryReader in_file = new BinaryReader(s);

                            G.scores = new TopScoreListContainer(in_file);
                            in_file.Close();
                            bCreateNewSaveFile = false;

                            
                        }
                    }
                    container.Dispose();
                    if (bCreateNewSaveFile)
                    {
                        scores = new TopScoreListContainer(1, Defines.MAX_SCORES_PER_LIST);
                    }
                }


                // Sharing starts only with a known controller index, outside trial mode, with
                // storage access, and for a gamer signed in to Live who is allowed online
                // sessions.
                if (contIdxSet == true)
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[G.ControllerIdx];
                    if (Guide.IsTrialMode == false &&
                        PlayerIndexExtensions.CanSaveOrLoadGame() && gamer != null && gamer.IsSignedInToLive && gamer.Privileges.AllowOnlineSessions)
                    {

                        G.syncManager.start(gamer, G.scores);
                        bHighscoresRunning = true;
                    }
                }



            }
            catch
            {
                // Any failure while loading or starting sync leaves scores null, which disables
                // saving and adding scores; best times are still loaded below.
                G.scores = null;
            }
            bestTimes.Load();
        }
        public static void Write(StreamWriter sw, float write)
        {
            // Invariant culture fixes the decimal separator, so ReadVector2 parses the value the
            // same way on any locale.
            string w = write.ToString(System.Globalization.CultureInfo.InvariantCulture);
            sw.WriteLine(w);
        }
        public static void Write(StreamWriter sw, Vector2 Vec)
        {
            // Writes X, then Y, one per line, the order ReadVector2 expects.
            Write(sw, Vec.X);
            Write(sw, Vec.Y);
        }

        public static Color ReadColor(StreamReader sr)
        {
            // Reads four lines in R, G, B, A order; each must parse as an integer from 0 to 255,
            // or Convert.ToByte throws.
            Color col = new Color();
            string strIn = sr.ReadLine();
            col.R = Convert.ToByte(strIn);
            strIn = sr.ReadLine();
            col.G = Convert.ToByte(strIn);
            strIn = sr.ReadLine();
            col.B = Convert.ToByte(strIn);
            strIn = sr.ReadLine();
            col.A = Convert.ToByte(strIn);
            

            return col;
        }

    

        public static Vector2 ReadVector2(StreamReader sr)
        {
            Vector2 vec = new Vector2();
            string strIn = sr.ReadLine();
            vec.X = (float) Convert.ToDouble(strIn, System.Globalization.CultureInfo.InvariantCulture);
            strIn = sr.ReadLine();
            vec.Y = (float)Convert.ToDouble(strIn, System.Globalization.CultureInfo.InvariantCulture);
            return vec;
        }



        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // The settings and placement text files are read from the content root before any
            // screen loads its assets.
            string pathname = ContentManager.RootDirectory + "/GameSetup/GameSettings.txt"; 
		    gameSettings.LoadGameSettings(pathname);

            string pathname2 =  ContentManager.RootDirectory + "/GameSetup/Placements.txt"; 
		    gameSettings.LoadPlacementInfo(pathname2);
            // Sounds load and background music starts only on the first pass; bFirstRun keeps
            // later passes from restarting the music.
            if (bFirstRun)
            {
                G.soundManager.LoadContent();
                G.soundManager.PlayNextBackground(Defines.MUSIC_VOL);
                bFirstRun = false;
            }
            //Load the title screen first as it needs the logo run and sounds already loaded      
            startScreen.LoadContent();//Need to preload the flag animations etc
            frontScreen.LoadContent();
            hiscoresScreen.LoadContent();
            mainScreen.LoadContent();
            levelScreen.LoadContent();
            base.LoadContent();

            
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        public void GotoFrontEnd(int backFade)
        {
            
            // Rebuilds all screens, then sets the fade on the new front-end screen, which
            // Initialize makes current once the logo has run.
            G.TheGame.Initialize();
            G.frontScreen.backFadeType = backFade;
        }

        public void Purchase(bool bFromFront)
        {
            PlayerIndex index = G.ControllerIdx;
            SignedInGamer gamer = Gamer.SignedInGamers[index];
            if (bFromFront)
            {
                // The reset happens before the checks below, so it takes place even when the
                // marketplace is never shown.
                G.TheGame.GotoFrontEnd(FrontEndScreen.BACK_FADE_TITLE);
            }

            // A missing gamer, a guest, an account without purchase rights or an open Guide all
            // return silently; a failure to open the marketplace is also ignored.
            if (gamer == null)
                return;
            if (gamer.IsGuest)
                return;

            if (gamer.Privileges.AllowPurchaseContent == false)
            {
                return;
            }


            if (Guide.IsVisible)
            {
                return;
            }

            try
            {
                Guide.ShowMarketplace(index);
            }
            catch
            {
            }
        }

        public void AddLifeHighscore(string name, bool network, int score, bool bShare)
        {
            // With no list loaded, nothing is recorded; otherwise the entry goes into list 0 and
            // is saved at once.
            if (scores == null)
                return;

            TopScoreEntry entry = new TopScoreEntry(name, score, bShare);
            scores.addEntry(0, entry, syncManager);
            SaveHighscores();
        }


        public void AddLifeGameHighscore(SignedInGamer g, int score)
        {

            // Entries are marked for sharing only for a signed-in gamer allowed online sessions;
            // with no gamer the name "Guest" is used.
            bool bShare = false;
            if (g != null && g.Privileges.AllowOnlineSessions)
            {
                bShare = true;
            }

            AddLifeHighscore((g == null) ? "Guest" : g.Gamertag, 
                false, score, bShare);
        }

        public bool SetLevelResult(int level, float result, int medal)
        {
            // Keeps the stored time unless it is unset (zero or less) or the new one is not
            // slower, so a tie counts as a new result. With 42.0 stored, a result of 40.0 replaces
            // it, while 43.0 returns false.
            if (bestTimes.Times[level] > 0 && result > bestTimes.Times[level])
                return false;//No result needed

            bestTimes.Times[level] = result;
            bestTimes.Medals[level] = medal;
            bestTimes.Save();

            int numCompleted = bestTimes.GetLevelsCompleted();
            float totalSecs = bestTimes.GetTotalTime();

            totalSecs *= 100;
            // Whole hundredths of the summed best times, truncated.
            int hundredths = (int)totalSecs;

            Int32 score;
            // Fewer remaining levels give a smaller leading part, so the level count orders scores
            // first and total time only orders equal counts.
            int invlevel = Defines.NUM_LEVELS - numCompleted;

            // The 999999 cap (9999.99 seconds) stops time from carrying into the level part. For
            // example, 3 levels done in 125.5 seconds gives 1000000 × (NUM_LEVELS − 3) + 12550.
            if (hundredths > 999999)
                hundredths = 999999;

            score = 1000000 * invlevel + hundredths;

            SignedInGamer g = Gamer.SignedInGamers[G.ControllerIdx];
            AddLifeGameHighscore(g, score);
            return true;//New Result so return true
        }



        public void GotoHiscores()
        {
            G.currentScreen = G.hiscoresScreen;
            // Refreshes the scores right after switching, so the screen shows the current list.
            hiscoresScreen.UpdateScores();
        }

        public void GotoLevelSelect(bool bReset, int selectLevel)
        {
            if (bReset)
            {
                // A reset rebuilds the screens first, so the screen switch and fade set below
                // apply to the new objects.
                G.TheGame.Initialize();
            }
            G.currentScreen = G.levelScreen;
            G.levelScreen.SetSelectFromLevel(selectLevel);
            G.frontScreen.backFadeType = FrontEndScreen.BACK_FADE_BLACK;
        }

        public void StartGame(int level)
        {
            G.currentScreen = G.mainScreen;
            G.frontScreen.backFadeType = FrontEndScreen.BACK_FADE_BLACK;
            // The current screen switches before NewGame, so the next Update and Draw go to the
            // main screen.
            G.mainScreen.NewGame(level);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            if (G.RequestExit)
            {
                base.Exit();
            }
            XInputHelper.Update(this);


            if (bHighscoresRunning)
            {
                // Losing storage access stops sharing without exiting.
                if (!PlayerIndexExtensions.CanSaveOrLoadGame())
                {
                    StopHighscores(false);
                }
                else
                {
                    if (currentScreen != mainScreen)//Don't want to share while in game still
                    {
                        // The countdown advances only while positive; zero or negative values
                        // leave it idle.
                        if (HighscoreSaveTimer > 0)
                        {
                            HighscoreSaveTimer--;
                            if (HighscoreSaveTimer <= 0)
                            {
                                SaveHighscores();
                                HighscoreSaveTimer = -100;
                            }
                        }
                    }
                }
            }

            if (waitingForSelect)
            {
                // While the selector is open, screens and sound are not updated. A chosen device
                // triggers InitHighScores, a cancelled choice just resumes updates, and an
                // exception returns early, skipping base.Update for that frame.
                if (this.result.IsCompleted)
                {
                    waitingForSelect = false;
                    try
                    {
                        storageDevice = StorageDevice.EndShowSelector(this.result);
                    }
                    catch
                    {
                        waitingForSelect = false;
                        return;
                    }
                    if (storageDevice != null)
                    {
                        InitHighScores();
                    }
                }
            }
            else
            {
                currentScreen.Update(gameTime, this);

                soundManager.Update(gameTime);
            }




            base.Update(gameTime);
        }

  
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {

            // Clears to the configured colour, lets the components draw, then draws the current
            // screen on top of them.
            GraphicsDevice.Clear(G.GameSettings.BACKGROUND_CLEAR_COLOUR);
            base.Draw(gameTime);
            

           
            
            currentScreen.Draw(gameTime);

        }
    }
}
