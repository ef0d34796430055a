/*
 * A 48 by 144 blocking door that opens after a set number of key-button shouts carrying its lock
 * number. Each matching shout lowers its count, and at zero it lifts by two tile heights and sends
 * a global shout. Resets restore the count and position until Defeated has marked it cleared.
 */
using OgmoXNA;
using OgmoXNA.Values;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class ObjectActor_KeyDoor : BaseActor, ResetsOnDeath, IsDefeatable
    {
        int health;
        int idNumber;

        bool cleared;

        public ObjectActor_KeyDoor(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 48, 144, position, objectData)
        {
            Flag_ReceivesShouts = true;
            unmanaged = true;
            StartupActor = true;

            body.CollisionNumber = CollisionBody.CollisionType.Collision;
            idNumber = objectData.GetValue<OgmoIntegerValue>("NumberLock").Value;

            // Loads the starting count from NumberOfSwitches and places the body at its initial
            // position.
            Reset();
        }


        protected override void DoSomething(GameTime gameTime)
        {
            body.InCollisionStep();

            base.DoSomething(gameTime);
        }
        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Picks one texture per remaining count, so the image bank needs a texture for each
            // count the door can show.
            string keyDoorID = "Keydoor_" + health + "_Texture";
            spriteBatch.Draw(ImageBank.textureBank[keyDoorID], body.Position, null, Color.White, body.Rotation, body.Dimensions / 2, 1f, SpriteEffects.None, 0.2f);

            base.DrawSomething(spriteBatch, gameTime);
        }

        public override void ReceiveShout(string shout)
        {
            if (shout == "KeyButton-" + idNumber)
            {
                health--;
                if (health == 0)
                {
                    body.MoveToVector2(new Vector2(body.Position.X, body.Position.Y - Tile.Height * 2));
                    level.TileManager.GlobalShout(this);
                }
            }
        }
        public override string ToString()
        {
            return "KeyDoor";
        }

        public void Reset()
        {
            if (cleared == false)
            {
                health = objectData.GetValue<OgmoIntegerValue>("NumberOfSwitches").Value;
                body.MoveToVector2(initialPosition);
            }
        }

        public void Defeated()
        {
            // Only a door that has already opened is marked cleared, so later resets leave it
            // open.
            if (health == 0) cleared = true;
        }
    }
}
