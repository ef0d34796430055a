/*
 * Warp pads that move the player between each other. A player touching a pad makes it rest and
 * send a global shout, and any warp that receives a matching shout while not resting moves the
 * player onto itself and rests. Resting lasts 61 frames, which keeps the pair from bouncing the
 * player straight back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class ObjectActor_Warp : BaseActor
    {

        int restCounter;
        bool resting;
        int idNumber;

        public ObjectActor_Warp(Level level, Vector2 position, OgmoXNA.OgmoObject objectData)
            : base(level, 48, 48, position, objectData)
        {
            Flag_ReceivesShouts = true;
            this.unmanaged = true;
            StartupActor = true;
            body.CollisionNumber = CollisionBody.CollisionType.Collision;
            body.BeforeCollision += this.BeforeCollision;
            // Read from the object data but not used elsewhere in this class.
            idNumber = objectData.GetValue<OgmoXNA.Values.OgmoIntegerValue>("NumberLock").Value;
        }

        protected override void DoSomething(GameTime gameTime)
        {
            body.InCollisionStep();
            if (resting)
            {
                restCounter++;
                // The rest ends when the counter passes 60, so a warp stays inactive for 61
                // updates.
                if (restCounter > 60)
                {
                    resting = false; restCounter = 0;
                }
            }
            base.DoSomething(gameTime);
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The spin advances inside Draw by 10 degrees per drawn frame.
            body.Rotation += MathHelper.ToRadians(10);
            spriteBatch.Draw(ImageBank.textureBank["Warp_Texture"], body.Position, null, Color.White, body.Rotation,
                body.Dimensions / 2f, 1f, SpriteEffects.None, .2f);
            base.DrawSomething(spriteBatch, gameTime);
        }

        public override string ToString()
        {
            return "Warp";
        }


        public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
        {
            // Only player contact starts a warp, and only when this pad is not resting.
            if (!resting)
            {
                if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
                {
                    resting = true;
                    level.TileManager.GlobalShout(this);
                }
            }
            return false;
        }

        public override void ReceiveShout(string shout)
        {
            // The sender is already resting when it shouts, so it ignores its own shout if it
            // receives it.
            if (shout == this.Shout() && !resting)
            {
                //Play SoundEffect

                AudioHandler.PlaySoundEffect("warp");
                level.PlayerOne.Body.MoveToVector2(body.Position);
                resting = true;
            }
        }
    }
}
