/*
 * The game that Program runs when the real one throws outside DEBUG: it shows the exception's
 * text in its window until Escape or Back is pressed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    public class CrashDebugGame : Game
    {
        Exception exception;
        GraphicsDeviceManager graphics;
        SpriteBatch batch;
        SpriteFont font;

        public CrashDebugGame(Exception exception)
        {
            this.exception = exception;
            // MonoGame queues the crashed game's GL context for deletion on the next frame, but its
            // window and display are gone by then, and deleting it would fault: drop the queue.
            FieldInfo queued = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
            ((List<IntPtr>)queued.GetValue(null)).Clear();
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "FasterContent";
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/mainFont");
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
                Exit();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            batch.Begin();
            batch.DrawString(font, "**** CRASH LOG ****\n" + exception.ToString().Replace("\r", ""), new Vector2(40, 40), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            batch.End();
            base.Draw(gameTime);
        }
    }
}
