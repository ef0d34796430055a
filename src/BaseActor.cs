/*
 * Gives a level actor a collision body and a gated per-frame lifecycle. Instantiate registers the
 * actor with its level and turns Update on. Each Update then either runs the subclass hook
 * DoSomething or, once Complete is set, deinstantiates the actor and removes it from the level.
 * Draw calls DrawSomething whether or not the actor is instantiated. Shout builds a message from
 * the actor's ToString and its NumberLock value, which other actors can match in ReceiveShout.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Values;
#endregion

namespace ProjectCrimsonNinja
{
	abstract class BaseActor
    {
        #region Variables
        protected CollisionBody body;
        protected Level level;
        protected Vector2 initialPosition;
        protected bool unmanaged;
        protected bool complete;
        protected OgmoXNA.OgmoObject objectData;
        public bool StartupActor;
        public bool Flag_ReceivesShouts;
        #endregion

        #region Accessors
        public CollisionBody Body
        {
            get
            {
                return body;
            }
        }
        public Level Level
        {
            get
            {
                return level;
            }
        }
		public bool Unmanaged
		{
			get
			{
				return unmanaged;
			}
		}
		public bool Complete
		{
			get
			{
				return complete;
			}
			set
			{
				complete = value;
			}
		}
		public bool Instantiated { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The body starts centered on the actor's position with the given size. The constructor
        /// does not register it with the collision engine.
        /// </summary>
        public BaseActor(Level level, int width, int height, Vector2 position, OgmoXNA.OgmoObject objectData)
        {
            body = new CollisionBody(level.CollisionEngine, width, height, position);
            this.level = level;
            this.initialPosition = position;
            this.objectData = objectData;
        }
        #endregion

        #region Methods
        public void Update(GameTime gameTime)
        {
            // Nothing runs before Instantiate. A Complete actor is removed on its next update
            // instead of acting.
            if (Instantiated == true)
            {
                if (complete == true)
                {
                    Deinstantiate();
                }
                else
                {
                    DoSomething(gameTime);
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
			DrawSomething(spriteBatch, gameTime);
        }
        //For use in handling user actions
        virtual protected void DoSomething(GameTime gameTime) { }

        //For use with drawing an image associated with the actor
        virtual protected void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime) { }

		public virtual void Initialize() { }
        public void Deinstantiate()
        {
            Instantiated = false;
            level.RemoveActor(this);
        }
        public void Instantiate()
        {
            level.AddActor(this);
            Instantiated = true;
        }
        public string Shout()
        {
			// For example, an actor whose ToString returns KeyButton and whose NumberLock is 2
			// shouts KeyButton-2.
			return this.ToString() + "-" + objectData.GetValue<OgmoIntegerValue>("NumberLock").Value;
        }
        virtual public void ReceiveShout(string shout) { }
        #endregion

    }
}
