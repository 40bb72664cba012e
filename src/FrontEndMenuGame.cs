/*
 * Names the high-score lists; G creates only the first.
 */
namespace Cars
{
    public static class FrontEndMenuGame
    {
        public enum HighscoreTypes
        {
            BEST_OVERALL_TIME = 0
        }
    }
}
