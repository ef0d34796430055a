/*
 * Moves a solid 48 by 48 platform back and forth between its placed position and the first Ogmo
 * node, at a per-object Speed. The constructor fixes the axis and starting direction. DoSomething
 * reverses the platform at each end and steps the body, and AfterCollision carries any body it
 * touches by the same step. Reset restores the starting state after the player dies.
 */
using Microsoft.Xna.Framework;
using OgmoXNA;
using OgmoXNA.Values;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class ObjectActor_MovingPlatform : BaseActor, ResetsOnDeath
    {
        int speed;

        Texture2D tex, upTex, downTex;
        Vector2 nodePosition;
        Vector2 toLocation, fromLocation;
        bool vertical;
        float move;
        int direction;

        public ObjectActor_MovingPlatform(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            unmanaged = true;
            body.CollisionNumber = CollisionBody.CollisionType.Collision;
            body.AfterCollision += AfterCollision;
            speed = objectData.GetValue<OgmoIntegerValue>("Speed").Value;
            downTex = ImageBank.textureBank["MovingPlatform_Down_Texture"];
            upTex = ImageBank.textureBank["MovingPlatform_Up_Texture"];
            tex = downTex;

            nodePosition = objectData.Nodes[0].Position;
            toLocation = nodePosition;
            fromLocation = initialPosition;
            // Travel is vertical only when the node shares the start X exactly; any other node
            // means horizontal travel, and only X is compared from then on.
            if (toLocation.X == initialPosition.X)
            {
                vertical = true;
            }
            else
            {
                vertical = false;
            }

            if (vertical)
            {
                move = toLocation.Y - initialPosition.Y;
            }
            else
            {
                move = toLocation.X - initialPosition.X;
            }

            // Positive means down or right; a node placed at the starting point counts as -1.
            if (move > 0)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
            StartupActor = true;

            // The down texture marks +1 on either axis, and the up texture marks -1.
            if (direction == 1)
            {
                tex = downTex;
            }
            else
            {
                tex = upTex;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void DoSomething(GameTime gameTime)
        {
            // Reverses only after passing the target, so the platform can overshoot an end by up
            // to one Speed step. For example, going from Y 100 to a node at 300 with Speed 4, it
            // turns once Y passes 300 and then heads back toward 100.
            if (direction == 1 && body.Position.X > toLocation.X && !vertical ||
                direction == -1 && body.Position.X < toLocation.X && !vertical ||
                direction == 1 && body.Position.Y > toLocation.Y && vertical ||
                direction == -1 && body.Position.Y < toLocation.Y && vertical)
            {
                Vector2 temp = toLocation;
                toLocation = fromLocation;
                fromLocation = temp;
                direction = -direction;

                if (direction == 1)
                {
                    tex = downTex;
                }
                else
                {
                    tex = upTex;
                }
            }

            body.InCollisionStep();
            if (!vertical)
            {
                body.Move(direction * speed, 0);
            }
            else
            {
                body.Move(0, direction * speed);
            }
        }

        public void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
        {
            if (!vertical)
            {
                // Shifts the other body by the platform's own step, so a rider moves with it;
                // this.direction is needed because the parameter shadows the field.
                body2.Move(this.direction * speed, 0);
            }
            else 
            {
                body2.Move(0, this.direction * speed);
            }
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(
                tex, 
                body.Position, 
                null, 
                Color.White, 
                0, 
                body.Dimensions/2, 
                1, 
                SpriteEffects.None, 
                .2f
            );
        }

        /// <summary>
        /// Restores the start position, endpoints, direction and texture as the constructor
        /// computed them.
        /// </summary>
        public void Reset()
        {
            body.MoveToVector2(initialPosition);
            if (move > 0)
            {
                direction = 1;
                tex = downTex;
            }
            else
            {
                direction = -1;
                tex = upTex;
            }
            toLocation = nodePosition;
            fromLocation = initialPosition;
        }
    }
}
