/*
 * A sprite whose place on screen comes from a Farseer body. Setup must be called, or PhysicsBody
 * set, before Position or Draw is used, because both read the body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace Cars
{
    class Physics : Placement
    {
        private Body physicsBody;
        public Body PhysicsBody
        {
            get { return physicsBody; }
            set { physicsBody = value; }
        }
        public Vector2 Position
        {
            get { return physicsBody.Position; }
        }
        private Color physicsColor;
        private Texture2D texture;
        public Physics()
        {
            physicsColor = Color.White;
        }
        public void Setup(PhysicsInfo info, Vector2 pos)
        {
            texture = info.TEXTURE;
            // Builds a dynamic compound-polygon body in the main screen's world from the info's
            // collision shapes and density, with low friction and bounce, that collides with every
            // category.
            physicsBody = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, info.COLLISION, info.DENSITY);
            physicsBody.BodyType = BodyType.Dynamic;
            physicsBody.Position = pos;
            physicsBody.Friction = 0.01f;
            physicsBody.Restitution = 0.1f;
            physicsBody.CollisionCategories = Category.All;
            physicsBody.CollidesWith = Category.All;
        }
        public override void Update(GameTime gameTime, bool bFinished)
        {
        }
        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            Vector2 offsetvec = new Vector2(drawoffset, 0);
            // Converts the body position from physics units to pixels and subtracts the horizontal
            // scroll offset.
            Vector2 dvec = physicsBody.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - offsetvec;
            const int clampOffset = 720;
            // Skips sprites more than 720 px left or right of the 1280 px screen.
            if (dvec.X < (0 - clampOffset) || dvec.X > (1280 + clampOffset))
            {
                return;
            }
            // The origin is (0,0), so the texture rotates about its top-left corner at the body's
            // position.
            batch.Draw(texture, dvec, null, physicsColor, physicsBody.Rotation, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
