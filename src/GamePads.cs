/*
 * Holds one GamePadHelper for each of the four controller slots. The indexer turns PlayerIndex
 * into an array position, One to 0 through Four to 3, and Update refreshes all four helpers in
 * that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class GamePads
    {
        GamePadHelper[]  gamePads;        

        public GamePadHelper this[PlayerIndex player] 
        {
            get { return gamePads[(int)player]; }
        }
        public GamePads()
        {
            gamePads = new GamePadHelper[4] {
                                new GamePadHelper(PlayerIndex.One),
                                new GamePadHelper(PlayerIndex.Two),
                                new GamePadHelper(PlayerIndex.Three),
                                new GamePadHelper(PlayerIndex.Four)
                            };
        }

        public void Update(Game game)
        {
            foreach (GamePadHelper gph in gamePads)
            {
                gph.Update(game);
            }
        }
    }
}
