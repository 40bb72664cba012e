/*
 * Plays the game's music, sound effects and voice clips, loaded through its own ContentManager
 * rooted at FasterContent. One music instance plays at a time. PlayBackground records a requested
 * track, and CheckBackgroundFade fades the old one down, swaps in the new one and fades it up, or
 * glides the volume toward a ChangeVolume target at 0.4 per second. Voices pass through a
 * three-slot queue with a per-clip cooldown, and at most one starts each second. ReduceVolFor
 * lowers the music for some seconds, and Update restores it. LoadContent must run first, and
 * Update once a frame.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class SoundManager
    {
        //background music indexes start with 1
        public const int NUM_BAC = 4;
        public const int NUM_SFX = 4; 
        public const int SFX_CRASH = 0;
        public const int SFX_LOCKED = 1;
        public const int SFX_GO = 2;
        public const int SFX_TRIAL = 3;
        /// <summary>
        /// Voices 0 to 12 have no named constant and are requested by number.
        /// </summary>
        public const int NUM_VOICES = 23;
        public const int VOICE_GO = 13;
        public const int VOICE_BUY = 14;
        public const int VOICE_WOO1 = 15;
        public const int VOICE_MORELEVELS = 16;
        public const int VOICE_WHISTLE = 17;
        public const int VOICE_YEAHBABY = 18;
        public const int VOICE_OW1 = 19;
        public const int VOICE_OW2 = 20;
        public const int VOICE_WOOHOO = 21;
        public const int VOICE_RECORD = 22;
        /// <summary>
        /// RequestVoice drops requests while three are already waiting.
        /// </summary>
        public const int VOICE_QUEUE_LENGTH = 3;

        private SoundEffect[] background = new SoundEffect[NUM_BAC];
        private SoundEffect[] sfxs = new SoundEffect[NUM_SFX];
        private SoundEffect[] voices = new SoundEffect[NUM_VOICES];
        /// <summary>
        /// The single music instance; it is null until the first PlayBackground and after
        /// ClearBackGround.
        /// </summary>
        SoundEffectInstance playingBackground;
        private ContentManager soundContent;

        /// <summary>
        /// Track numbers start at 1, and 0 means none yet. They differ while a cross-fade to
        /// requestedBackIdx is pending.
        /// </summary>
        private int playingBackIdx;
        private int requestedBackIdx;
        /// <summary>
        /// Seconds left and total length of the current fade; a totalFadeTime of -1 means no fade.
        /// </summary>
        private float currFadetime;
        private float totalFadeTime;
        /// <summary>
        /// requestedVolume becomes playingVolume when the cross-fade swaps tracks; playingVolume is
        /// the level that fades scale from.
        /// </summary>
        private float requestedVolume;
        private float playingVolume;
        /// <summary>
        /// Volume target for the glide; -1 means none.
        /// </summary>
        private float changeVolume;

        /// <summary>
        /// Seconds left on a ReduceVolFor period; callers treat a negative value as not lowered.
        /// </summary>
        private float lowVolumeTime;

        private SoundEffectInstance playingVoice;
        private int voiceQueueLength;
        /// <summary>
        /// voiceQueue[0] is the next clip. voiceDelays holds each clip's cooldown, and voiceTimers
        /// holds its countdown.
        /// </summary>
        private int[] voiceQueue = new int[VOICE_QUEUE_LENGTH];
        private float[] voiceDelays = new float[NUM_VOICES];
        private float[] voiceTimers = new float[NUM_VOICES];
        /// <summary>
        /// Seconds until the queue may start another clip.
        /// </summary>
        private float voiceCountdown;

        public SoundEffect[] Sfxs
        {
            get { return sfxs; }
            set { sfxs = value; }
        }

        public SoundEffectInstance PlayingBackground
        {
            get { return playingBackground; }
        }

        public float LowVolumeTime
        {
            get { return lowVolumeTime; }
        }
        

        public SoundManager()
        {
            voiceQueueLength = 0;
            voiceCountdown = 0;
            playingBackIdx = 0;
            requestedBackIdx = 0;
            currFadetime = -1;
            totalFadeTime = -1;
            playingVolume = 0.6f;
            requestedVolume = 0.6f;
            changeVolume = -1;
            lowVolumeTime = -1;
        }

        public void LoadContent()
        {
            soundContent = new ContentManager(G.TheGame.Services);
            soundContent.RootDirectory = "FasterContent";

            // Track idx is stored at idx - 1, so track 1 is background[0]; tracks 1 and 3 load the
            // same asset.
            background[0] = soundContent.Load<SoundEffect>("Music/TakeItBack");
            background[1] = soundContent.Load<SoundEffect>("Music/FugueState");
            background[2] = soundContent.Load<SoundEffect>("Music/TakeItBack");
            background[3] = soundContent.Load<SoundEffect>("Music/Big3");

            voices[0] = soundContent.Load<SoundEffect>("Voice/welcome");
            voices[1] = soundContent.Load<SoundEffect>("Voice/throttle");
            voices[2] = soundContent.Load<SoundEffect>("Voice/green");
            voices[3] = soundContent.Load<SoundEffect>("Voice/red");
            voices[4] = soundContent.Load<SoundEffect>("Voice/blue");
            voices[5] = soundContent.Load<SoundEffect>("Voice/choose");
            voices[6] = soundContent.Load<SoundEffect>("Voice/reverse");
            voices[7] = soundContent.Load<SoundEffect>("Voice/redblue");
            voices[8] = soundContent.Load<SoundEffect>("Voice/goodluck");
            voices[9] = soundContent.Load<SoundEffect>("Voice/mix");
            voices[10] = soundContent.Load<SoundEffect>("Voice/pink");
            voices[11] = soundContent.Load<SoundEffect>("Voice/cyan");
            voices[12] = soundContent.Load<SoundEffect>("Voice/yellow");
            voices[VOICE_GO] = soundContent.Load<SoundEffect>("Voice/go");

            voices[VOICE_BUY] = soundContent.Load<SoundEffect>("Voice/buy");
            voices[VOICE_WOO1] = soundContent.Load<SoundEffect>("Voice/woo1");
            voices[VOICE_MORELEVELS] = soundContent.Load<SoundEffect>("Voice/morelevels");
            voices[VOICE_WHISTLE] = soundContent.Load<SoundEffect>("Voice/whistle");
            voices[VOICE_YEAHBABY] = soundContent.Load<SoundEffect>("Voice/yeahbaby");
            voices[VOICE_OW1] = soundContent.Load<SoundEffect>("Voice/ow1");
            voices[VOICE_OW2] = soundContent.Load<SoundEffect>("Voice/ow2");
            voices[VOICE_WOOHOO] = soundContent.Load<SoundEffect>("Voice/woohoo");
            voices[VOICE_RECORD] = soundContent.Load<SoundEffect>("Voice/record1");
        }

        /// <summary>
        /// Sets a glide target only when it differs from the present volume. The glide runs in
        /// CheckBackgroundFade, and a target set during a fade is cleared when that fade ends.
        /// </summary>
        public void ChangeVolume(float vol)
        {
            if (playingVolume != vol)
            {
                changeVolume = vol;
            }
        }
        public void PlayNextBackground(float vol)
        {
            // Moves to the next track and wraps past 4 to 2, so track 1 is left out of the cycle:
            // 4 gives 2 and 2 gives 3. With nothing played yet, playingBackIdx 0 gives 1.
            int val = playingBackIdx + 1;
            if (val > SoundManager.NUM_BAC)
            {
                val = 2;
            }
            PlayBackground(val, 2f, vol, true);
        }

        public void PlaySFX(int effect, float vol)
        {
            // effect is an SFX_ index; the clip plays at its own pitch, centred.
            Sfxs[effect].Play(vol, 0, 0);
        }

        /// <summary>
        /// idx runs from 1 to 4. With music already on, the same track only schedules a volume
        /// glide and cancels any fade, while a different track starts a cross-fade of fadetime
        /// seconds. With nothing on, the track starts at once at vol, and only this path uses loop.
        /// </summary>
        public void PlayBackground(int idx, float fadetime, float vol, bool loop)
        {
            if (playingBackground != null)
            {
                if (idx == playingBackIdx)
                {
                    if (playingVolume != vol)
                    {
                        changeVolume = vol;
                    }
                    totalFadeTime = -1f;
                    return;
                }
                totalFadeTime = fadetime;
                currFadetime = fadetime;
                requestedVolume = vol;
                requestedBackIdx = idx;
            }
            else
            {
                playingBackground = background[idx-1].CreateInstance();
                playingBackground.IsLooped = loop;
                
                playingBackground.Volume = vol;
                playingBackground.Play();

                requestedBackIdx = idx;
                playingBackIdx = idx;
                playingVolume = vol;
                totalFadeTime = -1f;
            }
            

        }

        public void PlayIntro(int idx)
        {
        }

        /// <summary>
        /// Once the one-second countdown has run out, starts the queue head at full volume and
        /// stops and disposes the previous clip. A clip longer than a second is therefore cut short
        /// when another is waiting. The remaining entries shift down a slot.
        /// </summary>
        public void CheckVoiceQueue(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (voiceCountdown > 0)
            {
                voiceCountdown -= time;
                return;
            }
            if (voiceQueueLength == 0)
            {
                return;
            }
            if (playingVoice != null)
            {
                playingVoice.Stop();
                playingVoice.Dispose();
            }
            playingVoice = voices[voiceQueue[0]].CreateInstance();
            playingVoice.Volume = 1;
            playingVoice.Play();
            voiceQueueLength--;
            voiceCountdown = 1f;
            for (int i = 0; i < voiceQueueLength; i++)
            {
                voiceQueue[i] = voiceQueue[i + 1];
            }
        }

        /// <summary>
        /// While a different track is requested, the old one fades down linearly: playingVolume 0.6
        /// with a total of 2 and 0.5 s left gives 0.15. When time runs out it starts the new track
        /// looped and nearly silent, sets playingVolume to the requested level, and begins a
        /// fade-up of 2 s for track 1 or 0.5 s for any other track.
        /// </summary>
        public void CheckBackgroundFade(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (requestedBackIdx != playingBackIdx)
            {
                currFadetime -= time;
                if (currFadetime < 0f)
                {
                    playingBackground.Stop();
                    playingBackground = background[requestedBackIdx - 1].CreateInstance();
                    playingBackground.IsLooped = true;
                    playingBackground.Volume = 0.00001f;
                    playingBackground.Play();
                    playingBackIdx = requestedBackIdx;
                    playingVolume = requestedVolume;
                    totalFadeTime = -1f;
                    changeVolume = -1f;
                    if (requestedBackIdx == 1)
                    {
                        totalFadeTime = 2f;
                    }
                    else
                    {
                        totalFadeTime = 0.5f;
                    }
                    currFadetime = totalFadeTime;
                    return;
                }
                float thisVol = playingVolume * currFadetime / totalFadeTime;
                if (thisVol > 1f)
                {
                    thisVol = 1f;
                }
                if (thisVol < 0f)
                {
                    thisVol = 0f;
                }
                playingBackground.Volume = thisVol;
                return;
            }
            else
            {
                // During the fade-up, volume 0.6 with a total of 0.5 and 0.125 s left gives 0.45.
                // At the end the exact volume, clamped to 0..1, is set.
                if (totalFadeTime > 0f)
                {
                    currFadetime -= time;
                    if (currFadetime < 0f)
                    {
                        float val = playingVolume;
                        if (val > 1f)
                        {
                            val = 1f;
                        }
                        if (val < 0f)
                        {
                            val = 0f;
                        }
                        playingBackground.Volume = val;
                        changeVolume = -1f;
                        totalFadeTime = -1f;
                        return;
                    }
                    float thisVol = playingVolume * (totalFadeTime - currFadetime) / totalFadeTime;
                    if (thisVol > 1f)
                    {
                        thisVol = 1f;
                    }
                    if (thisVol < 0f)
                    {
                        thisVol = 0f;
                    }
                    playingBackground.Volume = thisVol;
                    return;
                }
                else
                {
                    // With no fade running, the volume steps 0.4 per second toward changeVolume
                    // and snaps to it when within one step, so going from 0.6 to 0.2 takes about
                    // one second.
                    if (changeVolume >= 0f)
                    {
                        float diff = changeVolume - playingVolume;
                        float change = 0.4f * time;
                        if (diff < change && diff > -change)
                        {
                            playingVolume = changeVolume;
                            changeVolume = -1f;
                        }
                        else
                        {
                            if (diff < 0f)
                            {
                                diff = -change;
                            }
                            else
                            {
                                diff = change;
                            }
                            playingVolume += diff;
                        }
                        float val = playingVolume;
                        if (val > 1f)
                        {
                            val = 1f;
                        }
                        if (val < 0f)
                        {
                            val = 0f;
                        }
                        playingBackground.Volume = val;
                    }
                }
            }
        }

        /// <summary>
        /// After this the next PlayBackground starts its track at once, with no fade.
        /// </summary>
        public void ClearBackGround()
        {
            if (playingBackground != null)
            {
                playingBackground.Stop();
                playingBackground = null;
            }
        }

        /// <summary>
        /// Glides the music to LOW_MUSIC_VOL, and Update glides it back to MUSIC_VOL when the time
        /// runs out. A second call restarts the timer.
        /// </summary>
        public void ReduceVolFor(float seconds)
        {
            ChangeVolume(Defines.LOW_MUSIC_VOL);
            lowVolumeTime = seconds;
        }

        public void Update(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            CheckVoiceQueue(gameTime);
            // Exceptions from the fade or the duck countdown are swallowed, so the voice timers
            // below still tick that frame.
            try
            {
                CheckBackgroundFade(gameTime);
                if (lowVolumeTime > 0f)
                {
                    lowVolumeTime -= time;
                    // The restore happens only when the timer crosses below zero, once per duck.
                    if (lowVolumeTime < 0f)
                    {
                        ChangeVolume(Defines.MUSIC_VOL);
                    }
                }
            }
            catch
            {
            }
            // Each clip's cooldown counts down to just below zero and stops there.
            for (int i = 0; i < NUM_VOICES; i++)
            {
                if (voiceTimers[i] >= 0f)
                {
                    voiceTimers[i] -= time;
                }
            }
        }

        public void RequestVoice(int idx)
        {
            // Queues a clip only if its cooldown has gone negative and a slot is free; otherwise
            // the request is dropped. The timers start at 0, so nothing can be queued before
            // Update's first tick. Queuing restarts the clip's cooldown from voiceDelays.
            if (voiceTimers[idx] < 0f && voiceQueueLength < VOICE_QUEUE_LENGTH)
            {
                voiceQueue[voiceQueueLength] = idx;
                voiceQueueLength++;
                voiceTimers[idx] = voiceDelays[idx];
            }
        }
    }
}
