/*
 * Plain records describing placeable objects: PlacementInfo holds a type code, tint, texture and
 * collision polygons, and PhysicsInfo adds an image name and density and marks itself
 * TYPE_PHYSICS.
 */
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Cars
{
    public class PlacementInfo
    {
        public const int TYPE_PHYSICS = 0;
        public const int TYPE_ENEMY = 1;

        public int TYPE;

        public Color COLOUR;

        public Texture2D TEXTURE;

        public List<Vertices> COLLISION;

        public PlacementInfo()
        {
        }

    }  // End of PlacementInfo

    public class PhysicsInfo : PlacementInfo
    {
        public string IMAGE_NAME;

        public float DENSITY;

        public PhysicsInfo() : base()
        {
            TYPE = TYPE_PHYSICS;
        }
    } // End of PhysicsInfo
}
