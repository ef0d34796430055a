/*
 * Defines two level objects built from Ogmo object data. The spinner moves only when its object
 * has nodes: each update it steps toward the current node at its "Speed" value, then targets the
 * next node and loops back to node 0 after the last. It spins while drawn and returns to its start
 * on Reset. The conveyor belt is solid collision and pushes a body colliding from direction UP
 * sideways. Both draw their textures centred on the body position.
 */
using System;
using Microsoft.Xna.Framework;
using OgmoXNA;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using OgmoXNA.Values;

namespace ProjectCrimsonNinja
{
    internal class ObjectActor_Spinner : BaseActor, ResetsOnDeath
    {
        private Texture2D tex;
        private int currentPosition;
        private Vector2 current, to;
        private int speed;
        private bool moving;

        public ObjectActor_Spinner(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            speed = objectData.GetValue<OgmoIntegerValue>("Speed").Value;
            body.CollisionNumber = CollisionBody.CollisionType.NegativeObject;
            tex = ImageBank.textureBank["Spinner_Texture"];

            // Nodes decide everything here: the moving flag set below gates both DoSomething and
            // Reset, so a spinner without nodes never moves and never resets.
            if (objectData.Nodes.Length > 0)
            {
                StartupActor = true;
                unmanaged = true;
                moving = true;
            }

            // Reset must run after moving is set, since it does nothing while moving is false.
            Reset();
        }

        protected override void DoSomething(GameTime gameTime)
        {
            if (moving)
            {
                // The direction comes from the last reached node, not the body's position. For
                // example, (30,40) normalizes to (0.6,0.8), and speed 5 gives a step of (3,4).
                Vector2 dir = to - current;
                dir.Normalize();
                dir *= speed;
                body.Move(dir.X, dir.Y);
                // A step can pass the exact point, so a node counts as reached within a quarter
                // tile.
                if (Vector2.Distance(body.Position, to) < Tile.Width / 4)
                {
                    current = to;
                    currentPosition++;
                    // After the last node the target wraps to node 0. The start position is only
                    // returned to through Reset.
                    if (currentPosition > objectData.Nodes.Length - 1)
                        currentPosition = 0;

                    to = objectData.Nodes[currentPosition].Position;
                }
                body.InCollisionStep();
            }
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Rotation advances 10 degrees per draw call, so the spin rate follows the draw rate.
            if (moving)
                body.Rotation += MathHelper.ToRadians(10);
            spriteBatch.Draw(tex, body.Position, null, Color.White, body.Rotation, body.Dimensions / 2, 1f, SpriteEffects.None, 0.2f);
        }

        #region Resetting

        public void Reset()
        {
            if (moving)
            {
                body.MoveToVector2(initialPosition);
                currentPosition = 0;
                current =  initialPosition;
                to = objectData.Nodes[0].Position;
            }
        }
        #endregion
    }

    internal class ObjectActor_ConveyorBelt : BaseActor
    {
        Texture2D tex;
        bool facingLeft;

        public ObjectActor_ConveyorBelt(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            body.CollisionNumber = CollisionBody.CollisionType.Collision;
            body.AfterCollision += AfterCollision;
            if (objectData.GetValue<OgmoBooleanValue>("Left").Value)
                facingLeft = true;

            tex = ImageBank.textureBank["ConveyorBelt_Texture"];
        }

        public override void Initialize()
        {

            base.Initialize();
        }

        public void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (direction == Tools.VecDirection.UP)
            {
                // The push is 3 units for each collision.
                int move = facingLeft ? -3 : 3;
                body2.Move(move, 0);
            }
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(tex, body.Position, null, Color.White, 0, body.Dimensions / 2, 1f, facingLeft ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.2f);
            base.DrawSomething(spriteBatch, gameTime);
        }
    } 
}
