/*
 * Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (sign-in and the marketplace), which
 * MonoGame does not serve. One local profile is signed in at every pad: its gamertag is the
 * operating system's user name, it is no guest, it is on LIVE and has both privileges. The Guide
 * is the billing stand-in: it is never visible, it always answers trial (unpaid), and its
 * marketplace buys nothing.
 */
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Cars.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
    }

    public abstract class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return true; } }
        public GamerPrivileges Privileges { get { return privileges; } }
    }

    public class SignedInGamerCollection
    {
        SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                if (gamers[(int)index] == null)
                    gamers[(int)index] = new SignedInGamer(Environment.UserName);
                return gamers[(int)index];
            }
        }
    }

    public static class Guide
    {
        // Only a test may set this, by reflection or through InternalsVisibleTo.
        internal static bool isTrialMode = true;

        public static bool IsTrialMode { get { return isTrialMode; } }
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace stand-in: nothing can be bought here.");
        }
    }
}
