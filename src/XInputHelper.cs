using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public static class XInputHelper
    {
        private static GamePads gamePads = new GamePads();

        /// <summary>
        /// Gets the <see cref="GamePads"/> data that has been collected up to the current tick.
        /// </summary>
        /// <value>The collection of <see cref="GamePads"/>.</value>
        public static GamePads GamePads { get { return XInputHelper.gamePads; } }

        /// <summary>
        /// Call this method at every tick to gather XInput data.
        /// </summary>
        /// <param name="game">The <see cref="Game"/> instance to use to gather timing data.</param>
        public static void Update(Game game)
        {
            gamePads.Update(game);
        }
    }
}
