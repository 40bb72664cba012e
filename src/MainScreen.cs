using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    // Provides the wrapper of code for a proper mainscreen class.

    // A rather large class.... and the "wrapper" for this... world.
    public class MainScreen : Screen
    {
        // Vital stuff first - the world.
        public World World;
        HUD theHUD = new HUD();
        LevelManager levels = new LevelManager();
        private Car playerCar;

        // switching between colours...
        private DynamicObject dynamicObjectListHead;
        private int currentColorSwitch;
        // Explosions!
        private Animation[] explosionTypes;
        private float goTimer;
        private float startTimer;

        // current retry popup - or null if not.
        RetryPopup retryPop = null;
        HintPopup hintPop = null;
        int thisLevel = 0;
        bool bPaused = false;
        bool bRunHints = true; // if set, run hints.

        float fadeIn = 1.0f;

        public DynamicObject DynamicObjectListHead
        {
            get { return this.dynamicObjectListHead; }
        }

        public Animation[] ExplosionTypes
        {
            get { return this.explosionTypes; }
        }

        public Car PlayerCar
        {
            get { return this.playerCar; }
        }

        // Current run timer.
        public float GoTimer
        {
            get { return this.goTimer; }
        }

        // constructor.
        public MainScreen(Microsoft.Xna.Framework.Game game) : base(game)
        {
            // null out things...
            this.playerCar = null;
            this.currentColorSwitch = 0;
            dynamicObjectListHead = null;
            loopDetectTimer = 0.0f;
            retryPop = null;
            bPaused = false;
            MoveOnNextRender = 0;
            bRunHints = true;
            fadeIn = 1.0f;
            wooIdx = owIdx = goIdx = 0;
            lastSpeed = 0.0f;
            lastSpeedY = 0.0f;
            vibrateTime = -1.0f;
        }

        float lastSpeed; // to detect crash downs
        float lastSpeedY; // to detect crash downs

        public void UnLoad()
        {
            levels.Unload();
        }

        public void LoadExplosions()
        {
            // Load all the explosion types...
            this.explosionTypes = new Animation[G.GameSettings.NUM_EXPLOSION_TYPES];
            for (int i = 0; i < G.GameSettings.NUM_EXPLOSION_TYPES; ++i)
            {
                // Loading.. from Content not a file...
                string path = "Explosions/Type" + i + "/";
                this.explosionTypes[i] = new Animation();
                this.explosionTypes[i].LoadAnimationSettings(path);
            }
        }

        public void LoadContent()
        {
            // Setup the world.
            if (World == null)
            {
                World = new World(new Vector2(0f, G.GameSettings.PHYSICS_GRAVITY));
            }
            else
            {
                World.Clear();
            }
            LoadExplosions();
        }

        //
        // This functionality however - not real handy... (great for DynamicObjectPointerList)
        //
        public void AddDynamicObject(DynamicObject obj)
        {
            obj.Next = dynamicObjectListHead;
            obj.Previous = null;
            dynamicObjectListHead = obj;
            if (obj.Next != null)
            {
                obj.Next.Previous = obj;
            }
        }

        //
        // Handy.. to prevent things getting outside the given movement rect (actually felt a bit imprecise).
        //
        public void RemoveDynamicObject(DynamicObject obj)
        {
            if (dynamicObjectListHead == obj)
            {
                dynamicObjectListHead = obj.Next;
            }
            // hook previous to next.
            if (obj.Next != null)
            {
                obj.Next.Previous = obj.Previous;
            }
            if (obj.Previous != null)
            {
                obj.Previous.Next = obj.Next;
            }
            obj.Previous = null;
            obj.Next = null;
        }

        // Indicates the main menu has been opened again.
        public void Restarted()
        {
            startTimer = 3.0f; // count down again.
            lastSpeed = 0.0f;
            lastSpeedY = 0.0f;
            goTimer = 0.0f; // reset the pretty timer.
            retryPop = null;
            bPaused = false;

            if (G.SoundManager.LowVolumeTime < 0)
            {
                G.SoundManager.RequestVoice(VoiceEnum.Go);
                ++goIdx;
                if (goIdx > 12)
                    goIdx = 0;
            }
            StopParticles();
        }

        //
        // Initiate a new game, based off the given level number.
        //
        public void NewGame(int level)
        {
            levels.LoadLevel(level);
            playerCar = new Car();

            // right now there is but one car, so just load it.
            string carBase = "Cars/Car01/";

            // choose where the car should start - just get the level mark
            playerCar.Setup(new Vector2(80.0f, 18.0f), carBase);
            levels.AddScreensOnPlayerPosition(playerCar.Position.X);
            playerCar.Respawn();
            thisLevel = level;

            // play the next song in the random list.
            G.SoundManager.PlayNextBackground(Defines.MUSIC_VOL);

            fadeIn = 1.0f; // from black
        }

        //
        // Allows retrying after you've crashed (typically).
        // Resets the very car etc.
        public void Retry()
        {
            if (G.TheGame.FinalChallengeLevel > 0) // doing the 'final level' style play...
            {
                this.World.Clear();
                G.TheGame.FinalChallengeTime = 0.0f;
                G.TheGame.FinalChallengeLevel = 3;
                MoveOnNextRender = 3;
                return;
            }
            playerCar.Respawn();
        }

        //
        // Continue -close the pause window... basically called when they push START while
        // a pause window is open.
        //
        public void Continue()
        {
            bPaused = false;
            retryPop = null;
        }

        //
        // Pause the game - and maybe handle stuff...
        public void Pause()
        {
        }
        //
        // Return from paused.
        //
        public void UnPause()
        {
        }

        //
        // Function to handle colour switching - directly maninpulates the car.
        //
        public void UpdateColourSwitching()
        {
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
                {
                    this.currentColorSwitch = 0;
                }
                if (XInputHelper.GamePads[G.ControllerIdx].APressed)
                {
                    this.currentColorSwitch = 1;
                }
                if (XInputHelper.GamePads[G.ControllerIdx].XPressed)
                {
                    this.currentColorSwitch = 2;
                }
            }
            this.playerCar.SetCurrentColourSwitch(this.currentColorSwitch);
        }

        //
        // Update all dynamic objects.
        //
        public void UpdateDynamicObjects(GameTime time)
        {
            // moving it within the pointerlist prevents collisions outside of the game allowed boundaries.
            DynamicObject obj1 = dynamicObjectListHead;
            while (obj1 != null)
            {
                DynamicObject next = obj1.Next;
                obj1.Update(time);
                obj1 = next;
            }
        }

        //
        // Handy func to clean up loose code.
        // Updates the hint popups (and any) for pushes.
        //
        public void UpdateHintPopup(GameTime gameTime)
        {
            if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected())
                return;

            if (hintPop == null)
                return;

            // call for each thumb push...
            hintPop.Update(gameTime);
            hintPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX,
                XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY, false, gameTime);
            if (hintPop == null)
                return;
            hintPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX,
                XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY, true, gameTime);
            if (hintPop == null)
                return;

            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_A, gameTime);
                currentColorSwitch = 1;
                if (hintPop == null)
                    return;
            }
            if (XInputHelper.GamePads[G.ControllerIdx].XPressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_X, gameTime);
                currentColorSwitch = 2;
                if (hintPop == null)
                    return;
            }
            if (XInputHelper.GamePads[G.ControllerIdx].BPressed)
            {
                hintPop.PassButtonPress(Button.ButtonType_B, gameTime);
                currentColorSwitch = 0;
                if (hintPop == null)
                    return;
            }

            this.playerCar.SetCurrentColourSwitch(currentColorSwitch);
        }

        ///
        /// Updates all the joystick "clicks" for the retry dialog.
        /// 
        public void UpdateRetryPopup(GameTime gameTime)
        {
            if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected())
                return;

            if (retryPop == null)
            {
                return;
            }
            retryPop.Update(gameTime);
            retryPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX,
                XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY, false, gameTime);
            retryPop.PassThumbStick(XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX,
                XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY, true, gameTime);
            if (XInputHelper.GamePads[G.ControllerIdx].DownPressed)
            {
                retryPop.PassThumbStick(0.0f, -1, false, gameTime);
            }
            if (XInputHelper.GamePads[G.ControllerIdx].UpPressed)
            {
                retryPop.PassThumbStick(0.0f, +1.0f, false, gameTime);
            }
            if (XInputHelper.GamePads[G.ControllerIdx].APressed)
            {
                retryPop.PassButtonPress(Button.ButtonType_A, gameTime);
            }
        }

        /// <summary>
        /// convert current time to nice printable string
        /// </summary>
        /// <returns></returns>
        public string TimeToString()
        {
            return G.TimeToString(this.goTimer+G.TheGame.FinalChallengeTime);
        }

        public string TimeToStringNoExtra()
        {
            float t = this.goTimer + G.TheGame.FinalChallengeTime;
            string str = "";
            if (t < 0)
               t = 0;
            int wholeSeconds = (int)(t); // whole seconds.
            str += wholeSeconds;
            return str;
        }

        //
        // Stops any level particle effects playing.
        public void StopParticles()
        {
            for (int i=0;i<levels.TheLevel.Layers.Length;i++)
            {
                levels.TheLevel.Layers[i].StopParticles();
            }
        }

        //
        // Start particles for a given part of the level.
        //
        public void StartParticles(bool bHi, int medal)
        {
            string whichOne = "Level Complete";

            if (medal == 1)
                whichOne = "Bronze Medal";
            if (medal == 2)
                whichOne = "Silver Medal";
            if (medal == 3)
                whichOne = "Gold Medal";

            for (int i = 0; i < levels.TheLevel.Layers.Length; i++)
            {
                levels.TheLevel.Layers[i].StartParticles(whichOne);
            }

            // highest is reached...
            if (bHi && levels.TheLevel.Layers.Length > 2)
            {
                levels.TheLevel.Layers[2].StartParticles("New Record!!!!");
            }
            if (bHi)
            {
                G.SoundManager.RequestVoice(VoiceEnum.BestTimeTrophy);
            }
            else
            {
                G.SoundManager.RequestVoice(VoiceEnum.Wohoo5);
            }
        }

        // Finished a level type thing... show time window... and best.
        //
        public void FinishedTrack()
        {
            if (G.TheGame.FinalChallengeLevel > 0)
            {
                if (G.TheGame.FinalChallengeLevel == 7)
                {
                    // special case, show the hi window - and then go back to main menu (which will stop it....)
                    int medal = 3;
                    // process medals here...
                    retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, medal);
                    bool bHi = G.TheGame.SetLevelResult(7, G.TheGame.FinalChallengeTime + goTimer, medal);
                    StartParticles(bHi, medal);
                    return;
                }
                // doing the final challenge levels... so on each level... record time.
                G.MainScreen.World.Clear();
                G.TheGame.FinalChallengeTime += goTimer;
                if (G.TheGame.FinalChallengeLevel == 1)
                    G.TheGame.FinalChallengeLevel = 3;
                else if (G.TheGame.FinalChallengeLevel == 3)
                    G.TheGame.FinalChallengeLevel = 4;
                else if (G.TheGame.FinalChallengeLevel == 4)
                    G.TheGame.FinalChallengeLevel = 5;
                else
                    G.TheGame.FinalChallengeLevel++;
                MoveOnNextRender = 3;
                return;
            }

            int curMedal = 0;
            if (goTimer < levels.TheLevel.MedalTimes[2])
                curMedal = 3;
            else if (goTimer < levels.TheLevel.MedalTimes[1])
                curMedal = 2;
            else if (goTimer < levels.TheLevel.MedalTimes[0])
                curMedal = 1;

            // process medals here...
            retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, curMedal);
            retryPop.CurrentLevel = levels.CurrentLevel;
            bool bHighest = G.TheGame.SetLevelResult(levels.CurrentLevel-1, goTimer, curMedal);
            StartParticles(bHighest, curMedal);
        }

        //
        // Hints are done - kill hint...
        //
        public void HintDone()
        {
            ++G.BestTimes.HintsCompleted; // we've done another hint!
            G.BestTimes.Save();
            this.hintPop = null;
            this.bPaused = false;
        }

        //
        // UPdate any hint popups related to the next hint - if applicable.
        // The level processing.
        // Checks and updates and does whatever is needed.
        public void UpdateHints()
        {
            if (G.BestTimes.HintsCompleted >= G.TOTAL_HINTS)
                return;

            Hintinfo hint = G.Hints[G.BestTimes.HintsCompleted];
            if (hint.Level != thisLevel)
                return;

            if ((hint.Dist * 128) <= this.playerCar.Position.X)
            {
                G.SoundManager.RequestVoice(G.BestTimes.HintsCompleted);
                G.SoundManager.ReduceVolFor(7);
                if (hint.Type == Button.ButtonType_VOICE) // the last one - which really is just the controller diagram thing.
                {
                    HintDone();
                    return;
                }
                this.hintPop = new HintPopup(Images.HintBackground, hint.Type);
                this.hintPop.AddText(hint.Text, 0);
                this.hintPop.PressTimer = hint.PressTimer;
            }
        }

        int wooIdx = 0;
        int owIdx = 0;
        int goIdx = 0;
        int goIdx2 = 0;

        //
        // Player is being told to go (until something changes man)
        //
        public void Loop()
        {
            if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected())
                return;
        }


        float loopDetectTimer = 0.0f;
        float vibrateTime;
        //
        // Checks to see if crashed so we can play sounds - and update
        // other things.
        //
        public void UpdateSounds(float time)
        {
            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
            {
                if (vibrateTime > 0 && this.startTimer<=0)
                {
                    vibrateTime -= time;
                    GamePad.SetVibration(G.ControllerIdx, 0.0f, 1.0f);
                }
                else
                {
                    GamePad.SetVibration(G.ControllerIdx, 0.0f, 0.0f);
                }
            }

            if (loopDetectTimer > 0)
            {
                loopDetectTimer -= time;
            }
            else
            {
                // How to detect a full loop... a combination of angle/speed/height.... we'll see - Is OK.
                if (playerCar.Chasis.Position.Y < 50)
                {
                    if (playerCar.Chasis.Rotation > MathHelper.PiOver2 || playerCar.Chasis.Rotation < -MathHelper.PiOver2)
                    {
                        loopDetectTimer = 2.0f;
                        if (G.SoundManager.LowVolumeTime < 0 && retryPop == null) // don't get in the way of the 'go' clip - althought not much one
                        {
                            if (wooIdx == 0)
                                G.SoundManager.RequestVoice(VoiceEnum.Wohoo2);
                            else if (wooIdx == 1)
                                G.SoundManager.RequestVoice(VoiceEnum.Wohoo4);
                            else 
                                G.SoundManager.RequestVoice(VoiceEnum.Wohoo5);
                            ++wooIdx;
                            if (wooIdx > 2)
                                wooIdx = 0;
                        }
                    }
                }
            }

            // speed... check for bump...- or anything hard-ish
            float xSpeed = this.playerCar.Chasis.LinearVelocity.X;
            if (xSpeed < 0)
                xSpeed = -xSpeed;

            if (xSpeed< (lastSpeed - 50)) // you crashed like into a wall or something
            {
                if (G.SoundManager.LowVolumeTime < 0 && retryPop == null) // don't get in the way of the 'go' clip - althought not much one
                {

                    if (owIdx == 0)
                        G.SoundManager.RequestVoice(VoiceEnum.OW);
                    else
                        G.SoundManager.RequestVoice(VoiceEnum.OW2);
                    ++owIdx;
                    if (owIdx > 1)
                        owIdx = 0;
                }
                vibrateTime = 0.4f; // a good clunk....
            }
            // move up or down quickly - ie land heavy...
            // slams into the ground?
            // SEE - this isn't quite right as getting a strong momentum upwards - but not changing x seems to trigger it
            // - and I can't see the difference between hitting the ground from a jump or this. Hard to quantify this.
            float newY = this.playerCar.Chasis.LinearVelocity.Y;
            if ((newY) < (lastSpeedY - 40))
            {
                vibrateTime = 0.2f; // a good clunk....
            }

            lastSpeedY = newY;

            lastSpeed = xSpeed;
        }

        int MoveOnNextRender = 0;

        //
        // Update pressing everything... display, logic, physics.
        /// Returns true and changes screen if we've hit the end of it!
        public override bool Update(GameTime gameTime, Microsoft.Xna.Framework.Game game)
        {
            ///
            /// This is to do a 'dummy' load of a fresh level - when you've fixed you times and onto the next...
            /// NOTE: does mean we have a one second break...
            if (MoveOnNextRender > 0)
                return false;
            ///

            if (playerCar == null)
            {
                return false;
            }

            // clock it...
            float deltaTime = Math.Min((float)gameTime.ElapsedGameTime.TotalSeconds, 0.0333333333f);

            // engine sounds for now!!!
            UpdateSounds(deltaTime);

            // NOTE - why doesn't the XNA timer have multiples anymore???? (can't find them).
            // actually - I'd like to do this clock stuff myself - but I'm sure whatever would be more standard...
            bool bStarting = false;
            if (startTimer > 0)
                bStarting = true;
            if (retryPop == null && hintPop == null)
            {
                if (bStarting)
                    this.startTimer -= deltaTime;
                else
                    this.goTimer += deltaTime;
            }

            if (fadeIn > 0.0f)
            {
                fadeIn -= 0.5f * deltaTime;
            }

            if (!bPaused)
            {
                World.Step(deltaTime);  // This does all the physics calcs we need and move things around.
            }

            //--------------------------------------
            //
            // Do the stuff to check for sounds to play... retry windows to handle...
            //
            bool bFinished = false;
            // Order important here... and would be nice to move the handling of the popup windows elsewhere
            // but it'll be a bit of code duplication.... left over the top of original...
            if (retryPop != null)
            {
                if (!bPaused) // if this is the first time we've seen it popup... pause the game.
                {
                    bFinished = true; // we don't want them to pop to the end level window while this is on screen
                }
                UpdateRetryPopup(gameTime);
            }
            else if (hintPop != null)
            {
                this.bPaused = true;
                UpdateHintPopup(gameTime);
            }
            else if(XInputHelper.GamePads[G.ControllerIdx].StartPressed)
            {
                // Popup a pause window...NOTE: should show current time here...
                bPaused = true;
                retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0,-1);
            }
            else if (!bStarting || G.BestTimes.HintsCompleted==0)
            {
                // now this one is a check for hints to activate - do not pop up if we've gone back to menus...
                UpdateHints();
            }

            
            if (!bFinished && playerCar.Position.X > levels.FinishPosition)
            {
                FinishedTrack(); // this creates the pop up - no pausing esc.
                bFinished = true; // just in case - we are done for now.
                if (MoveOnNextRender > 0) // are we ready to load the next level.
                    return false;
            }
            if (!bPaused && !bFinished)
            {
                if (!XInputHelper.GamePads[G.ControllerIdx].IsConnected() || Guide.IsVisible) // indicates main guide popup window...
                {
                    bPaused = true;
                    retryPop = new RetryPopup(Images.RetryBackground, TimeToString(), 0, -1);
                }
            }

            // Popup window function - these four steps done this way so we "pass through"
            // button presses (and movements) to the top most popup window.

            if (hintPop != null)
            {
                return false;
            }

            if (bPaused)
            {
                if (XInputHelper.GamePads[G.ControllerIdx].StartPressed)
                {
                    Continue();
                }
                return false;
            }

            //
            // important this... don't let stuff move if we have a retry window open!
            // Inputs to the game...
            if (!bStarting)
            {
                // this is not a feature - this function.
                // main typical function to update.. sequence to it???
                if (G.GameSettings.ENABLE_COLOUR_SWITCHING)
                {
                    UpdateColourSwitching();
                }
                else
                {
                    this.playerCar.ResetWheelCollidesWith();
                }

                playerCar.Update(gameTime, bFinished);
            }
            else
            {
                // reset colours at the start...
                this.currentColorSwitch = 0;
                this.playerCar.SetCurrentColourSwitch(currentColorSwitch);
            }

            // always dump some terrain where we are - to give the illusion of infinite level... (well not actually infinite
            // but as far as you can reasonably run anyway in the jump down time).
            levels.AddScreensOnPlayerPosition(playerCar.Position.X);

            // update a bunch of stuff like particles etc.
            levels.Update(gameTime);

            UpdateDynamicObjects(gameTime);

            return false;
        }


        //
        // Draw all the dynamic objects that might be on screen...
        // offset includes the 1/6 offset for the car actually.
        public void DrawDynamicObjects(SpriteBatch batch, int offset)
        {
            DynamicObject obj = dynamicObjectListHead;
            while (obj != null)
            {
                DynamicObject next = obj.Next;
                obj.Draw(batch, offset);
                obj = next;
            }
        }

        /// Draw the medal positions as greenbaloons...
        public void DrawMedalPos(SpriteBatch batch, int offset)
        {
            if (G.TheGame.FinalChallengeLevel > 0)
                return; // we don't do it for this one - it's a bit different.
            if (levels.TheLevel == null) // you've run off the track.
                return;

            float targetX = levels.FinishPosition + 80f;

            for(int i=0;i<3;i++)
            {
                float offset2 = (goTimer / levels.TheLevel.MedalTimes[i]);
                if (offset2 > 1.0f)
                    offset2 = 1.0f;

                float t = offset2 * targetX-80f;
                float mx = t * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - offset;
                if (mx < -100 || mx > 1280 + 100)
                    continue;
                Vector2 pos = new Vector2(mx,0);
                Color col = Color.Gold;
                if (i == 1)
                    col = Color.Silver;
                else if (i==0)
                    col = new Color(180,105,0);

                batch.Draw(Images.MedalPos, pos, col);
            }

        }

        public void DrawCountdown()
        {
            if (goTimer > 1.0f)
            {
                return;
            }
            Color col = new Color(0, 255, 0,255);
            int thisX = 600;
            string what = "GO!";
            if (startTimer > 2.0f)
            {
                what = "3";
                col = Color.Red;
            }
            else if (startTimer > 1.0f)
            {
                what = "2";
                col = Color.Cyan;
            }
            else if (startTimer > 0.0f)
            {
                col = Color.Magenta;
                what = "1";
            }
            else
            {
                thisX -= 100;
            }
            Vector2 _FontOrigin = new Vector2(0, 0);
            Vector2 cursor = new Vector2(thisX, 200.0f);
            batch.DrawString(Images.FontMenuTitle, what, cursor, col, 0, _FontOrigin, 1, SpriteEffects.None, 0.5f);
        }

        //
        // This is mostly - taking care of the large screen stuff - that we don't want as part
        // of the main game loop...
        public override void Draw(GameTime gameTime)
        {
            if (playerCar == null)
            {
                return;
            }
            Rectangle fade = new Rectangle(0, 0, 1280, 720);

            int baseX = (int)(playerCar.Position.X * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS) - 130;
            // the `130` is to give us some more visible fwd area...
            // This offset has to be the same as the camera that the car is centered on as well (unless out of range).
            levels.Draw(baseX);
            batch.Begin(SpriteSortMode.Deferred,BlendState.NonPremultiplied);
            DrawMedalPos(batch, baseX);
            DrawDynamicObjects(batch, baseX);
            playerCar.Draw(batch, baseX);
            DrawCountdown();
            theHUD.DrawHud(batch, playerCar);
            if (retryPop != null)
            {
                retryPop.Render(batch,gameTime);
            }
            if (hintPop != null)
            {
                hintPop.Render(batch, gameTime);
            }

            // black fade when starting from menu...
            if (fadeIn > 0.0f)
            {
                if (fadeIn > 0.5f)
                {
                    batch.Draw(Images.BlankBlack, fade, new Color(255, 255, 255, 255));
                    float factor = ((fadeIn - 0.5f) / 0.5f);
                    int col = (byte)(255.0f * factor);
                    batch.Draw(Images.LoadingScreen, fade, new Color(255, 255, 255, col));
                }
                else
                {
                    float factor = (fadeIn / 0.5f);
                    int col = (byte)(255.0f * factor);
                    batch.Draw(Images.BlankBlack, fade, new Color(255, 255, 255, col));
                }
            }

            // dumb.. but necessary for now - last level end > new game start,to prevent crash.
            if (MoveOnNextRender > 0)
            {
                batch.Draw(Images.LoadingScreen, fade, new Color(255, 255, 255, 255));
                MoveOnNextRender--;
                if (MoveOnNextRender == 0)
                {
                    G.TheGame.StartGame(G.TheGame.FinalChallengeLevel); // This renders another frame - making the header disappear after time..
                }
            }
            batch.End();
        }
    }
}
