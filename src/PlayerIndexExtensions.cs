/*
 * Two checks on the player at G.ControllerIdx, each returning false at the first failed condition
 * and true only when all pass. ShowBuy needs the Guide closed and a signed-in, non-guest gamer who
 * is on Live. CanSaveOrLoadGame needs a connected storage device and a signed-in, non-guest gamer,
 * but not Live.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Cars
{
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Check it's OK to show 'buy'
        /// </summary>
        /// <returns></returns>
        public static bool ShowBuy()
        {
            PlayerIndex playerIndex = G.ControllerIdx;

            // Gamer services visible.
            if (Guide.IsVisible)
                return false;

            // There is no gamer signed in.
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];
            // The SignedInGamers indexer yields null when no profile is signed in at that pad
            // slot.
            if (gamer == null)
                return false;

            // It's a guest.
            if (gamer.IsGuest)
                return false;

            // not signed into Live?
            if (!gamer.IsSignedInToLive)
                return false;

            return true;
        }
        /// <summary>
        /// Check it's OK to save/load game
        /// </summary>
        /// <returns></returns>
        public static bool CanSaveOrLoadGame()
        {
            PlayerIndex playerIndex = G.ControllerIdx;

            // Checked before the gamer, so a missing or unplugged device fails first whatever the
            // profile state.
            if (G.StorageDevice == null || !G.StorageDevice.IsConnected)
                return false;

            // There is no gamer signed in.
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];
            if (gamer == null)
                return false;

            // It's a guest.
            if (gamer.IsGuest)
                return false;

            return true;
        }
    }
}
