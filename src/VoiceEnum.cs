/*
 * Names of the voice clips that MainScreen asks SoundManager.RequestVoice to play.
 */
namespace Cars
{
    public static class VoiceEnum
    {
        public const int Go = SoundManager.VOICE_GO;
        public const int BestTimeTrophy = SoundManager.VOICE_RECORD;
        public const int OW = SoundManager.VOICE_OW1;
        public const int OW2 = SoundManager.VOICE_OW2;
        public const int Wohoo5 = SoundManager.VOICE_WOOHOO;
        public const int Wohoo2 = SoundManager.VOICE_WOO1;
        public const int Wohoo4 = SoundManager.VOICE_YEAHBABY;
    }
}
