/*
 * Runs a per-step collision simulation over bodies that register again every step. Update adds
 * gravity to each body's pending move. It then resolves the Y axis and the X axis in separate
 * passes. Each pass applies one axis of every ProposedChange, finds overlapping pairs in three
 * overlapping horizontal bands, orders them by distance, and lets PushBodies run the bodies'
 * handlers and push or revert the mover. At the end the engine logs rectangles for debug drawing
 * and empties its body list, so each CollisionBody must call InCollisionStep again before the next
 * Update.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static ProjectCrimsonNinja.Tools;
#endregion

namespace ProjectCrimsonNinja
{
    public class CollisionEngine
    {
        #region Variables
        /// <summary>
        /// Static, so it is shared by every engine instance and replaced by each constructor. It
        /// holds only the bodies registered since the last Update.
        /// </summary>
        static List<CollisionBody> bodyList;
        EngineComponent handler;
        /// <summary>
        /// Candidate pairs for the current axis pass, rebuilt by each CollisionStep.
        /// </summary>
        CollisionList collisionList;
        /// <summary>
        /// Smallest top and largest bottom of all registered rectangles, recomputed by each
        /// CollisionStep.
        /// </summary>
        int upper, lower;
        List<CollisionBody> upperList;
        List<CollisionBody> middleList;
        List<CollisionBody> lowerList;
		/// <summary>
		/// Bodies added through AddFrame, removed at the end of the step they were added in.
		/// </summary>
		List<CollisionBody> framesToRemove;
		/// <summary>
		/// Scratch list of non-static bodies, filled and emptied within each Update.
		/// </summary>
		List<CollisionBody> actives;

        /// <summary>
        /// Added to the ProposedChange of each enabled non-static body every step. Because it is
        /// static, a change affects every engine until ResetGravity restores (0, 10).
        /// </summary>
        public static Point Gravity;
		/// <summary>
		/// Rectangles logged by Update and consumed and cleared by Draw.
		/// </summary>
		List<Rectangle> rectanglesToDraw;
        #endregion

		#region Constructor
		public CollisionEngine(EngineComponent handler)
        {
            bodyList = new List<CollisionBody>();
            upperList = new List<CollisionBody>();
            middleList = new List<CollisionBody>();
            lowerList = new List<CollisionBody>();
			framesToRemove = new List<CollisionBody>();
			collisionList = new CollisionList();
			actives = new List<CollisionBody>();
			rectanglesToDraw = new List<Rectangle>();

			ResetGravity();

			this.handler = handler;
        }
		#endregion

		#region Methods
		public void Update(GameTime gameTime)
        {
			// Non-static bodies are gathered first, so InstantiateTiles runs only after the
			// enumeration of bodyList has finished. This way any body it registers cannot
			// invalidate a foreach in progress.
			foreach (CollisionBody body in bodyList)
			{
				if(body.IsStatic == false)
				{
					actives.Add(body);
				}
			}

			foreach(CollisionBody body in actives)
			{
				TileManager.InstantiateTiles(body);
			}

			actives.Clear();

			foreach(CollisionBody body in bodyList)
			{
				// Cleared here and set again by PushBodies, only for pairs whose collision was
				// accepted this step.
				body.LastTouched = false;
			}

			//Apply the forces (change the internal position variable but not the body)
            foreach (CollisionBody body in bodyList)
            {
                // Gravity only adds to ProposedChange, and nothing moves until the axis passes
                // below. With the default (0, 10), a body that called Move(3, 0) this frame ends
                // with a pending (3, 10).
                if (body.Disabled == false && body.IsStatic == false)
                {
                    if (body.IgnoreYGravity == false)
                    {
                        body.Move(0, Gravity.Y);
                    }
                    if (body.IgnoreXGravity == false)
                    {
                        body.Move(Gravity.X, 0);
                    }
                }
            }
			
            #region Double Pass Collision Resolution
            //Change body's position and rectangle for the Y pass
            for (int x = 0; x < bodyList.Count; x++)
            {
                // Only the Y part of each pending move is applied first. A body landing on a floor
                // is stopped vertically without losing its horizontal motion, which the X pass
                // applies later.
                bodyList[x].Internal_UpdateY(true);
            }

            //Run collision check
            CollisionStep(true);

            //Return to proper position in preparation for the next pass
            for (int y = 0; y < bodyList.Count; y++)
            {
                // Drops the Y part of ProposedChange so that neither the X pass nor the next frame
                // applies it again. The position keeps whatever the Y pass resolved.
                bodyList[y].Internal_UpdateY(false);
            }

            //Change body's position and rectangle for the X pass
            for (int x = 0; x < bodyList.Count; x++)
            {
                bodyList[x].Internal_UpdateX(true);
            }

            //Run collision check
            CollisionStep(false);

            //Set all persistant bodies to the correct positions
            for (int y = 0; y < bodyList.Count; y++)
            {
                bodyList[y].Internal_UpdateX(false);
            }
            #endregion

			//Remove frame objects from bodyList
			for (int x = 0; x < framesToRemove.Count; x++)
			{
				// Frame bodies leave bodyList before logging, so the second logging loop below
				// does not draw them twice.
				RemoveBody(framesToRemove[x]);
			}

			//Add all rectangles to the log to be drawn
			foreach(CollisionBody body in framesToRemove)
			{
				rectanglesToDraw.Add(body.Rectangle);
			}

			foreach(CollisionBody body in bodyList)
			{
				rectanglesToDraw.Add(body.Rectangle);
			}

			//Clear the frameToRemove list
			framesToRemove.Clear();
			
			//Clear the body list, bodies register again each step
			bodyList.Clear();


        }
        /// <summary>
        /// Resolves overlaps for one axis. Every enabled body is sorted into bands, each band is
        /// scanned for intersecting pairs, and the pairs are handled closest first.
        /// </summary>
        public void CollisionStep(bool vertical)
        {
			//Determine borders for quadrant methodology
			FindUpperAndLowerBounds();

			//Reset the lists
			collisionList.ClearList();

            //Add them to the checking list
            CheckList(upperList);
			CheckList(middleList);
			CheckList(lowerList);

            //Sort that so we first deal with the closest collision found
            SortByDistance();

            //Evaluate
            for (int x = 0; x < collisionList.BodyList1.Count; x++)
            {
                // Rectangles are rebuilt from Position, and the overlap is tested again before
                // resolving. An earlier push in this loop may already have moved either body. A
                // pair can also appear twice when both bodies share two bands, and a pair no
                // longer overlapping is skipped.
                collisionList.BodyList1[x].UpdateRectangle();
                collisionList.BodyList2[x].UpdateRectangle();

                if (collisionList.BodyList1[x].Rectangle.Intersects(collisionList.BodyList2[x].Rectangle))
                {
                    // Each non-static side is resolved as the mover, so two moving bodies each get
                    // a PushBodies call with the roles swapped. A static body is never moved.
                    if (collisionList.BodyList1[x].IsStatic == false)
                    {
                        PushBodies(collisionList.BodyList1[x], collisionList.BodyList2[x], vertical);
                    }
                    if (collisionList.BodyList2[x].IsStatic == false)
                    {
                        PushBodies(collisionList.BodyList2[x], collisionList.BodyList1[x], vertical);
					}
                }
            }
        }
		/// <summary>
		/// Draws the rectangles logged by the last Update in red when draw is true. The log is
		/// cleared either way, so it does not grow while debug drawing is off.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, bool draw)
		{
			if(draw)
			{     
				foreach (Rectangle rectangle in rectanglesToDraw)
				{
					spriteBatch.Draw(handler.Game.Content.Load<Texture2D>("assets/etc/collision"), rectangle, null, Color.Red);
				}
			}

			rectanglesToDraw.Clear();
		}
		/// <summary>
		/// Reorders the pair lists by the distance between the two bodies' Positions, smallest
		/// first. It is an insertion sort: each distance goes in front of the first placed distance
		/// that is strictly larger, or else at the end, so equal distances keep their found order.
		/// For distances 5, 2, 7: 5 is appended, 2 is inserted before it, and 7 is appended, giving
		/// 2, 5, 7.
		/// </summary>
		private void SortByDistance()
        {
            List<CollisionBody> newOnes = new List<CollisionBody>();
            List<CollisionBody> secondBody = new List<CollisionBody>();

            List<float> dists = new List<float>();

            for (int x = 0; x < collisionList.BodyList1.Count; x++)
            {
                // These positions already include the axis part applied for the current pass.
                Vector2 pos1 = collisionList.BodyList1[x].Position;
                Vector2 pos2 = collisionList.BodyList2[x].Position;
                float distance = 0;

                Vector2.Distance(ref pos1, ref pos2, out distance);

                dists.Add(distance);
            }

            List<float> newdists = new List<float>();
            //Sort them so that the first attemtped collision is where the objects started out closer together
            for (int x = 0; x < dists.Count; x++)
            {
                bool added = false;
                //Sort
                for (int y = 0; y <= newdists.Count; y++)
                {
                    if (y != 0 && newdists[y - 1] > dists[x])
                    {
                        newdists.Insert(y-1, dists[x]);
                        newOnes.Insert(y-1, collisionList.BodyList1[x]);
                        secondBody.Insert(y-1, collisionList.BodyList2[x]);
                        added = true;
                        break;
                    }
                }

                if (added == false)
                {
                    newdists.Add(dists[x]);
                    newOnes.Add(collisionList.BodyList1[x]);
                    secondBody.Add(collisionList.BodyList2[x]);
                }
            }

			// All three lists received the same insertions, so the pairing by index survives the
			// swap.
			collisionList.BodyList1 = newOnes;
			collisionList.BodyList2 = secondBody;
        }
        /// <summary>
        /// Resolves body1 as the mover against body2 along one axis. With no pending change on that
        /// axis, body1 only gets an AfterCollision with NONE. Otherwise both BeforeCollision
        /// handlers are asked, each told the direction from its own side; body1 moving DOWN means
        /// body2 hears UP. If either answers false, the overlap is left alone. Accepted contacts
        /// fire both AfterCollision handlers. Then body1 is pushed out of a static body2, or its
        /// pending move on that axis is undone.
        /// </summary>
        private void PushBodies(CollisionBody body1, CollisionBody body2, bool vertical)
        {
            if ((vertical && body1.ProposedChange.Y == 0) || (!vertical && body1.ProposedChange.X == 0))
            {
				body1.AfterCollision(body1, body2, VecDirection.NONE);
                return;
            }

            #region Moving Vertically
            if (vertical)
            {
                //Moving down
                if (body1.ProposedChange.Y > 0)
                {
                    //Run the before and after logic
                    bool response = body1.BeforeCollision(body1, body2, VecDirection.DOWN);
                    // Invoking a multicast delegate returns only the last handler's result. Since
                    // the default handler is attached first, an actor's own handler decides the
                    // answer.
                    bool response2 = body2.BeforeCollision(body2, body1, VecDirection.UP);

                    // A refusal also skips setting LastTouched.
                    if (response == false || response2 == false)
                    {
						return;
                    }

                    body1.AfterCollision(body1, body2, VecDirection.DOWN);
                    body2.AfterCollision(body2, body1, VecDirection.UP);

                    //We've decided we're moving the present body and that the second is static
                    if (body1.IsStatic == false && body2.IsStatic == true)
                    {
                        // Steps body1 up one pixel at a time until it clears the static body.
                        Pushing(body1, body2, 0, -1, 0);
                    }

                    //However, if we've decided that we're resetting the principle body, reset it
                    else if (body2.Position.Y > body1.Position.Y)
                    {
                        // Between two moving bodies, body1 gives back its whole Y move only when
                        // body2's center lies below it, ahead in its downward path. Otherwise
                        // body1 is left where it is.
                        body1.Internal_ResetY();
                    }
                }

                //Moving Up
                else
                {
                    //Run the before and after logic
                    bool response = body1.BeforeCollision(body1, body2, VecDirection.UP);
                    bool response2 = body2.BeforeCollision(body2, body1, VecDirection.DOWN);

                    if (response == false || response2 == false)
                    {
						return;
                    }

                    body1.AfterCollision(body1, body2, VecDirection.UP);
                    body2.AfterCollision(body2, body1, VecDirection.DOWN);

                    //We've decided we're moving the present body and that the second is static
                    if (body1.IsStatic == false && body2.IsStatic == true)
                    { 
                        Pushing(body1, body2, 0, 1, 0);
                    }

                    //However, if we've decided that we're resetting the principle body, reset it
                    else if (body2.Position.Y < body1.Position.Y)
                    {
                        body1.Internal_ResetY();
                    }
                }
            }
            #endregion

            #region Moving Horizontally
            else
            {
                //Moving Right
                if (body1.ProposedChange.X > 0)
                {
                    //Run the before and after logic
                    bool response = body1.BeforeCollision(body1, body2, VecDirection.RIGHT);
                    bool response2 = body2.BeforeCollision(body2, body1, VecDirection.LEFT);

                    if (response == false || response2 == false)
                    {
						return;
                    }

                    body1.AfterCollision(body1, body2, VecDirection.RIGHT);
                    body2.AfterCollision(body2, body1, VecDirection.LEFT);

                    //We've decided we're moving the present body and that the second is static
                    if (body1.IsStatic == false && body2.IsStatic == true)
                    {
                        Pushing(body1, body2, -1, 0, 0);
                    }

                    //However, if we've decided that we're resetting the principle body, reset it
                    else if (body2.Position.X > body1.Position.X)
                    {
                        body1.Internal_ResetX();
                    }
                }

                //Moving Left
                else
                {
                    //Run the before and after logic
                    bool response = body1.BeforeCollision(body1, body2, VecDirection.LEFT);
                    bool response2 = body2.BeforeCollision(body2, body1, VecDirection.RIGHT);

                    if (response == false || response2 == false)
                    {
						return;
                    }

                    body1.AfterCollision(body1, body2, VecDirection.LEFT);
                    body2.AfterCollision(body2, body1, VecDirection.RIGHT);

                    //We've decided we're moving the present body and that the second is static
                    if (body1.IsStatic == false && body2.IsStatic == true)
                    {

                        Pushing(body1, body2, 1, 0, 0);
                    }

                    //However, if we've decided that we're resetting the principle body, reset it
                    else if (body2.Position.X < body1.Position.X)
                    {
                        body1.Internal_ResetX();
                    }

                }
            }
            #endregion

			// Reached only for accepted contacts. The NONE case and refused contacts return
			// earlier.
			body1.LastTouched = true;
			body2.LastTouched = true;
		}
        /// <summary>
        /// Moves body1 by (x, y) pixels per step until its rectangle stops intersecting body2's,
        /// and gives up after 100 steps even if they still overlap. pushes is the starting count.
        /// Rectangle.Intersects is false for rectangles that only share an edge, so a body sunk 4
        /// pixels into a floor is freed after four upward steps and rests flush on it.
        /// </summary>
        private void Pushing(CollisionBody body1, CollisionBody body2, int x, int y, int pushes)
        {
			while (true)
			{
				if (pushes >= 100)
					break;

				body1.Internal_PositionChange(new Vector2(body1.Position.X + x, body1.Position.Y + y));

				if (!body1.Rectangle.Intersects(body2.Rectangle))
				{
					break;
				}
				else
				{
					pushes +=1;
				}
			}
        }
        /// <summary>
        /// Queues every intersecting pair in one band once. RecursiveCheck(x, x) compares list[x]
        /// with list[x] down to list[0], and the self comparison is rejected. For three bodies this
        /// checks 1 with 0, 2 with 1, and 2 with 0.
        /// </summary>
        private void CheckList(List<CollisionBody> list)
        {
            for (int x = 0; x < list.Count; x++)
            {
                RecursiveCheck(x, x, list);
            }
        }
        /// <summary>
        /// Recursion depth grows with i, one call per lower index. A pair is queued only if at
        /// least one body is non-static, neither body lists the other's CollisionNumber in
        /// NoCollisionWith, and their current rectangles intersect.
        /// </summary>
        private void RecursiveCheck(int i, int j, List<CollisionBody> list)
        {
            if (j < 0)
            {
                return;
            }
			else
			{
				if(list[i].IsStatic == false || list[j].IsStatic == false)
				{
					if (!list[i].NoCollisionWith.Contains(list[j].CollisionNumber) && !list[j].NoCollisionWith.Contains(list[i].CollisionNumber))
					{
						if(list[i].Rectangle.Intersects(list[j].Rectangle) && list[i] != list[j])
						{
							collisionList.AddEntry(list[i], list[j]);
						}
					}
				}
				RecursiveCheck(i, j-1, list);
			}
        }
        /// <summary>
        /// Splits the vertical extent of the registered bodies into three equal bands and files
        /// each enabled body into every band it reaches. Disabled bodies therefore never enter a
        /// pair. A value of 0 in upper or lower is treated as not yet set. For tops from 100 and
        /// bottoms up to 400, segment is 100 and the bounds are 200 and 300, so a body spanning 180
        /// to 220 goes into both the upper and middle lists.
        /// </summary>
        private void FindUpperAndLowerBounds()
        {
            upper = 0;
            foreach (CollisionBody body in bodyList)
            {
                if (body.Rectangle.Top < upper || upper == 0)
                {
                    upper = body.Rectangle.Top;
                }
            }

            lower = 0;
            foreach (CollisionBody body in bodyList)
            {
                if (body.Rectangle.Bottom > lower || lower == 0)
                {
                    lower = body.Rectangle.Bottom;
                }
            }

            int totalHeight = lower - upper;
            int segment = totalHeight / 3;
            int upperBound = upper + segment;
            int lowerBound = upper + segment * 2;

            upperList.Clear();
            middleList.Clear();
            lowerList.Clear();

            foreach (CollisionBody body in bodyList)
            {
				if(body.Disabled == false)
				{
					if (body.Rectangle.Top <= upperBound)
						upperList.Add(body);

					if(body.Rectangle.Bottom >= lowerBound)
						lowerList.Add(body);

					if ((body.Rectangle.Bottom >= upperBound && body.Rectangle.Top <= lowerBound) || (body.Rectangle.Top <= upperBound && body.Rectangle.Bottom >= lowerBound))
						middleList.Add(body);
				}
            }
        }
        /// <summary>
        /// Registers a body for the current step only, since Update empties the list afterwards.
        /// </summary>
        public void AddBody(CollisionBody body)
        {
            bodyList.Add(body);
        }
        public void RemoveBody(CollisionBody body)
        {
            bodyList.Remove(body);
        }
        /// <summary>
        /// Like AddBody, but the body is also removed at the end of the step. Any body whose
        /// IsFrameData is false makes it throw.
        /// </summary>
        public void AddFrame(CollisionBody body)
        {
            if (body.IsFrameData == true)
            {
                bodyList.Add(body);
                framesToRemove.Add(body);
            }
            else
            {
                throw (new Exception());
            }
        }
        static public void ResetGravity() { Gravity = new Point(0, 10); }
        #endregion
    }

    /// <summary>
    /// Holds candidate pairs as two parallel lists. Entry x pairs BodyList1[x] with BodyList2[x],
    /// so both lists must always change together.
    /// </summary>
    class CollisionList
    {
        #region Variables
        List<CollisionBody> bodyList1;
        List<CollisionBody> bodyList2;
        #endregion

        #region Accessors
        public List<CollisionBody> BodyList1
        {
            get
            {
                return bodyList1;
            }
            set
            {
                bodyList1 = value;
            }
        }
        public List<CollisionBody> BodyList2
        {
            get
            {
                return bodyList2;
            }
            set
            {
                bodyList2 = value;
            }
        }
        #endregion

        #region Constructor
        public CollisionList()
        {
            bodyList1 = new List<CollisionBody>();
            bodyList2 = new List<CollisionBody>();
        }
        #endregion

        #region Methods
        public void ClearList()
        {
            bodyList1.Clear();
            bodyList2.Clear();
        }
        public void AddEntry(CollisionBody body1, CollisionBody body2)
        {
            bodyList1.Add(body1);
            bodyList2.Add(body2);
        }
        #endregion



    }

    /// <summary>
    /// A rectangle centered on Position that moves by accumulating ProposedChange for the engine to
    /// apply. Bodies start static and of type DEFAULT, with handlers that accept every collision
    /// and do nothing afterwards.
    /// </summary>
    public class CollisionBody
    {
        #region Variables;
        #region Collision
        //Define this variable set to equal any function that you wish to fire off when this body collides with another body
        //If the function returns false the system assumes that no collision has occured.
        public delegate bool CollisionHandler(CollisionBody body1, CollisionBody body2, Vector2 direction);
        /// <summary>
        /// Never null after construction, because the constructor attaches DefaultOnCollision.
        /// Actors add their own handlers with +=.
        /// </summary>
        public CollisionHandler BeforeCollision;

        //This function is called after collision has been determined and done
        public delegate void PostCollision(CollisionBody body1, CollisionBody body2, Vector2 direction);
        public PostCollision AfterCollision;
        public enum CollisionType : int {Collision = 1, Player = 2, Enemy = 3, NegativeObject = 4, PlayerSword = 5, Hangrail = 6, Trigger = 7, DEFAULT = 999};
        #endregion

        #region Regular
        /// <summary>
        /// Only bodies with this set are accepted by CollisionEngine.AddFrame.
        /// </summary>
        public bool IsFrameData;

        Vector2 position;
        int height;
        int width;
        CollisionEngine engine;

        /// <summary>
        /// When set, the engine adds no horizontal gravity to this body; IgnoreYGravity does the
        /// same for vertical gravity.
        /// </summary>
        public bool IgnoreXGravity;
		/// <summary>
		/// The size given to the constructor, kept while Width and Height are changed or swapped.
		/// </summary>
		int originalWidth;
		int originalHeight;
        #endregion
        #endregion

        #region Accessors
        public Vector2 Position
        {
            get
            {
                return position;
            }
        }
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}
		public Rectangle Rectangle { get; set; }
        public bool IsStatic { get; set; }
        public List<CollisionType> NoCollisionWith { get; set; }
        public CollisionType CollisionNumber { get; set; }
        public float Rotation { get; set; }
        public CollisionEngine Engine
        {
            get
            {
                return engine;
            }
        }
        public bool IgnoreYGravity { get; set; }
		public int OriginalWidth
		{
			get
			{
				return originalWidth;
			}
		}
		public int OriginalHeight
		{
			get
			{
				return originalHeight;
			}
		}
        #endregion

        #region Constructor
        /// <summary>
        /// position is the body's center. Dimensions is set once here and is not updated by later
        /// size changes.
        /// </summary>
        public CollisionBody(CollisionEngine engine, int width, int height, Vector2 position)
            : base()
        {
            this.width = width;
			originalWidth = width;
            this.height = height;
			originalHeight = height;
            this.position = position;
            this.engine = engine;

            IsStatic = true;
            NoCollisionWith = new List<CollisionType>();
            CollisionNumber = CollisionType.DEFAULT;
            BeforeCollision += DefaultOnCollision;
            AfterCollision += DefaultAfterCollision;

            UpdateRectangle();
            Dimensions = new Vector2(width, height);
        }
        #endregion

        #region Methods
        public void UpdateRectangle()
        {
            // Centers the rectangle on the truncated position. A 33 by 32 body at (100.7, 50)
            // spans X 84 to 117 and Y 34 to 66, since 33 / 2 is 16.
            Rectangle = new Rectangle((int)position.X - Width / 2, (int)position.Y - Height / 2, Width, Height);
        }
        private bool DefaultOnCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            return true;
        }
        private void DefaultAfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {

        }
        public void Move(float xOffset, float yOffset)
        {
            // Nothing moves until CollisionEngine.Update applies ProposedChange, and repeated
            // calls within one frame add up.
            ProposedChange += new Vector2(xOffset, yOffset);
        }
        public void MoveToVector2(Vector2 movement)
        {
			// Sets the center immediately, outside the collision passes.
			Internal_PositionChange(movement);
        }
		public void FlipBody()
		{
			// Rectangle keeps the old shape until UpdateRectangle next runs.
			int tempheight = Width;
			Width = Height;
			Height = tempheight;
		}
		/// <summary>
		/// With flip true, applies the pending Y move. With flip false, drops it after the engine's
		/// Y pass and leaves the position where the pass put it.
		/// </summary>
		public void Internal_UpdateY(bool flip)
        {
            if (flip)
            {
                position.Y += ProposedChange.Y;
                UpdateRectangle();
            }
            else
            {
                ProposedChange.Y = 0;
                UpdateRectangle();
            }
        }
        public void Internal_UpdateX(bool flip)
        {
            if (flip)
            {
                position.X += ProposedChange.X;
                UpdateRectangle();
            }
            else
            {
                ProposedChange.X = 0;
                UpdateRectangle();
            }
        }
        /// <summary>
        /// Undoes the X part that Internal_UpdateX(true) applied. For example, position 110 with a
        /// pending 10 returns to 100.
        /// </summary>
        public void Internal_ResetX()
        {
            position.X -= ProposedChange.X;
            ProposedChange.X = 0;
            UpdateRectangle();
        }
        public void Internal_ResetY()
        {
            position.Y -= ProposedChange.Y;
            ProposedChange.Y = 0;
            UpdateRectangle();
        }
        public void Internal_PositionChange(Vector2 movement)
        {
            position = movement;
            UpdateRectangle();
        }
        /// <summary>
        /// Must be called before every engine Update for the body to take part, since the engine
        /// forgets its bodies after each step.
        /// </summary>
        public void InCollisionStep()
        {
            engine.AddBody(this);
		}
		#endregion

		#region Update Variables
		/// <summary>
		/// Pending movement for the current step, filled by Move and gravity and consumed one axis
		/// at a time by the engine.
		/// </summary>
		public Vector2 ProposedChange;
		public Vector2 Dimensions;

		/// <summary>
		/// Disabled bodies get no gravity and are left out of every collision band, so they neither
		/// collide nor fire handlers.
		/// </summary>
		public bool Disabled;

		/// <summary>
		/// Set by PushBodies when this body took part in an accepted contact during the last
		/// Update.
		/// </summary>
		public bool LastTouched;
		public bool PlayerHasFrameAdvantage;


		#endregion
	}
}
