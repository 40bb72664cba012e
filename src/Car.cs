/*
 * Builds and drives one player vehicle in the Farseer physics world. Setup reads a label-and-value
 * text file from the car's content directory, traces the chassis shape from a collision texture,
 * and creates a compound chassis body, circular wheel bodies and one motorised spring joint per
 * wheel. Each frame, Update turns gamepad input into a clamped, curve-mapped throttle that sets
 * both joint motor speeds, fires projectiles from the right stick, then runs SelfRight and
 * CheckBroken. Respawn is the shared reset path, called from damage, broken wheels and falling off
 * the screen; it also cycles the car and wheel artwork through indices kept and saved in
 * G.BestTimes.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
#endregion




namespace Cars
{
    /// <summary>
    /// Setup must run before Update, Draw, Respawn or Position are used, because the bodies, joints
    /// and texture arrays they touch are created there.
    /// </summary>
    public class Car : Placement
    {
        Body chasis = null;
        /// <summary>
        /// Sized for two wheels; CheckBroken and Update address wheels and springs at indices 0 and
        /// 1 directly, so the setup file's wheel count is expected to be 2.
        /// </summary>
        Body[] wheels = new Body[2];
        Color carColor = Color.Purple;
        CarProperties props = new CarProperties();
        /// <summary>
        /// The opaque outline of this texture becomes the chassis polygons, and GetCentrePosition
        /// uses half its size to locate the car's middle.
        /// </summary>
        Texture2D CollisionTexture = null;
        Texture2D[] GraphicsTextures = null;
        /// <summary>
        /// Loaded from the WheelNN assets; Respawn copies one of these into every WheelTextures
        /// slot, replacing the per-wheel textures named in the setup file.
        /// </summary>
        Texture2D[] OverrideWheelTextures = null;
        int numGraphicsTextures = 0;
        int numWheelTextures = 0;
        /// <summary>
        /// Index into GraphicsTextures used by Draw; Respawn overwrites it from
        /// G.BestTimes.NextCar.
        /// </summary>
        int currentGraphics = 6;
        int numWheels = 0;
        Texture2D[] WheelTextures=null;
        LineJoint[] springs = null;
        /// <summary>
        /// Wheel radii in graphics pixels; they are scaled to physics units for the circle bodies
        /// but used unscaled as the draw origin.
        /// </summary>
        float[] wheelRadius = null;
        Vector2 spawnPos;
        /// <summary>
        /// Wheel offsets from the chassis origin, already in physics units; they place the wheels
        /// at spawn and give the expected mount points in CheckBroken.
        /// </summary>
        Vector2[] wheelPositions;
        float throttle = 0.0f;
        /// <summary>
        /// Throttle curve points in file order, with X as throttle input and Y as drive output;
        /// MapThrottleToDrive relies on X ascending.
        /// </summary>
        Vector2[] throttleMapping;
        int numThrottleMaps = 0;
        /// <summary>
        /// Cooldown in seconds after each shot; 0.3 allows at most about three shots per second.
        /// </summary>
        float timeBetweenBullets=0.3f;
        float bulletTimer = 0.0f;
        float wheelBrokenTimer = 0.0f;
        /// <summary>
        /// Category bit mask from the setup file, applied to the chassis and wheels;
        /// ResetWheelCollidesWith restores it to the wheels after CheckBroken clears it.
        /// </summary>
        int collidesWith;
        /// <summary>
        /// Seconds spent tilted past SelfRightCutoff; drives the ramp in the auto self-right mode.
        /// </summary>
        float selfRightTimer = 0.0f;
        /// <summary>
        /// Respawn refills this from props.MaxHealth, and HitByProjectile respawns the car once it
        /// drops below zero.
        /// </summary>
        float health = 5.0f;

        public CarProperties Props { get { return props; } }

        public Body Chasis { get { return chasis; } set { chasis = value; } }
        public float Throttle { get { return throttle; } set { throttle = value; } }
        public Color CarColor { get { return carColor; } set { carColor = value; } }
        public int CurrentGraphics { get { return currentGraphics; } set { currentGraphics = value; } }

        /// <summary>
        /// Only valid after Setup. This is the body origin, which matches the collision texture's
        /// top-left corner, not the car's centre.
        /// </summary>
        public Vector2 Position { get { return chasis.Position; } }

        /// <summary>
        /// Puts the chassis and wheels back in the spawn layout with no motion, then advances the
        /// shared artwork indices. Each index wraps to zero at its texture count; for example, with
        /// 3 wheel textures NextWheel runs 1, 2, 0. The wheel choice applies to every wheel, and
        /// the car choice becomes currentGraphics.
        /// </summary>
        public void Respawn()
        {
            // Prevent movement
            Chasis.Position = spawnPos;
            Chasis.Rotation = 0;
            Chasis.AngularVelocity = 0;
            Chasis.LinearVelocity = new Vector2(0, 0);

            // Cycle to the next wheel
            G.BestTimes.NextWheel++;
            if (G.BestTimes.NextWheel >= numWheelTextures)
            {
                G.BestTimes.NextWheel = 0;
            }

            for (int c = 0; c < numWheels; c++)
            {
                WheelTextures[c] = OverrideWheelTextures[G.BestTimes.NextWheel];

                // Wheels go back to the same offsets Setup used, so they sit where the joints
                // expect them relative to the unrotated chassis.
                wheels[c].Position = spawnPos + wheelPositions[c];
                wheels[c].Rotation = 0;
                wheels[c].AngularVelocity = 0;
                wheels[c].LinearVelocity = new Vector2(0, 0);
                // The motors are zeroed here; Update sets them again from the throttle on its next
                // call.
                springs[c].MotorSpeed = 0;
                springs[c].MotorSpeed = 0; 
            }
            throttle = 0;
            wheelBrokenTimer = 0.0f;
            health = props.MaxHealth;

            // Wraps at numGraphicsTextures so currentGraphics always indexes a loaded texture.
            G.BestTimes.NextCar++;
            if (G.BestTimes.NextCar >= numGraphicsTextures)
            {
                G.BestTimes.NextCar = 0;
            }

            currentGraphics = G.BestTimes.NextCar;

            // Save off those values for next time
            G.BestTimes.Save();

            // Tell the main screen we restarted
            G.MainScreen.Restarted();
        }  // End of Respawn (...)

        /// <summary>
        /// Restores the setup-file collision mask on the wheels only. CheckBroken sets the wheels'
        /// mask to zero, and neither CheckBroken nor Respawn puts it back.
        /// </summary>
        public void ResetWheelCollidesWith() 
        {
            // Fix the collides with for the wheels
            for (int c = 0; c < numWheels; c++)
            {
                wheels[c].CollidesWith = (Category)(collidesWith);
            }
        }

        /// <summary>
        /// Converts half the collision texture's size to physics units, rotates it by the chassis
        /// angle and adds it to the body origin. Example: a 200x100 pixel texture gives a (100,50)
        /// pixel offset before scaling; at 90 degrees this becomes (-50,100), which still points
        /// from the top-left corner to the middle.
        /// </summary>
        public Vector2 GetCentrePosition()
        {
            Vector2 Offset = new Vector2(CollisionTexture.Width * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS,
                CollisionTexture.Height * 0.5f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);
            Matrix Transform;
            Matrix.CreateRotationZ(chasis.Rotation, out Transform);
            Offset = Vector2.Transform(Offset, Transform);
            return chasis.Position + Offset;
        }

        /// <summary>
        /// Maps idx 0, 1 and 2 to a red, green or blue tint and to the single-bit collision masks
        /// 8, 16 or 32. The mask replaces the setup-file mask on the chassis and on every wheel.
        /// Any other idx returns without changing the colour or the masks.
        /// </summary>
        public void SetCurrentColourSwitch(int idx)
        {
            int newCat = 0;
            switch (idx)
            {
                case 0:
                    carColor = Color.Red;
                    newCat = 8;
                    break;
                case 1:
                    carColor = new Color(0, 255, 0, 255);
                    newCat = 16;
                    break;
                case 2:
                    carColor = Color.Blue;
                    newCat = 32;
                    break;

                default:
                    return;
            }
            chasis.CollidesWith = (Category)newCat;
            for(int c=0;c<numWheels;c++)
            {
                wheels[c].CollidesWith = (Category)newCat;
            }
        } // End of SetCurrentColourSwitch (...)

        /// <summary>
        /// Respawn happens only once health goes strictly below zero. Starting at 5 with 1 per hit,
        /// the fifth hit leaves 0 and the sixth triggers the respawn.
        /// </summary>
        public override void HitByProjectile(Projectile proj) 
        {
            health-= proj.HealthPerHit;
            if (health < 0 && chasis != null)
            {
                Respawn();
            }
        } // End of HitByProjectile (...)

        /// <summary>
        /// Reads CarSetup.txt as pairs of lines: the first ReadLine of each pair is a label and is
        /// discarded, and the second holds the value. The order is fixed, so a missing or extra
        /// line shifts every later value. directory is used as a prefix with no separator added, so
        /// it is expected to end with '/'.
        /// </summary>
        public void Setup(Vector2 startPos,string directory)
        {

            spawnPos = startPos;
            // The setup file is opened from disk relative to the content root, while the textures
            // below are loaded as content asset names under the same directory.
            String rootDir = G.ContentManager.RootDirectory + "/" + directory;
            String fileName = rootDir + "CarSetup.txt";



            using (StreamReader stream = new StreamReader(fileName))
            {
                // Collision Texture
                String val = stream.ReadLine();
                val = stream.ReadLine();
                String colTex = directory + val;

                CollisionTexture = G.TheGame.Content.Load<Texture2D>(colTex);

                // Graphics Textures
                val = stream.ReadLine();
                val = stream.ReadLine();
                String graphTex = directory + val;

                // Wheel Graphics Texture
                val = stream.ReadLine();
                val = stream.ReadLine();
                // How many textures to load?
                val = stream.ReadLine();
                val = stream.ReadLine();
                // These counts decide how many numbered assets are loaded below, and Respawn wraps
                // its indices at them.
                numGraphicsTextures = System.Convert.ToInt32(val);

                val = stream.ReadLine();
                val = stream.ReadLine();
                numWheelTextures = Convert.ToInt32(val);

                // Graphics textures
                GraphicsTextures = new Texture2D[numGraphicsTextures];
                // Asset names get a two-digit, 1-based suffix: c = 0 loads graphTex + "01", and c
                // = 9 loads graphTex + "10".
                for (int c = 0; c < numGraphicsTextures; c++)
                {
                    String tex = graphTex;
                    if (c < 9)
                    {
                        tex += "0";
                    }
                    tex += (c + 1);
                    GraphicsTextures[c] = G.TheGame.Content.Load<Texture2D>(tex);
                }

                OverrideWheelTextures = new Texture2D[numWheelTextures];
                // Wheel artwork uses the same numbering: directory + "Wheel01", "Wheel02" and so
                // on.
                for (int c = 0; c < numWheelTextures; c++)
                {
                    String wheelTex = directory + "Wheel";

                    if (c < 9)
                    {
                        wheelTex += "0";
                    }
                    wheelTex += (c + 1);
                    OverrideWheelTextures[c] = G.TheGame.Content.Load<Texture2D>(wheelTex);
                }
                



                // Use the collision texture to generate a collision geometry.
                uint[] textureData1 = new uint[CollisionTexture.Width * CollisionTexture.Height];
                // Reads the pixels as packed 32-bit values. PolygonTools.CreatePolygon traces them
                // into one outline in pixel coordinates, with the texture's top-left corner at the
                // origin.
                CollisionTexture.GetData<uint>(textureData1);

                Vertices verts = PolygonTools.CreatePolygon(textureData1, CollisionTexture.Width);
                // The outline is split into convex pieces because Farseer polygon fixtures must be
                // convex. Each piece is scaled from pixels into physics units before it becomes a
                // fixture.
                List<Vertices> listOfConvexPlayerVertices = BayazitDecomposer.ConvexPartition(verts);
                Vector2 newScale = new Vector2(G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS);

                foreach (Vertices vert in listOfConvexPlayerVertices)
                {
                    vert.Scale(ref newScale);                
                }
 
                // Density of the car chasis
                val = stream.ReadLine();
                val = stream.ReadLine();
                // Parsed with the invariant culture so a '.' decimal point works on any locale;
                // every float in the file is read the same way.
                float density = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);


                // Create the Physics Body for the car
                chasis = BodyFactory.CreateCompoundPolygon(G.MainScreen.World, listOfConvexPlayerVertices, density, this);
                chasis.BodyType = BodyType.Dynamic;
                chasis.Position = startPos;
                

                val = stream.ReadLine();
                val = stream.ReadLine();
                chasis.Friction = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                chasis.Restitution = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                // Motor Props
                val = stream.ReadLine();
                val = stream.ReadLine();
                props.DriveControlType = Convert.ToInt32(val);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.RotationControlType = Convert.ToInt32(val);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.WeaponType =  Convert.ToInt32(val);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.MaxMotorSpeed = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                // Props
                val = stream.ReadLine();
                val = stream.ReadLine();
                props.SelfRightStrength = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

            
                val = stream.ReadLine();
                val = stream.ReadLine();
                props.SelfRightTimeStart = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);


                val = stream.ReadLine();
                val = stream.ReadLine();
                props.SelfRightTimeFull = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.RotationControlStrength = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.SelfRightCutoff = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);


                val = stream.ReadLine();
                val = stream.ReadLine();
                // Stored in physics units because CheckBroken compares it with physics-space
                // distances.
                props.WheelBrokenDistance = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture)*G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.WheelBrokenResetTime = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.MinThrottle = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.MaxThrottle = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                val = stream.ReadLine();
                val = stream.ReadLine();
                props.ThrottleChangeRate = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                
                val = stream.ReadLine();
                val = stream.ReadLine();
                // Each map entry is one label line followed by two value lines, X then Y.
                numThrottleMaps = Convert.ToInt32(val);

                throttleMapping = new Vector2[numThrottleMaps];

                for(int c=0;c<numThrottleMaps;c++)
                {
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    throttleMapping[c].X = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    val = stream.ReadLine();
                    throttleMapping[c].Y = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                }

                // Load in extra chasis bits
                Vector2 localCentre = new Vector2();
                val = stream.ReadLine();
                val = stream.ReadLine();
                // Each extra circle is a label line, the centre X and Y, then label and radius,
                // then label and density. Centre and radius are in pixels and are scaled when the
                // circle is attached to the chassis.
                int numExtraBits = Convert.ToInt32(val);
                for (int eb=0;eb<numExtraBits;eb++)
                {
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    localCentre.X = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    val = stream.ReadLine();
                    localCentre.Y = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    float circleRadius = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    float circleDensity = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);


                    FixtureFactory.AttachCircle(circleRadius * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, 
                        circleDensity, chasis, localCentre * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, this);
                }
                // Assigned after the extra circles are attached, so every chassis fixture is
                // placed in Cat2; wheels use Cat3.
                chasis.CollisionCategories = Category.Cat2;


                val = stream.ReadLine();
                val = stream.ReadLine();
                collidesWith = Convert.ToInt32(val);

                chasis.CollidesWith = (Category)collidesWith;

                val = stream.ReadLine();
                val = stream.ReadLine();
                // Each wheel block reads, in order: texture, radius, density, local centre X and
                // Y, friction, joint axis X and Y, max motor torque, motor enabled, frequency and
                // damping ratio. Each group follows its own label line.
                numWheels = Convert.ToInt32(val);

                WheelTextures = new Texture2D[numWheels];
                springs = new LineJoint[numWheels];
                wheelRadius = new float[numWheels];
                wheelPositions = new Vector2[numWheels];

                for (int c = 0; c < numWheels; c++)
                {
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    
                    // Attach to the graphics
                    String wheelTex = directory + val;
                    // These per-wheel textures are used until the first Respawn swaps in an
                    // OverrideWheelTextures entry.
                    WheelTextures[c] = G.TheGame.Content.Load<Texture2D>(wheelTex);

                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    wheelRadius[c] = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    // Wheel Density
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    float wheelDensity = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    // Now create the physics bit
                    wheels[c] = BodyFactory.CreateCircle(G.MainScreen.World, wheelRadius[c] * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS, wheelDensity, this);

                    // The local centre of the wheel
                    val = stream.ReadLine();
                    Vector2 LocPos = new Vector2();
                    val = stream.ReadLine();
                    LocPos.X = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    val = stream.ReadLine();
                    LocPos.Y = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    // Properties
                    wheels[c].BodyType = BodyType.Dynamic;

                    wheelPositions[c]=LocPos * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS;
                    // The wheel starts at the chassis spawn point plus its scaled local offset;
                    // Respawn rebuilds the same position.
                    wheels[c].Position = startPos + wheelPositions[c];
                    wheels[c].CollisionCategories = Category.Cat3;
                    wheels[c].CollidesWith = (Category)collidesWith;

                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    wheels[c].Friction = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    // Springs
                    Vector2 SpringPos = new Vector2();
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    SpringPos.X = G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS * (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    val = stream.ReadLine();
                    SpringPos.Y = G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS * (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    // The joint is anchored at the wheel's starting world position, with SpringPos
                    // as its axis argument; it only acts once AddJoint below adds it to the world.
                    springs[c] = new LineJoint(chasis, wheels[c], wheels[c].Position, SpringPos);
                    springs[c].MotorSpeed = 0.0f;
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    springs[c].MaxMotorTorque = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    // Convert.ToBoolean accepts "True" or "False" in any letter case.
                    springs[c].MotorEnabled = Convert.ToBoolean(val);
                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    springs[c].Frequency = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);

                    val = stream.ReadLine();
                    val = stream.ReadLine();
                    springs[c].DampingRatio = (float)Convert.ToDouble(val, CultureInfo.InvariantCulture);
                    G.MainScreen.World.AddJoint(springs[c]);


                }

            }
        }

        /// <summary>
        /// First wraps the rotation into the range -pi to pi so the tilt tests see the shortest
        /// angle; for example, 7 radians becomes about 0.72. Only the auto type uses
        /// selfRightTimer, and the direction type does nothing here.
        /// </summary>
        public void SelfRight(float time)
        {
            // Get the Chasis rotation between -180 to 180
            while (chasis.Rotation > MathHelper.Pi)
            {
                chasis.Rotation -= MathHelper.TwoPi;
            }

            while (chasis.Rotation < -MathHelper.Pi)
            {
                chasis.Rotation += MathHelper.TwoPi;
            }

            // Check for control type
            switch (props.RotationControlType)
            {
                // Self correcting
                case CarProperties.ROTATION_CONTROL_TYPE_AUTO:
                    {
                        float torque = 0;
                        selfRightTimer += time;
                        // The torque pulls back toward upright and grows with the tilt: cutoff
                        // 0.5, strength 10 and rotation 1.0 give 0.5 - 10 = -9.5.
                        if (chasis.Rotation > props.SelfRightCutoff)
                        {
                            torque = props.SelfRightCutoff - (chasis.Rotation * props.SelfRightStrength);
                        }
                        else if (chasis.Rotation < -props.SelfRightCutoff)
                        {
                            torque = -props.SelfRightCutoff - (chasis.Rotation * props.SelfRightStrength);
                        }
                        else
                        {
                            // Inside the cutoff the timer falls at a net one second per second
                            // (time is added above and twice time subtracted here), floored at
                            // zero.
                            selfRightTimer -= 2 * time;
                            if (selfRightTimer < 0)
                            {
                                selfRightTimer = 0;
                            }
                        }
                        // A full-strength time under 0.01 skips the ramp and applies the whole
                        // torque at once.
                        if (props.SelfRightTimeFull < 0.01f)
                        {
                            chasis.ApplyTorque(torque);
                            return;    // without the ramp up 
                        }
                        else if (selfRightTimer > props.SelfRightTimeStart)
                        {
                            if (selfRightTimer < props.SelfRightTimeFull)
                            {
                                // Linear ramp from zero at SelfRightTimeStart to full strength at
                                // SelfRightTimeFull: start 1, full 3 and timer 2 give frac 0.5.
                                float frac = (selfRightTimer - props.SelfRightTimeStart) / (props.SelfRightTimeFull - props.SelfRightTimeStart);
                                torque *= frac;
                            }
                            else
                            {
                                // Capping the timer means that, once upright, it takes at most
                                // SelfRightTimeFull seconds to decay back to zero.
                                selfRightTimer = props.SelfRightTimeFull;
                            }
                            chasis.ApplyTorque(torque);
                        }

                        break;
                    }
                case CarProperties.ROTATION_CONTROL_TYPE_DIRECTION:
                    break;
                case CarProperties.ROTATION_CONTROL_TYPE_MANUAL:
                    {
                        // Dual stick control of rotation
                        if (XInputHelper.GamePads[G.ControllerIdx].IsConnected())
                        {
                            // The left stick's Y, scaled by RotationControlStrength, becomes the
                            // torque directly; nothing is applied while the pad is disconnected.
                            chasis.ApplyTorque(XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftY * props.RotationControlStrength);
                        }

                        break;
                    }

            }
        } // End of SelfRight (...)

        /// <summary>
        /// Piecewise-linear lookup through throttleMapping. With fewer than two points the throttle
        /// passes through unchanged, and inputs beyond either end clamp to that end's Y. Example:
        /// points (-1,-1), (0,0), (1,0.5) and thr 0.5 stop at Idx 1 with Fraction 0.5, giving 0.25.
        /// </summary>
        public float MapThrottleToDrive(float thr)
        {
            if (numThrottleMaps < 2)
            {
                return thr;
            }

            if(thr<=throttleMapping[0].X)
            {
                return throttleMapping[0].Y;          
            }

            if (thr >= throttleMapping[numThrottleMaps - 1].X)
            {
                return throttleMapping[numThrottleMaps - 1].Y;
            }

           
            int Idx = 0;
            // The loop ends because the clamps above ensure thr is below the last X, given that X
            // values ascend.
            while (thr > throttleMapping[Idx + 1].X)
            {
                Idx++;
            }
            int End = Idx + 1;

            float Diff = throttleMapping[End].X - throttleMapping[Idx].X;
            float Fraction = (thr - throttleMapping[Idx].X) / Diff;
            float Result = ((1.0f - Fraction) * throttleMapping[Idx].Y) + (Fraction * throttleMapping[End].Y);


            return Result;
        } // End of MapThrottleToDrive ()

        /// <summary>
        /// For each wheel, compares where it should be (its local offset rotated by the chassis
        /// angle and added to the chassis position) with where it actually is. If either wheel
        /// drifts past WheelBrokenDistance, the wheels stop colliding and the timer runs until
        /// Respawn; otherwise the timer winds back down.
        /// </summary>
        public void CheckBroken(float elapsed)
        {
            float[] BrokenTest = new float[2];
            Matrix Transform;
            Matrix.CreateRotationZ(Chasis.Rotation, out Transform);
            for (int c = 0; c < numWheels; c++)
            {
                Vector2 Pos = Vector2.Transform(wheelPositions[c], Transform);
                Pos += Chasis.Position;
                BrokenTest[c] = (Pos - wheels[c].Position).Length();
            }

            if (BrokenTest[0] > props.WheelBrokenDistance || BrokenTest[1] > props.WheelBrokenDistance)
            {
                wheelBrokenTimer += elapsed;
                // A zero mask lets the wheels pass through everything while broken;
                // ResetWheelCollidesWith is what restores it.
                wheels[0].CollidesWith = (Category)0;
                wheels[1].CollidesWith = (Category)0;

                if (wheelBrokenTimer > props.WheelBrokenResetTime)
                {
                    Respawn();
                }
            }
            else
            {
                if (wheelBrokenTimer > 0)
                {
                    // The timer decays while the wheels stay in place, so brief separations do not
                    // add up toward a respawn.
                    wheelBrokenTimer -= elapsed;
                }
            }
        } // End of CheckBroken (...)

        /// <summary>
        /// Each frame runs in this order: bullet cooldown, gamepad input into throttle and
        /// shooting, throttle clamp, slope limit, motor speeds, SelfRight, CheckBroken, then the
        /// off-screen check. With no gamepad connected the throttle keeps its previous value, and
        /// only the clamps and limits act on it.
        /// </summary>
        public override void Update(GameTime gameTime, bool bFinished)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (bulletTimer > 0)
            {
                bulletTimer -= elapsed;
            }

            bool BackIsDown = false;
            bool ForwardIsDown = false;


            if (XInputHelper.GamePads[G.ControllerIdx].IsConnected() == true)
            {
                float X = 0.0f;
                if (props.DriveControlType == CarProperties.DRIVE_CONTROL_TYPE_NORMAL)
                {
                    X = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX;
                }
                else
                {
                    X = XInputHelper.GamePads[G.ControllerIdx].ThumbStickLeftX;
                }

                // Driving Forwards and back
                if (X > 0.5f)
                {
                    ForwardIsDown = true;
                }
                else if (X < -0.5f)
                {
                    BackIsDown = true;
                }

                // Check for drive type
                if (props.DriveControlType == CarProperties.DRIVE_CONTROL_TYPE_NORMAL)
                {
                    // Normal drive follows the stick directly, while the other type integrates it:
                    // rate 2 with full stick at 1/60 s per frame adds about 0.033 per frame.
                    throttle = X;
                }
                else
                {
                    throttle = throttle + (elapsed * props.ThrottleChangeRate * X);
                }

                if (props.WeaponType != CarProperties.WEAPON_TYPE_NONE)
                {
                    float stickRgtX = XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightX;
                    // Y is negated to match the physics orientation, where Y grows downward, as
                    // the off-screen test below also assumes.
                    float stickRgtY = -XInputHelper.GamePads[G.ControllerIdx].ThumbStickRightY;

                    // Fires when the combined deflection exceeds 0.5 and the cooldown has run out;
                    // the sum test also keeps Normalize from receiving a zero vector.
                    if (Math.Abs(stickRgtX) + Math.Abs(stickRgtY) > 0.5f && bulletTimer <= 0)
                    {
                        // Shoot a bullet
                        Projectile newBullet = new Projectile();
                        newBullet.SetupAnimatable(Images.BulletAnims[0]);


                        Vector2 shootVec = new Vector2(stickRgtX, stickRgtY);
                        shootVec.Normalize();

                        float shootSpeed = 70.0f;

                        Vector2 shootVel = shootSpeed * shootVec;
                        // If we are travelling fast while shooting add on the shooting bit
                        if (Vector2.Dot(shootVec, chasis.LinearVelocity) > 0)
                        {
                            shootVel += chasis.LinearVelocity;
                        }


                        newBullet.SetupProjectile(GetCentrePosition(), shootVel, 25.0f, 1, Projectile.FLAG_HITENEMY);
                        newBullet.LifeSpan = 60.0f;
                       
                        G.MainScreen.AddDynamicObject(newBullet);

                        bulletTimer = timeBetweenBullets;
                    }
                }

            }

            // Keep the throttle within its limits
            if (throttle < props.MinThrottle)
            {
                throttle = props.MinThrottle;
            }
            if (throttle > props.MaxThrottle)
            {
                throttle = props.MaxThrottle;
            }

            float MaxBackSpeed=100.0f;
            float MaxForwardSpeed=-30.0f;

            // Limit forward and back speed on slopes for the controller
            if (BackIsDown == true && chasis.LinearVelocity.X < MaxBackSpeed) //-30 is max forward speed, 100 is max back speed
            {
                
                // Turns the chassis X velocity, clamped to -30..100, into a throttle on the same
                // Min..Max scale; while back is held, this value can only lower the throttle.
                // Example: Min -1, Max 1 and velocity X 35 give (35+30)/130 = 0.5, then 0.5*2 - 1
                // = 0.
                float CarLinVelX = chasis.LinearVelocity.X;
                if (CarLinVelX < MaxForwardSpeed)
                {
                    CarLinVelX = MaxForwardSpeed;
                }
                float Range = (MaxBackSpeed - MaxForwardSpeed);// 130; // 100 - -30 (difference between max back speed and max forward speed)
                float Fraction = (CarLinVelX - MaxForwardSpeed) / Range; // (chasis.LinearVelocity.X - -30) / 130
                Fraction = Fraction * (props.MaxThrottle - props.MinThrottle)+ props.MinThrottle;
                if (Fraction < throttle)
                {
                    throttle = Fraction;
                }
            }
            else if (ForwardIsDown == true && chasis.LinearVelocity.X > MaxForwardSpeed)
            {
                // Mirror case: the same mapping acts as a floor, so while forward is held the
                // throttle never drops below the value matching the current velocity.
                float CarLinVelX = chasis.LinearVelocity.X;
                if (CarLinVelX > MaxBackSpeed)
                {
                    CarLinVelX = MaxBackSpeed;
                }
                float Range = (MaxBackSpeed - MaxForwardSpeed);// (100 - -30);
                float Fraction = (CarLinVelX - MaxForwardSpeed) / Range;
                Fraction = Fraction * (props.MaxThrottle - props.MinThrottle) + props.MinThrottle;
                if (Fraction > throttle)
                {
                    throttle = Fraction;
                }
            }

            float DriveThrottle = MapThrottleToDrive(throttle);
            // Both joint motors get the same speed; only springs 0 and 1 are driven.
            springs[0].MotorSpeed = props.MaxMotorSpeed * DriveThrottle;
            springs[1].MotorSpeed = props.MaxMotorSpeed * DriveThrottle;

            // CheckBroken runs after the motors are set and may call Respawn within this frame.
            SelfRight(elapsed);
            CheckBroken(elapsed);

            // Off the bottom of the screen reset
            if (Chasis.Position.Y > G.GameSettings.PHYSICS_SCREEN_HEIGHT && bFinished==false)
            {
                // In the final challenge a fall restarts the game instead. The world is cleared
                // and StartGame is called for level 3 with the time reset; returning here avoids
                // touching this car's bodies, which the Clear removed.
                if (G.TheGame.FinalChallengeLevel > 0)
                {
                    G.MainScreen.World.Clear();
                    G.TheGame.FinalChallengeTime = 0.0f;
                    G.TheGame.FinalChallengeLevel = 3;
                    G.TheGame.StartGame(G.TheGame.FinalChallengeLevel);
                    return;
                }
                Respawn();
            }
        } // End of Update (...)

        /// <summary>
        /// Converts positions to pixels and shifts them left by drawoffset. The car uses origin
        /// (0,0), so the chassis body origin is the texture's top-left corner. Wheels use origin
        /// (radius, radius), which centres each wheel texture on its body when the texture is
        /// 2*radius pixels wide.
        /// </summary>
        public override void Draw(SpriteBatch batch, int drawoffset)
        {
            Vector2 drawoVec = new Vector2(drawoffset, 0.0f);
            batch.Draw(GraphicsTextures[currentGraphics], this.chasis.Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - drawoVec,
                null, carColor, this.chasis.Rotation, new Vector2(0, 0), 1f,
                SpriteEffects.None, 0);

            for (int c = 0; c < numWheels; c++)
            {
                batch.Draw(WheelTextures[c],
                    wheels[c].Position * G.GameSettings.SCALE_PHYSICS_TO_GRAPHICS - drawoVec,
                    null, Color.White, this.wheels[c].Rotation, new Vector2(wheelRadius[c], wheelRadius[c]), 1f,
                    SpriteEffects.None, 0);


            }
        } // End of Draw (...)

    } // End of Car
}
