/*
 * Collects build switches and tuning values in one class that extends Images, which puts them in
 * the same Game-derived chain as the loaded assets.
 */
using System;

namespace Cars
{
    public class Defines : Images
    {
        /// <summary>
        /// The Boolean switches are const, so they are fixed when compiled. The volumes, counts and
        /// names further down are static fields and can still be reassigned at run time.
        /// </summary>
        public const Boolean DEV_SETUP = false;
        public const Boolean ALLWAYS_RESET_HINTS = false;

        public const Boolean X_RESET_HINTS = true;
        public const Boolean NO_DEATH = false;
        public const Boolean SAVE_COLLISION = false;
        public const Boolean DEV_LOAD = false;

        public const Boolean SOUND_OFF = false;
        public const Boolean VOICE_OFF = false;
        
        public const Boolean FORCE_TRIAL = false;

        public const Boolean TEST_HIGHSCORETABLE = false;

        public const Boolean EXCEPTION_HANDLER_OFF = false;

        public const Boolean CHEAT = false;
        public const Boolean NO_LOCK = false;

        public static float MUSIC_VOL = 1.0F;
        public static float LOW_MUSIC_VOL = 0.2f;

        /// <summary>
        /// These are plain statics rather than const, so any code can overwrite them before they
        /// are read.
        /// </summary>
        public static int MAX_SCORES_PER_LIST = 2000;
        public static string HIGHSCORES_FILE = "CarsHighScores03.sav";
        public static string CONTAINER_NAME = "DriveFastThinkFaster - SavedData";

        public static int NUM_LEVELS = 8;
    }
}
