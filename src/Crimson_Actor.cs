/*
 * Defines level objects that wrap actors or act as actors. ObjectTile holds one actor and passes
 * instantiate and deinstantiate requests to it only when the actor's flags allow. The hangrail
 * actor detects a player whose top edge reaches the rail and passes a height below the rail to the
 * player's TouchedHangrail, and it draws its own texture at its starting position.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework; //Basic XNA framework
using Microsoft.Xna.Framework.Audio; //Used for audio
using Microsoft.Xna.Framework.Content; //Used to manage the content buildler
using Microsoft.Xna.Framework.GamerServices; //Used for xbox live functions, including trial mode
using Microsoft.Xna.Framework.Graphics; //Used for drawing and texture management
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using OgmoXNA;
using static ProjectCrimsonNinja.Tools; //My tools
#endregion

namespace ProjectCrimsonNinja
{
    class ObjectTile
    {
        BaseActor linkedActor;
        public BaseActor LinkedActor
        {
            get { return linkedActor; }
        }
        public CollisionBody Body
        {
            get { return linkedActor.Body; }
        }

        Level level;

        /// <summary>
        /// A null actor throws here, so Body and LinkedActor never need null checks later.
        /// </summary>
        public ObjectTile(BaseActor actor)
        {
            if (actor == null)
            {
                throw new Exception("Require actor for instantiated tile!");
            }
            linkedActor = actor;
            level = actor.Level;
        }

        public void Instantiate()
        {
            // Skips actors that are already instantiated or are marked Complete.
            if (!linkedActor.Instantiated && !linkedActor.Complete)
            {
                linkedActor.Instantiate();
            }
        }

        public void Deinstantiate()
        {
            // Leaves alone any actor flagged Unmanaged.
            if (linkedActor.Instantiated && !linkedActor.Unmanaged)
            {
                linkedActor.Deinstantiate();
            }
        }
    }

    class ObjectActor_Hangrail : BaseActor
    {
        public ObjectActor_Hangrail(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            body.CollisionNumber = CollisionBody.CollisionType.Hangrail;
            body.BeforeCollision+=new CollisionBody.CollisionHandler(BeforeCollision);
        }

        bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
        {
            if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
            {
                // Only counts a player whose top edge is within 10 of the rail's Y position, and
                // passes the rail's bottom plus 28. Every path returns false.
                if (Math.Abs((int)(body2.Rectangle.Top - body.Position.Y)) <= 10)
                {
                    level.PlayerOne.TouchedHangrail(body.Rectangle.Bottom+28);
                    return false;
                }
            }
            return false;
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // An origin of half a tile rotates the texture about its centre; it is drawn at layer
            // depth 0.2, before the base class draws.
            spriteBatch.Draw(level.ContentManager.Load<Texture2D>("assets/actor_objects/object_hangrail"), initialPosition, null, Color.White, body.Rotation, new Vector2(Tile.Width / 2, Tile.Height / 2), 1f, SpriteEffects.None, .2f);
            base.DrawSomething(spriteBatch, gameTime);
        }
    }
}
