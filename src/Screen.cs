/*
 * Abstract base for the game's screens: the constructor builds a SpriteBatch on the game's
 * graphics device, and subclasses override the empty Init, Draw and Update hooks.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Cars
{
    public abstract class Screen : Messenger
    {
        protected Game game;
        protected SpriteBatch batch;

        public SpriteBatch Batch
        {
            get { return batch; }
        }
        public Screen(Game game)
        {
            this.game = game;
            // With a null game no SpriteBatch is created and batch stays null.
            if (game != null)
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService));
                batch = new SpriteBatch(service.GraphicsDevice);
                
           
            }
        }


        virtual public void Init()
        {
        }
        virtual public void LoadRelativityContent()
        {
        }



        public void RenderOnePopup(Popup pop, GameTime time)
        {
            // Gives one popup its own Begin/End pair, so batch must not already be inside a Begin.
            this.batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            pop.Render(batch, time);
            this.batch.End();
        }

        virtual public void Draw(GameTime gameTime)
        {
        }

        virtual public bool Update(GameTime gameTime, Game game)
        {
            return false;
        }

   
    }
}
