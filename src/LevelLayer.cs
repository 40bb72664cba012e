/*
 * A side-scrolling level layer built from a strip of 1280 by 720 screens. LoadLayer reads the
 * layer's text file and allocates the per-strip arrays, so it has to run before the other methods.
 * CheckScreenAddRemove is driven by the player's x position. It adds each strip's compound
 * collision body to the shared physics world as the player nears it and removes the body as the
 * player moves away. Adding a strip can also spawn placed objects from a placement image, and
 * those objects stay. Update advances the placed objects and the falling text particles, and Draw
 * renders the current and next screen at the given scroll offset.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using FarseerPhysics.Dynamics; // Farseer
using FarseerPhysics.Factories; // Farseer
using FarseerPhysics.Common; // Farseer
using FarseerPhysics.Dynamics.Contacts; // Farseer

namespace Cars
{
	public class LevelLayer
	{
		/// <summary>
		/// Hard cap on the particle array; AddParticle ignores calls once this many exist.
		/// </summary>
		const int MAX_PARTICLES = 30;
		SpriteBatch spriteBatch;
		Texture2D[] levelScreens; // images, each 1 instance of these
		string[] screenNames; // names
		List<Vertices>[] collisionList; // polygons, each 1 instance of these
		Texture2D[] objectPlacements; // images, each an instance of these

		/// <summary>
		/// One entry per strip, read from the file, selecting which placement image seeds that
		/// strip.
		/// </summary>
		int[] placementIdxs; // each idx has index into the objectPlacements
		int numPlacementImages;
		int numIdxs; // the number of screens referenced
		/// <summary>
		/// Maps each strip to an index shared by levelScreens and collisionList; it is -1 when the
		/// strip name matched no screen name.
		/// </summary>
		int[] screenIdxs; // reference to screen and collision index from idx

		/// <summary>
		/// Keeps a strip's body from being created twice or removed when it is absent.
		/// </summary>
		bool[] idxAddedToWorld;
		Body[] anchorBody; // carrys each one of the compound bodies in a level
		/// <summary>
		/// Per strip, the head of a singly linked list of placements chained through
		/// Placement.Next.
		/// </summary>
		Placement[] objectLists;

		Vector2[] particlePos = new Vector2[MAX_PARTICLES];
		Color renderColour = new Color();
		int numParticles;
		float particleSpeed;
		float particleAddChance;


		int collisionType;
		int blendType;
		int layerIdx;

		int numNames;

		string particleString;


		bool supportsObjects;

		bool runningParticles;

		/// <summary>
		/// The scroll offset from the last Draw, so new particles spawn relative to the current
		/// view.
		/// </summary>
		float lastOffset;

		public int NumIdxs
		{
			get { return numIdxs; }
			set { numIdxs = value; }
		}


		public LevelLayer(Texture2D[] screens, List<Vertices>[] collision, string[] names, int numN, int id)
		{
			numIdxs = 0;
			numPlacementImages = 0;
			levelScreens = screens;
			collisionList = collision;
			screenNames = names;
			numNames = numN;
			supportsObjects = false;
			layerIdx = id;
			numParticles = 0;
			particleString = "Particle";
			particleSpeed = 100.0f;
			particleAddChance = 0.008f;
			runningParticles = false;
		}

		public void StartParticles( string st )
		{
			particleString = st;
			runningParticles = true;
		}

		/// <summary>
		/// Resetting the count is enough, since only the first numParticles positions are moved or
		/// drawn.
		/// </summary>
		public void StopParticles()
		{
			runningParticles = false;
			numParticles = 0;
		}

		public void AddParticle()
		{
			if ( numParticles >= MAX_PARTICLES ) return;
			// xv falls in [-100, 1280), slightly wider than one screen. Adding lastOffset puts it
			// in level coordinates, and y -150 starts it above the top edge.
			float xv = -100.0f + ((float)G.TheGame.GeneralRandom.NextDouble() * 1380.0f);
			particlePos[numParticles] = new Vector2( xv + lastOffset, -150.0f);
			numParticles++;
		}

		public void RunParticles( float time )
		{
			for(int i = 0; i < numParticles; i++)
			{
				particlePos[i] = particlePos[i] + new Vector2( 0.0f, particleSpeed * time);
				// Particles past the bottom wrap to the top instead of being removed, so the count
				// only grows. At speed 100 and a 0.016 s frame, each moves 1.6 pixels.
				if (particlePos[i].Y > 720.0f) particlePos[i].Y = -150.0f;
			}
			if( numParticles < MAX_PARTICLES )
			{
				// With a chance of 0.008 per call, about one particle is added per 125 calls until
				// the cap is reached.
				if( (float)G.TheGame.GeneralRandom.NextDouble() < particleAddChance )
				{
					AddParticle( );
				}
			}
		}

		public void AddToObjectList(int idx, Placement pl)
		{
			// A placement can belong to only one list. New entries are prepended, so list order is
			// the reverse of insertion.
			if ( pl.InList >= 0 ) return; // already in a list
			pl.Next = objectLists[idx];
			objectLists[idx] = pl;
			pl.InList = idx;
			pl.OwnerLayer = this;
		}

		/// <summary>
		/// The pixel colour is looked up in the game settings. Physics and enemy types are built
		/// and listed, and any other type or an unknown colour adds nothing.
		/// </summary>
		public void AddPlacementObject( int idx, Vector2 GraphicsPos, Color lookup )
		{
			PlacementInfo info = G.GameSettings.FindPlacement(lookup);
			if ( info == null ) return; // no object to add
			Vector2 physicsPos = G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS * GraphicsPos;
			if ( info.TYPE == PlacementInfo.TYPE_PHYSICS )
			{
				PhysicsInfo pinfo = (PhysicsInfo)info;
				Physics ph = new Physics();

				ph.Setup( pinfo, physicsPos );
				AddToObjectList( idx, ph );
				return;
			}
			if ( info.TYPE == PlacementInfo.TYPE_ENEMY )
			{
				EnemyInfo einfo = (EnemyInfo)info;
				Enemy enemy = new Enemy();

				enemy.Setup( einfo, physicsPos );
				AddToObjectList( idx, enemy );
				return;

			}
		}

		/// <summary>
		/// Each pixel with nonzero alpha becomes one object, and one pixel spans 10 graphics units.
		/// For example, pixel (3,5) on strip 2 maps to graphics position (2590, 50).
		/// </summary>
		public void AddPlacementObjects(int inIdx)
		{
			int idx = placementIdxs[inIdx];
			int w = objectPlacements[idx].Width;
			int h = objectPlacements[idx].Height;
			Color[] data = new Color[w*h];
			// The pixels come back row by row, hence the index x + y*w below.
			objectPlacements[idx].GetData < Color >( data );
			for ( int x = 0; x < w; x++ )
			{
				for ( int y = 0; y < h; y++ )
				{
					Color look = data[x + y*w];
					if ( look.A > 0 )
					{
						// lookup the actual item
						Vector2 newPos = new Vector2(x * 10, y * 10);
						newPos += new Vector2(inIdx * 1280, 0);
						AddPlacementObject( inIdx, newPos, look );
					}
				}
			}
		}

		public void AddIdxScreenToWorld(int i)
		{
			if ( idxAddedToWorld[i] ) return; // already there
			// Builds one compound body from every collision polygon of this strip's screen, with
			// density 10.
			anchorBody[i] = BodyFactory.CreateCompoundPolygon( G.MainScreen.World, collisionList[screenIdxs[i]], 10.0f );
			anchorBody[i].CollisionCategories = ((Category)collisionType);
			anchorBody[i].CollidesWith = Category.All;
			anchorBody[i].Friction = 1.0f;
			// Strip i sits i screen widths along x, converted to physics units.
			anchorBody[i].Position = new Vector2( 1280.0f * G.GameSettings.SCALE_GRAPHICS_TO_PHYSICS *  i, 0.0f );
			// Objects are spawned only while the strip's list is empty. Objects that already exist
			// are not duplicated when the screen is added again, but a strip whose image yielded
			// none is rescanned on every add.
			if ( supportsObjects && objectLists[i] == null ) AddPlacementObjects(i); // objects stay in the world when the screen goes
			idxAddedToWorld[i] = true;
		}

		public void RemoveIdxScreenFromWorld(int i)
		{
			if ( !idxAddedToWorld[i] ) return; // it's not in
			// Only the collision body leaves the world; the strip's placed objects remain listed
			// and keep updating.
			G.MainScreen.World.RemoveBody( anchorBody[i] );
			idxAddedToWorld[i] = false;
		}

		/// <summary>
		/// rel is the left edge of strip i in physics units. check is that edge's distance ahead of
		/// the player when positive, or behind when negative. Present strips are compared with the
		/// remove distances and absent strips with the add distances.
		/// </summary>
		public void CheckScreenAddRemove(float playerX)
		{
			float rel = 0.0f;
			for(int i = 0; i < numIdxs; i++)
			{
				float check = rel - playerX;
				if ( idxAddedToWorld[i] )
				{
					if( check > 0.0f )
					{
						if( check > G.GameSettings.DISTANCE_AHEAD_TO_REMOVE_SCREENS ) RemoveIdxScreenFromWorld(i);
					}
					else
					{
						if( -check > G.GameSettings.DISTANCE_BEHIND_TO_REMOVE_SCREENS ) RemoveIdxScreenFromWorld(i);
					}
				}
				else
				{
					if( check > 0.0f )
					{
						if( check < G.GameSettings.DISTANCE_AHEAD_TO_ADD_SCREENS ) AddIdxScreenToWorld(i);
					}
					else
					{
						if( -check < G.GameSettings.DISTANCE_BEHIND_TO_ADD_SCREENS ) AddIdxScreenToWorld(i);
					}
				}
				rel += G.GameSettings.PHYSICS_SCREEN_WIDTH;
			}
		}

		/// <summary>
		/// Adds every strip regardless of the player's distance.
		/// </summary>
		public void AddAllScreensToWorld()
		{
			for(int i = 0; i < numIdxs; i++)
			{
				AddIdxScreenToWorld(i);
			}
		}

		/// <summary>
		/// Reads the file twice: the first pass counts strip lines to size the arrays, and the
		/// second fills them and reads the settings that follow.
		/// </summary>
		public void LoadLayer(string fileName, string dir)
		{
			spriteBatch = new SpriteBatch(G.TheGame.GraphicsDevice);
			// Work though layer ( Header stuff and strip )
			numIdxs = 0;
			using ( System.IO.StreamReader st = new System.IO.StreamReader(fileName) )
			{
				string str = st.ReadLine(); // Header
				str = st.ReadLine(); // First strip name or End_::
				while ( str.StartsWith("//") ) str = st.ReadLine();
				while ( !str.StartsWith("_END_") )
				{
					str = st.ReadLine(); // start of of data ( and check for comment lines
					while ( str.StartsWith("//") ) str = st.ReadLine();
					numIdxs++; // added a strip
					
				}
			}
			screenIdxs = new int[numIdxs];
			anchorBody = new Body[numIdxs];
			idxAddedToWorld = new bool[numIdxs];

			// Load everything for real
			using( System.IO.StreamReader st = new System.IO.StreamReader(fileName) )
			{
				int idx = 0;
				string str = st.ReadLine(); // Header
				str = st.ReadLine(); // First strip name or End_::
				while ( str.StartsWith("//") ) str = st.ReadLine();
				while ( !str.StartsWith("_END_") )
				{
					// Convert names to indices
					int j = -1;
					// Linear search by exact string match; the first matching name wins.
					for(int i = 0; i < numNames; i++)
					{
						if( screenNames[i] == str )
						{
							j = i;
							break;
						}
					}
					screenIdxs[idx] = j;
					idxAddedToWorld[idx] = false;

					str = st.ReadLine(); // start of of data ( and check for comment lines
					while ( str.StartsWith("//") ) str = st.ReadLine();
					idx++;
				}
				// After _END_, each setting is a label line, which is ignored, followed by a value
				// line, in this fixed order.
				str = st.ReadLine(); // Collision line name
				str = st.ReadLine(); // Collision type number
				collisionType = Convert.ToInt32(str);
				str = st.ReadLine(); // Blend type name
				str = st.ReadLine(); // Blend type number
				blendType = Convert.ToInt32(str);
				str = st.ReadLine(); // Colour name
				str = st.ReadLine(); // Colour R number
				renderColour.R = Convert.ToByte(str);
				str = st.ReadLine(); // Colour G number
				renderColour.G = Convert.ToByte(str);
				str = st.ReadLine(); // Colour B number
				renderColour.B = Convert.ToByte(str);
				str = st.ReadLine(); // Colour A number
				renderColour.A = Convert.ToByte(str);
				str = st.ReadLine(); // Supports Object name
				str = st.ReadLine(); // Supports Object true or false
				// Convert.ToBoolean accepts "true" or "false" in any case and throws
				// FormatException otherwise.
				supportsObjects = Convert.ToBoolean(str);
				if( supportsObjects )
				{
					str = st.ReadLine(); // Placement images to load
					str = st.ReadLine(); // number to load
					numPlacementImages = Convert.ToInt32(str);
					objectPlacements = new Texture2D[numPlacementImages];
					placementIdxs = new int[numIdxs];
					objectLists = new Placement[numIdxs];
					// Header line, read and discarded.
					str = st.ReadLine(); // List to do 1 per screen setup
					for(int i = 0; i < numPlacementImages; i++ )
					{
						str = st.ReadLine();
						while( str.StartsWith("//") )
						{
							str = st.ReadLine(); // dump comments at end of list
						}
						// Placement images load through the content pipeline from the Placement
						// folder under dir.
						string temp = dir + "Placement/" + str;
						objectPlacements[i] = G.TheGame.Content.Load<Texture2D>(temp);
					}
					// Another header line is discarded before the per-strip list.
					str = st.ReadLine();
					for(int strip = 0; strip < numIdxs; strip++ )
					{
						str = st.ReadLine();
						while( str.StartsWith("//") )
						{
							str = st.ReadLine(); // dump comments at end of list
						}
						// One integer per strip, indexing objectPlacements.
						placementIdxs[strip] = Convert.ToInt32(str);
						objectLists[strip] = null;
					}
				}



			}

		}

		public void Update(GameTime gameTime)
		{
			float frametime = (float)gameTime.ElapsedGameTime.TotalSeconds;
			if( supportsObjects )
			{
				for(int idx = 0; idx < numIdxs; idx++)
				{
					// Every placement is updated, including those on strips whose collision body
					// is currently out of the world.
					for(Placement pl = objectLists[idx]; pl != null; pl = pl.Next )
					{
						pl.Update( gameTime, false );
					}
				}
			}
			if( runningParticles )
			{
				RunParticles( frametime );
			}
		}

		public void Draw(int drawOffset)
		{
			// Kept for AddParticle, which positions new particles in level space.
			lastOffset = drawOffset;
			// draw ever frame item
			if( blendType == 0 ) spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );
			else spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.Additive );

			// Integer division gives the strip at the left edge of the view. For drawOffset 2000,
			// normalIdx is 1 and screenCenter is 720, so strip 1 is drawn at x -720 and strip 2 at
			// x 560.
			int normalIdx = drawOffset / 1280;
			if(normalIdx < 0) normalIdx = 0; // being smart
			// particles
			for(int i = 0; i < numParticles; i++ )
			{
				Vector2 orginPos = new Vector2(0.0f, 0.0f);
                // Converts the particle's level x into screen x.
                Vector2 particlePosDraw = new Vector2(particlePos[i].X - drawOffset, particlePos[i].Y);
				string setString = particleString;
				spriteBatch.DrawString( Images.FontMenuTitle, setString, particlePosDraw, renderColour, 0.0f,
									orginPos, 1.0f, SpriteEffects.None, 0.5f );
			}
			
			// Once the offset passes the last strip, no screen image is drawn.
			if( normalIdx < numIdxs )
			{
				int screenCenter = drawOffset - (1280 * normalIdx);
				Rectangle existRec = new Rectangle(-screenCenter, 0, 1280, 720);
				// Define the location and colour
				spriteBatch.Draw( levelScreens[screenIdxs[normalIdx]], existRec, renderColour );
				if( G.GameSettings.DRAW_COST_INFO )
				{
					Vector2 orginPos = new Vector2(0.0f, 0.0f);
					Vector2 dpos = new Vector2(70.0f + (250.0f * layerIdx), 70.0f);
					// The displayed cost is the number of collision polygons in this strip's
					// screen.
					string setString = "COST: " + collisionList[screenIdxs[normalIdx]].Count;
					spriteBatch.DrawString( Images.FontMenu, setString, dpos, renderColour, 0.0f,
										orginPos, 1.0f, SpriteEffects.None, 0.5f );
				}
				int rightScreenIdx = normalIdx + 1;
				if( rightScreenIdx < numIdxs )
				{
					Rectangle rightScreenPos = new Rectangle(1280 - screenCenter, 0, 1280, 720);
					spriteBatch.Draw( levelScreens[screenIdxs[rightScreenIdx]], rightScreenPos, renderColour );
				}
			}

			// Deferred mode draws in call order, so objects appear over the screens and particles.
			if( supportsObjects )
			{
				for(int idx = 0; idx < numIdxs; idx++)
				{
					for(Placement pl = objectLists[idx]; pl != null; pl = pl.Next )
					{
						pl.Draw(spriteBatch, drawOffset);
					}
				}
			}


			spriteBatch.End();
		}
	}
}
