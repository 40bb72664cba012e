/*
 * Builds timed, drawable game objects in two layers. DynamicObject carries previous and next links
 * so instances can be chained, and has an optional countdown that asks G.MainScreen to remove the
 * object when it runs out. AnimatableObject adds a position in physics units, a rotation and a
 * looping animation whose frames advance with elapsed time. It draws the current frame so the
 * texture's centre lands on the scaled position. SetupAnimatable must run before Update or Draw,
 * because anim is null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

using Microsoft.Xna.Framework.Storage;

namespace Cars
{
    public class DynamicObject
    {
        protected DynamicObject next;
        protected DynamicObject previous;
        
        /// <summary>
        /// Seconds left before removal. Any value of zero or below means the object is never
        /// removed by the timer.
        /// </summary>
        protected float lifeSpan;

        public DynamicObject Next { get { return next; } set { next = value; } }
        public DynamicObject Previous { get { return previous; } set { previous = value; } }
        public float LifeSpan { get { return lifeSpan; } set { lifeSpan = value; } }


        public DynamicObject()
        {
            next = null;
            previous = null;
            // The default of -1 disables timed removal.
            lifeSpan = -1.0f;
        }

        public virtual void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Example: a lifeSpan of 0.05 with 60 updates per second (dt about 0.0167) reaches
            // zero or below on the third update, and the object is removed then. After that the
            // value stays at or below zero, so removal is requested only once.
            if (lifeSpan > 0.0f)
            {
                lifeSpan -= dt;
                if (lifeSpan <= 0.0f)
                    G.MainScreen.RemoveDynamicObject(this);
            }
        }

        public virtual void Draw(SpriteBatch batch, int drawoffset)
        {
        }
    }

    public class AnimatableObject : DynamicObject
    {
        protected Vector2 position;
        protected float rotation;
        protected Animation anim;

        protected int currentFrame;
        protected float frameTimeRemaining;

        protected float width;
        protected float height;

        public float Rotation { get { return rotation; } set { rotation = value; } }
        public Vector2 Position { get { return position; } set { position = value; } }

        public AnimatableObject()
            : base()
        {
            position = new Vector2(0.0f, 0.0f);
            rotation = 0.0f;
            currentFrame = 0;
            frameTimeRemaining = 0.0f;
        }

        /// <summary>
        /// Timing starts from frame 0's length. Width and height come from frame 0 only, so every
        /// frame is placed using that size.
        /// </summary>
        public void SetupAnimatable(Animation an)
        {
            anim = an;
            frameTimeRemaining = an.FrameLengths[0];
            width = an.FrameTextures[0].Width;
            height = an.FrameTextures[0].Height;
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            frameTimeRemaining -= dt;
            // The loop lets one long update skip several frames. Example: with frames 0.1 s long
            // and 0.05 s remaining, a dt of 0.25 gives -0.2, then -0.1, then 0.0. The loop
            // advances two frames and stops because 0.0 is not below zero.
            while (frameTimeRemaining < 0.0f)
            {
                currentFrame++;
                if (currentFrame >= anim.NumFrames)
                    currentFrame = 0;
                frameTimeRemaining += anim.FrameLengths[currentFrame];
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The half-size offset is rotated by the same angle that Draw uses. Draw's texture origin
        /// is (0,0), so this shift places the texture's centre on the scaled position. Example: a
        /// 64x32 frame at rotation 0 is shifted by (-32,-16).
        /// </summary>
        public Vector2 GetDrawPosition()
        {
            // drawing is with reference to part bottom left, so take off half of width,height first

            Vector2 ptemp = new Vector2(-0.5f * width, -0.5f * height);
            Matrix r;
            Matrix.CreateRotationZ(rotation, out r);

            ptemp = Vector2.Transform(ptemp, r);

            return position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS + ptemp;
        }


        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            // Only x is shifted, so drawoffset scrolls the scene horizontally.
            Vector2 xoff = new Vector2(drawoffset, 0.0f);
            batch.Draw(anim.FrameTextures[currentFrame], GetDrawPosition() - xoff, null, Color.White, rotation, new Vector2(0.0f, 0.0f), 1.0f, SpriteEffects.None, 0.0f);
        }
    }

}
