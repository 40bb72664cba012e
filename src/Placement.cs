/*
 * Describes one object placed in a level. Placements form a singly linked list through Next,
 * record their LevelLayer, and hold an InList value that starts at -1. The empty virtual hooks for
 * loading, per-frame update, projectile hits and drawing are overridden by subclasses to give the
 * object its behaviour.
 */
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Joints;
using System.IO;

namespace Cars
{
    public class Placement
    {
        private Placement next;

        public Placement Next 
        {
            get { return next; }
            set { next = value; }
        }

        private LevelLayer ownerLayer;
        public LevelLayer OwnerLayer
        {
            get { return ownerLayer; }
            set { ownerLayer = value; }
        }

        private int inList;

        public int InList
        {
            get { return inList; }
            set { inList = value; }
        }

        public Placement()
        {
            next = null;
            inList = -1;
            ownerLayer = null;

        }

        /// <summary>
        /// Receives the open reader so a subclass can read its own settings; the base reads nothing
        /// and leaves the stream position as it was.
        /// </summary>
        public virtual void LoadInfo(StreamReader sr)
        {

        }

        public virtual void Update(GameTime gameTime, bool bFinished)
        {

        }

        public virtual void HitByProjectile(Projectile proj)
        { 

        }

        public virtual void Draw(SpriteBatch batch, int drawoffset)
        {

        }
    }
}
