/*
 * Loads the fonts, textures and bullet animations the game shares into static fields, so any code
 * can reach them through Images after loading. The framework calls LoadContent during game
 * start-up. Every field stays null until then, and running it again replaces each reference with
 * what the content manager returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cars
{
    public class Images : Game
    {
        /// <summary>
        /// These are static, so one loaded set serves the whole process rather than one per
        /// instance.
        /// </summary>
        public static SpriteFont FontMenu;
        public static SpriteFont FontMenuTitle;
        public static SpriteFont FontHint;

        public static Texture2D NoTitleBackground;
        public static Texture2D TitleBackground;
        public static Texture2D PressStartScreen;
        public static Texture2D HiscoresLocalScreen;
        public static Texture2D HiscoresOnlineScreen;
        public static Texture2D HiscoresTopOnlineScreen;
        public static Texture2D NoHiscoresGold;
        public static Texture2D NoHiscoresBuy;
        public static Texture2D HiscoresWarning;
        public static Texture2D RetryBackground;
        public static Texture2D HintBackground;

        // bounds of medal display
        public static Texture2D MedalPos;

        public static Texture2D LoadingScreen;

        /// <summary>
        /// These come in pairs per menu entry, one image for each visual state.
        /// </summary>
        public static Texture2D ExitUnSel;
        public static Texture2D ExitSel;
        public static Texture2D BuyUnSel;
        public static Texture2D BuySel;
        public static Texture2D RestartUnSel;
        public static Texture2D RestartSel;
        public static Texture2D ContinueUnSel;
        public static Texture2D ContinueSel;

        public static Texture2D BlankBlack;
        public static Texture2D BlankWhite;

        public static Texture2D SpeedBar;

        public static Texture2D MedalGold;
        public static Texture2D MedalSilver;
        public static Texture2D MedalBronze;

        public static Texture2D Locked;
        public static Texture2D LockedBuy;

        /// <summary>
        /// This field is not assigned in LoadContent.
        /// </summary>
        public static Texture2D SelectedImage;

        /// <summary>
        /// Holds one entry per bullet type. The array length is G.GameSettings.NUM_BULLET_TYPES.
        /// </summary>
        public static Animation[] BulletAnims;


        // XBox 360 controller button symbols
        public static Texture2D ButtonA;
        public static Texture2D ButtonB;
        public static Texture2D ButtonX;
        public static Texture2D ButtonY;
        public static Texture2D ButtonStart;
        public static Texture2D LeftStick;

        protected override void LoadContent()
        {
            // The fonts load through this.Content, but every texture below goes through
            // G.TheGame.Content. G.TheGame must therefore be set before LoadContent runs, or those
            // calls throw NullReferenceException.
            FontMenu = this.Content.Load<SpriteFont>("Fonts/mainFont");
            FontMenuTitle = this.Content.Load<SpriteFont>("Fonts/titleFont");
            FontHint = this.Content.Load<SpriteFont>("Fonts/hintFont");

            NoTitleBackground = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsBackground");
            // Both fields ask for the same asset name. ContentManager caches loads by name, so
            // they end up sharing one Texture2D.
            TitleBackground = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsBackground");
            PressStartScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/CarsPressStart");

            ExitUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ExitUnSel");
            ExitSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ExitSel");
            RestartUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/RestartUnSel");
            RestartSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/RestartSel");
            ContinueUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ContinueUnSel");
            ContinueSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/ContinueSel");
            BuyUnSel = G.TheGame.Content.Load<Texture2D>("Frontmenu/BuyUnSel");
            BuySel = G.TheGame.Content.Load<Texture2D>("Frontmenu/BuySel");

            HiscoresLocalScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresLocalScreen");
            HiscoresOnlineScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresOnlineScreen");
            HiscoresTopOnlineScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresTopOnlineScreen");
            NoHiscoresGold = G.TheGame.Content.Load<Texture2D>("Frontmenu/NoHiscoresGold");
            NoHiscoresBuy = G.TheGame.Content.Load<Texture2D>("Frontmenu/NoHiscoresBuy");

            LoadingScreen = G.TheGame.Content.Load<Texture2D>("Frontmenu/LoadingScreen");

            HiscoresWarning = G.TheGame.Content.Load<Texture2D>("Frontmenu/HiscoresWarning");
            BlankBlack = G.TheGame.Content.Load<Texture2D>("Frontmenu/BlankBlack");
            BlankWhite = G.TheGame.Content.Load<Texture2D>("Frontmenu/BlankWhite");


            // HUD overlays come from the Hud folder, while the medal and lock images after them
            // come from Frontmenu.
            MedalPos = G.TheGame.Content.Load<Texture2D>("Hud/MedalPos");
            RetryBackground = G.TheGame.Content.Load<Texture2D>("Hud/RetryBackground");
            HintBackground = G.TheGame.Content.Load<Texture2D>("Hud/HintBackground");
            SpeedBar = G.TheGame.Content.Load<Texture2D>("Hud/SpeedBar");

            MedalGold = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalGold");
            MedalSilver = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalSilver");
            MedalBronze = G.TheGame.Content.Load<Texture2D>("Frontmenu/MedalBronze");
            Locked = G.TheGame.Content.Load<Texture2D>("Frontmenu/Locked");
            LockedBuy = G.TheGame.Content.Load<Texture2D>("Frontmenu/LockedBuy");

            // XBox 360 controller button symbols
            ButtonA = G.TheGame.Content.Load<Texture2D>("HUD/ButtonA");
            ButtonB = G.TheGame.Content.Load<Texture2D>("HUD/ButtonB");
            ButtonX = G.TheGame.Content.Load<Texture2D>("HUD/ButtonX");
            ButtonY = G.TheGame.Content.Load<Texture2D>("HUD/ButtonY");
            ButtonStart = G.TheGame.Content.Load<Texture2D>("HUD/ButtonStart");
            LeftStick = G.TheGame.Content.Load<Texture2D>("HUD/LeftStick");

            // Each slot gets its own Animation object, but all are loaded from the same rocket
            // folder, so every bullet type shows the same frames. The array is rebuilt on each
            // call.
            BulletAnims = new Animation[G.GameSettings.NUM_BULLET_TYPES];
            for (int i = 0; i < G.GameSettings.NUM_BULLET_TYPES; i++)
            {
                string s = "Projectiles/Rocket01/";
                BulletAnims[i] = new Animation();
                BulletAnims[i].LoadAnimationSettings(s);
            }

            // The base call comes last, after every static field has been filled.
            base.LoadContent();
        }
    }
}
