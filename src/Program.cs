#region Using Statements
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Cars
{
    #region Entry Point
    static class Program
    {
        static void Main(string[] args)
        {
#if !DEBUG
            try
            {
#endif
                using (G game = new G())
                {
                    G.TheGame = game;
                    game.Run();
                }
#if !DEBUG
            }
            catch (Exception e)
            {
                using (CrashDebugGame game = new CrashDebugGame(e))
                {
                    game.Run();
                }
            }
#endif
        }
    }
    #endregion
}
