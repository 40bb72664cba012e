/*
 * Facade for the Farseer Physics Engine 3.x, which is not served: the namespaces, types and members
 * the game calls, handing the work to the served Aether.Physics2D. As in Farseer, friction,
 * restitution and collision categories set on a body go to all its fixtures, the user data given
 * to a factory becomes each fixture's UserData, and a new body is static. Aether locks the world
 * during a step, while Farseer let collision handlers remove and move bodies: a removal or a change
 * to a body asked for during a step is kept and carried out, in order, once the step is over.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Aether = nkast.Aether.Physics2D;

namespace FarseerPhysics.Dynamics
{
    // Numbered as Aether's BodyType, to which it is cast.
    public enum BodyType
    {
        Static = 0,
        Dynamic = 2
    }

    [Flags]
    public enum Category
    {
        Cat2 = 2,
        Cat3 = 4,
        Cat4 = 8,
        Cat5 = 16,
        All = int.MaxValue
    }

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public class World
    {
        internal Aether.Dynamics.World world;
        List<Action> afterStep = new List<Action>();

        public World(Vector2 gravity)
        {
            world = new Aether.Dynamics.World(gravity);
        }

        // Runs the change now, or after the step when the world is locked in one.
        internal void Change(Action change)
        {
            if (world.IsLocked)
                afterStep.Add(change);
            else
                change();
        }

        public void Step(float dt)
        {
            world.Step(dt);
            foreach (Action change in afterStep)
                change();
            afterStep.Clear();
        }

        public void Clear()
        {
            Change(world.Clear);
        }

        public void AddJoint(LineJoint joint)
        {
            world.Add(joint);
        }

        public void RemoveBody(Body body)
        {
            Change(() =>
            {
                if (body.body.World == world)
                    world.Remove(body.body);
            });
        }
    }

    public class Body
    {
        internal Aether.Dynamics.Body body;
        World world;

        internal Body(World world)
        {
            this.world = world;
            body = world.world.CreateBody();
        }

        public Vector2 Position
        {
            get { return body.Position; }
            set { world.Change(() => body.Position = value); }
        }

        public float Rotation
        {
            get { return body.Rotation; }
            set { world.Change(() => body.Rotation = value); }
        }

        public Vector2 LinearVelocity
        {
            get { return body.LinearVelocity; }
            set { world.Change(() => body.LinearVelocity = value); }
        }

        public float AngularVelocity
        {
            get { return body.AngularVelocity; }
            set { world.Change(() => body.AngularVelocity = value); }
        }

        public BodyType BodyType
        {
            set { world.Change(() => body.BodyType = (Aether.Dynamics.BodyType)value); }
        }

        public bool IgnoreGravity
        {
            set { world.Change(() => body.IgnoreGravity = value); }
        }

        public float Friction
        {
            set { SetFixtures(f => f.Friction = value); }
        }

        public float Restitution
        {
            set { SetFixtures(f => f.Restitution = value); }
        }

        public Category CollisionCategories
        {
            set { SetFixtures(f => f.CollisionCategories = (Aether.Dynamics.Category)value); }
        }

        public Category CollidesWith
        {
            set { SetFixtures(f => f.CollidesWith = (Aether.Dynamics.Category)value); }
        }

        void SetFixtures(Action<Aether.Dynamics.Fixture> set)
        {
            world.Change(() =>
            {
                foreach (Aether.Dynamics.Fixture fixture in body.FixtureList)
                    set(fixture);
            });
        }

        public void ApplyForce(Vector2 force)
        {
            body.ApplyForce(force);
        }

        public void ApplyTorque(float torque)
        {
            body.ApplyTorque(torque);
        }

        public void Dispose()
        {
            world.RemoveBody(this);
        }
    }

    public class Fixture
    {
        public object UserData;
        public OnCollisionEventHandler OnCollision;

        internal Fixture(Aether.Dynamics.Fixture fixture, object userData)
        {
            UserData = userData;
            fixture.Tag = this;
            fixture.OnCollision += Collide;
        }

        // Aether enables the contact as the handler answers; with no handler it stays as it is.
        bool Collide(Aether.Dynamics.Fixture self, Aether.Dynamics.Fixture other, Aether.Dynamics.Contacts.Contact contact)
        {
            if (OnCollision == null)
                return contact.Enabled;
            return OnCollision(this, (Fixture)other.Tag, new Contact(contact));
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        internal Aether.Dynamics.Contacts.Contact contact;

        internal Contact(Aether.Dynamics.Contacts.Contact contact)
        {
            this.contact = contact;
        }
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    // Farseer's line joint is Aether's wheel joint, given the anchor and axis in world coordinates.
    public class LineJoint : Aether.Dynamics.Joints.WheelJoint
    {
        public LineJoint(Body bodyA, Body bodyB, Vector2 anchor, Vector2 axis)
            : base(bodyA.body, bodyB.body, anchor, axis, true)
        {
        }
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world)
        {
            return new Body(world);
        }

        public static Body CreateCircle(World world, float radius, float density, object userData)
        {
            Body body = new Body(world);
            FixtureFactory.AttachCircle(radius, density, body, Vector2.Zero, userData);
            return body;
        }

        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density, object userData = null)
        {
            Body body = new Body(world);
            foreach (Aether.Dynamics.Fixture fixture in body.body.CreateCompoundPolygon(new List<Aether.Common.Vertices>(list), density))
                new Fixture(fixture, userData);
            return body;
        }
    }

    public static class FixtureFactory
    {
        public static Fixture AttachCircle(float radius, float density, Body body, Vector2 offset = default(Vector2), object userData = null)
        {
            return new Fixture(body.body.CreateCircle(radius, density, offset), userData);
        }
    }
}

namespace FarseerPhysics.Common
{
    public class Vertices : Aether.Common.Vertices
    {
        public Vertices()
        {
        }

        internal Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }

        internal static List<Vertices> CopyAll(List<Aether.Common.Vertices> list)
        {
            return list.ConvertAll(v => new Vertices(v));
        }
    }

    public static class PolygonTools
    {
        public static Vertices CreatePolygon(uint[] data, int width)
        {
            return new Vertices(Aether.Common.PolygonTools.CreatePolygon(data, width));
        }

        public static List<Vertices> CreatePolygon(uint[] data, int width, float hullTolerance, byte alphaTolerance, bool multiPartDetection, bool holeDetection)
        {
            return Vertices.CopyAll(Aether.Common.PolygonTools.CreatePolygon(data, width, hullTolerance, alphaTolerance, multiPartDetection, holeDetection));
        }
    }
}

namespace FarseerPhysics.Common.Decomposition
{
    public static class BayazitDecomposer
    {
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            return Vertices.CopyAll(Aether.Common.Decomposition.Triangulate.ConvexPartition(vertices, Aether.Common.Decomposition.TriangulationAlgorithm.Bayazit));
        }
    }
}
