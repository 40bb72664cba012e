/*
 * Makes an enemy's physics body shuttle back and forth between a start point and an end point.
 * Load reads a follow force and a torque from the stream. It takes the start from the owner's
 * current position and the end from that position plus Info.VECTOR_PARAMETER. Each Update moves an
 * interpolation value between 0 and 1 and reverses it at either end. It pulls the body toward the
 * interpolated point with a spring-like force, pushes its rotation back toward zero and damps both
 * velocities. Load must run first: until it does, moveSpeed is zero and the target never leaves
 * startPos.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;

namespace Cars
{
    class EnemyBrainFloat : EnemyBrain
    {

        protected float followForce;
        protected float followTorque;

        protected Vector2 startPos;
        protected Vector2 endPos;

        protected Vector2 currentTargetPos;

        private bool bForwards;
        private float lambda;

        private float moveTime;
        private float moveSpeed;

        private float velocityDamp;
        private float angDamp;

        public float FollowForce { get { return followForce; } set { followForce = value; } }
        public Vector2 StartPos { get { return startPos; } set { startPos = value; } }
        public Vector2 EndPos { get { return endPos; } set { endPos = value; } }

        public EnemyBrainFloat()
        {
            bForwards = true;
            lambda = 0.0f;

            // Both factors are applied once per update, so the damping depends on frame rate. At
            // 60 updates per second, linear velocity is scaled by about 0.95^60 ≈ 0.046 each
            // second.
            velocityDamp = 0.95f;
            angDamp = 0.98f;

            // Load overwrites this default.
            followTorque = 500000.0f;
        }

        public override void Setup(StreamReader sr, EnemyInfo info)
        {

        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The value ping-pongs. It is clamped at 1 or 0 and then reverses direction, so the
            // body travels start to end and then back.
            if (bForwards)
            {
                lambda += dt * moveSpeed;
                if (lambda > 1.0f)
                {
                    lambda = 1.0f;
                    bForwards = false;
                }
            }
            else
            {
                lambda -= dt * moveSpeed;
                if (lambda < 0.0f)
                {
                    lambda = 0.0f;
                    bForwards = true;
                }
            }

            // This is a linear blend. A lambda of 0.25 gives the point a quarter of the way from
            // startPos to endPos.
            currentTargetPos = startPos * (1.0f - lambda) + endPos * lambda;

            Vector2 followDisp = currentTargetPos - Owner.Position;

            // The force grows with distance like a spring. A displacement of (2,0) with
            // followForce 100 applies (200,0). The torque opposes the current rotation angle.
            Owner.PhysicsBody.ApplyForce(followDisp * followForce);
            Owner.PhysicsBody.ApplyTorque(-followTorque * Owner.PhysicsBody.Rotation);
            Owner.PhysicsBody.LinearVelocity = Owner.PhysicsBody.LinearVelocity * velocityDamp;
            Owner.PhysicsBody.AngularVelocity = Owner.PhysicsBody.AngularVelocity * angDamp;

            base.Update(gameTime);
        }


        public override void Load(EnemyInfo Info, StreamReader sr)
        {
            // The expected format is a label line followed by a value line, twice. The invariant
            // culture makes "." the decimal separator whatever the system locale. A line that is
            // not a number throws FormatException. A null line at end of stream converts to 0.
            string line = sr.ReadLine();
            // #PARAMETER1 - follow force
            line = sr.ReadLine();
             followForce = (float)System.Convert.ToDouble(line, CultureInfo.InvariantCulture);

            line = sr.ReadLine();
            // #PARAMETER2 - rotation force
            line = sr.ReadLine();
            followTorque = (float)System.Convert.ToDouble(line, CultureInfo.InvariantCulture);
            

            // Owner.Position must already be set when Load is called, since both endpoints are
            // taken from it.
            startPos = Owner.Position; currentTargetPos = startPos;
            endPos = Owner.Position + Info.VECTOR_PARAMETER;

            // A moveSpeed of 0.2 per second makes each leg take 5 seconds, so a full round trip
            // takes 10.
            moveTime = 5.0f; moveSpeed = 1.0f / moveTime;
        }

    }
}
