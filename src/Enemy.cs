/*
 * Runs the enemies. Setup builds a gravity-free dynamic body from an EnemyInfo's collision pieces,
 * reads its stats from a per-enemy text file, and hands the rest of that file to a brain chosen by
 * number. On each update the brain steers the body and counts down to its next shot, and
 * projectile hits lower health until the enemy explodes. A null body marks a dead enemy: Update,
 * Draw and HitByProjectile all check it, so death happens once and the object then stays inert.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework.Input;
using System.Globalization;

namespace Cars
{
    public class Enemy : Placement
    {
        private Body physicsBody;
        private EnemyBrain brain;
        private Color enemyColor;
        private Texture2D texture;
        private String directory;
        protected float health;

        public Body PhysicsBody
        {
            set { physicsBody = value; }
            get { return physicsBody; }
        }

        public float Health
        {
            set { health = value; }
            get { return health; }
        }

        public Vector2 Position
        {
            get { return physicsBody.Position; }
        }

        public Enemy()
        {
            enemyColor = Color.White;
            // Default folder, used until Setup replaces it from the EnemyInfo.
            directory = "Enemies/Alien1/";
        }

        public void Setup(EnemyInfo Info, Vector2 pos)
        {
            texture = Info.TEXTURE;
            directory = "Enemies/" + Info.DIRECTORY_NAME + "/";
            String szFilename = G.ContentManager.RootDirectory + "/" + directory;

            // EnemySetup.txt alternates label and value lines: density, friction, restitution,
            // health and brain type, followed by any lines the chosen brain reads.
            String enemysetup = szFilename + "EnemySetup.txt";
            using (StreamReader sr = new StreamReader(enemysetup))
            {
                float density;
                String line = sr.ReadLine();
                line = sr.ReadLine();
                density = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
                // The enemy itself is attached as the body's user data.
                physicsBody = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, Info.COLLISION, density, this);

                physicsBody.BodyType = BodyType.Dynamic;
                // The position is set before the brain loads, because the following brain takes
                // its hover height from it.
                physicsBody.Position = pos; 

                line = sr.ReadLine();
                line = sr.ReadLine();
                physicsBody.Friction = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = sr.ReadLine();
                line = sr.ReadLine();
                physicsBody.Restitution = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                line = sr.ReadLine();
                line = sr.ReadLine();
                health = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

                // Enemies ignore gravity, so all their movement comes from their brain; they sit
                // in category 4 and collide with every category.
                physicsBody.IgnoreGravity = true;
                physicsBody.CollisionCategories = Category.Cat4; 
                physicsBody.CollidesWith = Category.All;

                line = sr.ReadLine();
                line = sr.ReadLine();
                int brainType = Convert.ToInt32(line);
                // Type 0 gets a floating brain and type 1 a following one. Any other number leaves
                // brain null, so the enemy neither steers itself nor shoots.
                switch (brainType)
                {
                    case 0:
                        brain = new EnemyBrainFloat();
                        break;
                    case 1:
                        brain = new EnemyBrainFollow();
                        break;
                }

                if (brain != null)
                {
                    // Owner must be set before Load, which reads the owner's position.
                    brain.Owner = this;
                    brain.Load(Info, sr);
                }

            }
        }

        public void Dead()
        {

            // The explosion is placed before the body is disposed, because its position comes from
            // GetCentrePosition, which reads the body.
            AddExplosion();
            physicsBody.Dispose();
            // A null body marks the enemy dead for Update, Draw and HitByProjectile.
            physicsBody = null;

        }

        public void AddExplosion()
        {
            AnimatableObject anim = new AnimatableObject();

            // Uses the explosion at index 1 of the main screen's list, so that list must hold at
            // least two types.
            anim.SetupAnimatable(G.MainScreen.ExplosionTypes[1]);
            anim.LifeSpan = 3.0f;
            anim.Position = GetCentrePosition();

            G.MainScreen.AddDynamicObject(anim);
        }

        public override void HitByProjectile(Projectile proj)
        {
            health -= proj.HealthPerHit;
            // Death needs health strictly below zero. With 50 health and hits of 25, the enemy
            // survives at 25 and at 0 and dies on the third hit. The body check stops Dead from
            // running twice.
            if (health < 0 && physicsBody != null)
            {
                Dead();
            }
        }

        public Vector2 GetCentrePosition()
        {

            // The body origin is the texture's top-left corner, so the centre is half the texture
            // size in physics units, rotated with the body. Example: a 64 by 32 texture at a scale
            // of 32 gives (1, 0.5), which becomes (-0.5, 1) at a quarter-turn rotation before it
            // is added to the position.
            Vector2 centre = new Vector2(texture.Width * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, 
                                         texture.Height * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            Matrix rotmat;
            Matrix.CreateRotationZ(physicsBody.Rotation, out rotmat);
            centre = Vector2.Transform(centre, rotmat);

            return physicsBody.Position + centre;
        }

        public override void Update(GameTime gameTime, bool bFinished)
        {

            if (physicsBody == null)
                return;

            if (brain != null)
            {
                brain.Update(gameTime);
            }
        }

        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            if (physicsBody == null)
                return;

            Vector2 draw = new Vector2(drawoffset, 0.0f);
            // Converts to pixels and subtracts the horizontal scroll offset.
            Vector2 DrawPosition = physicsBody.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - draw;
            // Skips drawing when the top-left corner is more than 720 pixels left of the screen
            // edge or beyond 2000 pixels on the right.
            if (DrawPosition.X < -720 || DrawPosition.X > (1280 + 720))
            {
                return;
            }
            
            // A zero origin keeps the sprite's top-left on the body origin, so the image rotates
            // about the same point as the collision shape.
            batch.Draw(texture,
                        DrawPosition,
                        null,
                        enemyColor,
                        physicsBody.Rotation,
                        new Vector2(0, 0),
                        1.0f,
                        SpriteEffects.None,
                        0.0f);

        }
    }

    /// <summary>
    /// Base behaviour only shoots. The timer starts at two seconds, and shots fire only at targets
    /// within 100 physics units.
    /// </summary>
    class EnemyBrain
    {
        protected Enemy owner;
        protected float timeBetweenShots;
        protected float shottimer;
        protected float shotrange;

        public Enemy Owner
        {
            set { owner = value; }
            get { return owner; }
        }

        public EnemyBrain()
        {
            owner = null;
            timeBetweenShots = 2.0f;
            shotrange = 100.0f;
            shottimer = timeBetweenShots;

        }

        public virtual void Setup(StreamReader sr, EnemyInfo info)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            UpdateShooting(gameTime);
        }

        /// <summary>
        /// Fires only when the player's centre is in range. Otherwise the timer stays negative and
        /// UpdateShooting retries every frame, so the enemy fires the moment the player comes
        /// within range.
        /// </summary>
        public void Shoot()
        {
            Vector2 target = G.MainScreen.PlayerCar.GetCentrePosition() - owner.GetCentrePosition();
            float dist = target.Length();

            if (dist < shotrange)
            {
                Projectile proj = new Projectile();
                proj.SetupAnimatable(Images.BulletAnims[0]);
                Vector2 dir = target;
                dir.Normalize();
                float bulletspeed = 70f;
                Vector2 velocity = bulletspeed * dir;

                // The enemy's own velocity is added only when it moves toward the target, so
                // bullets from a chasing enemy don't fall behind and bullets from a retreating one
                // are not slowed.
                if (Vector2.Dot(dir, owner.PhysicsBody.LinearVelocity) > 0)
                {
                    velocity += owner.PhysicsBody.LinearVelocity;
                }

                proj.SetupProjectile(owner.GetCentrePosition(), velocity, 
                                     25.0f, 1.0f, Projectile.FLAG_HITPLAYER);
                proj.LifeSpan = 60f;

                G.MainScreen.AddDynamicObject(proj);

                shottimer = timeBetweenShots;
            }

        }

        public virtual void UpdateShooting(GameTime gameTime)
        {
            float deltat = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The timer counts down only while it is non-negative; once below zero it stays there
            // until a shot succeeds and resets it.
            if (shottimer >= 0.0f)
            {
                shottimer -= deltat;
            }
            if (shottimer < 0.0f)
            {
                Shoot();
            }
        }

        public virtual void Load(EnemyInfo Info, StreamReader sr)
        {
        }
    }

    /// <summary>
    /// Holds a fixed height and stays within offsetdist of the player horizontally, using a
    /// spring-like force, a torque that keeps it upright, and damping on every update.
    /// </summary>
    class EnemyBrainFollow : EnemyBrain
    {
        protected float followForce;
        protected float followTorque;
        protected Vector2 currentTargetPos;
        private float height;
        private float offsetdist;
        private bool bForwards;
        private float velocityDamp;
        private float angDamp;
        
        public float FollowForce
        {
            set { followForce = value; }
            get { return followForce; }
        }

        public EnemyBrainFollow()
        {
            bForwards = true;
            velocityDamp = 0.95f;
            angDamp = 0.98f;
            followTorque = 500000f;
        }

        public override void Setup(StreamReader sr, EnemyInfo info)
        {
        }

        public override void Update(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 playerCentre = G.MainScreen.PlayerCar.GetCentrePosition();
            Vector2 myCentre = Owner.GetCentrePosition();
            float diffX = playerCentre.X - myCentre.X;

            // The target keeps the enemy's own X while the player is within offsetdist. Example:
            // with offsetdist 5, enemy X 10 and diffX 12, the target X becomes 10 + 7 = 17.
            Vector2 targetPos = new Vector2(Owner.Position.X, height);
            if (diffX < -offsetdist)
            {
                targetPos.X = targetPos.X + (diffX + offsetdist);
            }
            else if (diffX > offsetdist)
            {
                targetPos.X = targetPos.X + (diffX - offsetdist);
            }

            // The force grows with the distance to the target and is scaled by followForce.
            Vector2 forceToApply = targetPos - Owner.Position;

            Owner.PhysicsBody.ApplyForce(forceToApply * followForce);
            // The torque pushes rotation back toward zero. Each update keeps 95% of linear and 98%
            // of angular velocity, which damps the spring's oscillation.
            Owner.PhysicsBody.ApplyTorque(-followTorque * Owner.PhysicsBody.Rotation);
            Owner.PhysicsBody.LinearVelocity = Owner.PhysicsBody.LinearVelocity * velocityDamp;
            Owner.PhysicsBody.AngularVelocity = Owner.PhysicsBody.AngularVelocity * angDamp;

            // Shooting runs after the movement, through the base update.
            base.Update(gameTime);
        }

        public override void Load(EnemyInfo Info, StreamReader sr)
        {
            String line = sr.ReadLine();
            line = sr.ReadLine();
            followForce = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);

            line = sr.ReadLine();
            line = sr.ReadLine();
            // The torque from the file replaces the constructor default of 500000.
            followTorque = (float)Convert.ToDouble(line, CultureInfo.InvariantCulture);
            // Given in pixels, so 320 at a scale of 32 keeps the enemy 10 units from the player.
            offsetdist = Info.VECTOR_PARAMETER.X * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

            currentTargetPos = Owner.Position;
            // The spawn height becomes the fixed hover height.
            height = Owner.Position.Y;
        }
    }
}
