/*
 * Physics-driven shot with a fixed lifetime. SetupProjectile creates a gravity-free circular
 * dynamic body and hooks up its collision handler. Update then forces the stored velocity onto the
 * body each frame, copies position and heading back, and counts down three seconds. The first
 * collision or the timeout spawns a two-second explosion, and Destroy removes both the body and
 * this object; a null controlBody marks the shot as spent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace Cars
{
    public class Projectile : AnimatableObject
    {
        public const int FLAG_HITPLAYER = 1;
        public const int FLAG_HITENEMY = 2;
        public const int FLAG_HITBULLETS = 4;

        protected Body controlBody;
        protected Vector2 velocity;
        protected float healthPerHit;
        protected float timeremaining;
        protected int projectileFlags;

        public Vector2 Velocity
        {
            get { return velocity;  }
            set { velocity = value; }
        }
        public float HealthPerHit
        {
            get { return healthPerHit; }
            set { healthPerHit = value; }
        }
        public Projectile()
        {
            healthPerHit = 1.0f;
            timeremaining = 3.0f;
        }
        /// <summary>
        /// The null check makes any contact after Destroy do nothing, so one shot reacts only once.
        /// User data that is not a BodyType value is taken as the Placement that was hit. Returning
        /// true keeps the contact.
        /// </summary>
        public bool MyOnCollision(Fixture f1, Fixture f2, Contact contact)
        {
            if (controlBody == null)
                return true;
            AddExplosion();
            Destroy();

            

            Placement p = null;
            if (f1.UserData != null && f1.UserData.GetType() != typeof(BodyType))
                p = (Placement)f1.UserData;
            else if (f2.UserData != null && f2.UserData.GetType() != typeof(BodyType))
                p = (Placement)f2.UserData;

            if (p != null)
                p.HitByProjectile(this);

            return true;
        }
        public void SetupProjectile(Vector2 Pos, Vector2 vel, float radius, float density, int flags)
        {


            float rad = radius * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;
            controlBody = BodyFactory.CreateBody(G.MainScreen.World);

            Fixture f = FixtureFactory.AttachCircle(rad, density, controlBody);
            f.OnCollision += new OnCollisionEventHandler(MyOnCollision);

            controlBody.BodyType = BodyType.Dynamic;
            controlBody.Position = Pos;
            controlBody.IgnoreGravity = true;

            controlBody.CollisionCategories = Category.Cat5;

            // Projectiles are in Cat5 and hit everything by default; each missing flag masks
            // categories out. Example: flags 2 hits Cat4 but not Cat2, Cat3 or other projectiles.
            Category collidesWith = Category.All;
            if ((flags & Projectile.FLAG_HITPLAYER) == 0)
                collidesWith = collidesWith & ~Category.Cat2 & ~Category.Cat3;
            if ((flags & Projectile.FLAG_HITENEMY) == 0)
                collidesWith = collidesWith & ~Category.Cat4;
            if ((flags & Projectile.FLAG_HITBULLETS) == 0)
                collidesWith = collidesWith & ~Category.Cat5;

            controlBody.CollidesWith = collidesWith;
            controlBody.LinearVelocity = vel;
            velocity = vel;
            projectileFlags = flags;

        }
        public void AddExplosion()
        {
            AnimatableObject eo = new AnimatableObject();
            // The explosion appears at the position last copied in Update, not at the contact
            // point.
            eo.Position = position;
            eo.SetupAnimatable(G.MainScreen.ExplosionTypes[0]);
            eo.LifeSpan = 2.0f;
            G.MainScreen.AddDynamicObject(eo);

        }
        public void Destroy()
        {
            if (controlBody != null)
                G.MainScreen.World.RemoveBody(controlBody);
            controlBody = null;
            G.MainScreen.RemoveDynamicObject(this);
                
        }
        public override void Update(GameTime gameTime)
        {
            float ela = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (controlBody != null)
            {
                // Resetting the velocity every frame keeps the shot at a constant speed, whatever
                // the physics step did to it.
                controlBody.LinearVelocity = velocity;
                position = controlBody.Position;

                Vector2 dir = velocity;
                dir.Normalize();
                // Acos gives 0 to pi, so the sign of Y picks the half. Velocity (0,-5) normalizes
                // to (0,-1), fails the dir.Y > 0 test and gets 2pi - pi/2 = 3pi/2.
                if (dir.Y > 0) 
                    controlBody.Rotation = (float)Math.Acos(dir.X);
                else
                    controlBody.Rotation = (float)(2*Math.PI - Math.Acos(dir.X));
                rotation = controlBody.Rotation;
            }
            timeremaining -= ela;
            if (timeremaining < 0)
            {
                // A timed-out shot explodes only while its Y is above 0; otherwise it just
                // disappears.
                if (position.Y > 0)
                    AddExplosion();
                Destroy();

            }
            base.Update(gameTime);
        }
        
    }
}
