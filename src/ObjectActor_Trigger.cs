using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Values;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Level actor whose behaviour is picked by its Ogmo object name. The name has to match a
    /// public instance method of this class with no parameters.
    /// </summary>
    class ObjectActor_Trigger : BaseActor
    {
        public enum TriggerType
        {
            CheckpointTriggerScript = 0,
        }

        //Public fields
        public TriggerScript triggerScript;

        //Private fields
        private bool triggered;
        private string triggerName;
        private bool repeats;

        /// <summary>
        /// Constructs an ObjectActor_Trigger. Trigger Actors activate whatever trigger script it has on it
        /// every time a player collides with it.
        /// </summary>
        /// <param name="level">The level the actor belongs to</param>
        /// <param name="position">The position it is at</param>
        /// <param name="objectData">A reference to the OgmoObject this actor is based off of</param>
        public ObjectActor_Trigger(Level level, Vector2 position, OgmoXNA.OgmoObject objectData)
            : base(level, 10, Tile.Height * 3, position, objectData)
        {
            this.objectData = objectData;

            // Trigger bodies are built vertical, 10 wide and three tiles tall, and are flipped
            // when the object's Vertical value is false.
            if (!objectData.GetValue<OgmoBooleanValue>("Vertical").Value)
            {
                body.FlipBody();
            }

            body.BeforeCollision += new CollisionBody.CollisionHandler(BeforeCollision);
            body.CollisionNumber = CollisionBody.CollisionType.Trigger;

            triggerName = objectData.Name;
            // When no method matches the name, GetMethod returns null and CreateDelegate throws,
            // so the level fails to load at that point.
            triggerScript = (TriggerScript)Delegate.CreateDelegate(typeof(TriggerScript), this, typeof(ObjectActor_Trigger).GetMethod(triggerName));
        }

        #region Methods

        /// <summary>
        /// Is called when the collision body attached to this actor is about to collide with another collision body
        /// </summary>
        /// <param name="body1">The collision body attached to this actor</param>
        /// <param name="body2">The other collision body that was collided with</param>
        /// <param name="difference">The point where the two collision bodies intersect</param>
        private bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
        {
            // One-shot triggers latch after the first player contact. Returning false on every
            // path lets bodies pass through the trigger.
            if (!triggered)
            {
                if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
                {
                    triggerScript();
                    if (!repeats)
                    {
                        triggered = true;
                    }

                }
            }
            return false;
        }

        public void Trigger_Checkpoint()
        {
            // The respawn point is the trigger's X position at its vertical centre.
            level.CurrentCheckpoint = new Vector2(body.Position.X, body.Rectangle.Center.Y);
            level.TileManager.ClearDefeatedEnemyTiles();

            AudioHandler.PlaySoundEffect("checkpoint");
        }

        public void Trigger_Dialogue()
        {
            level.AddCaption(new Level.Caption("PLayer", objectData.GetValue<OgmoStringValue>("Dialogue").Value));
        }

        public void Trigger_LevelComplete()
        {
            level.LevelComplete = true;
            
        }

        public void Trigger_Gravity()
        {
            // Setting repeats here keeps this trigger live on every player contact. The sound
            // plays only when the gravity actually changes.
            repeats = true;
            int xgrav = objectData.GetValue<OgmoIntegerValue>("XGrav").Value;
            int ygrav = objectData.GetValue<OgmoIntegerValue>("YGrav").Value;

            if (CollisionEngine.Gravity.X != xgrav || CollisionEngine.Gravity.Y != ygrav)
            {
                AudioHandler.PlaySoundEffect("gravity");
                CollisionEngine.Gravity = new Point(xgrav, ygrav);
            }
            
        }

        #endregion
        #region Drawing

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (triggerName == "Trigger_Checkpoint")
            {
                // A checkpoint's triggered flag latches, so it shows its on texture from the first
                // activation onward.
                string texture = triggered ? "Checkpoint_On_Texture" : "Checkpoint_Off_Texture";
                spriteBatch.Draw(ImageBank.textureBank[texture], body.Position, null, Color.White, 0f, body.Dimensions / 2, 1f, SpriteEffects.None, .2f);
            }
        }

        #endregion

        public delegate void TriggerScript();
    }
}
