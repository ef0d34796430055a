/*
 * Implements a floor button that a player presses by landing on it. Pressing plays a sound, shows
 * a stomped texture, stops the button from blocking, and shouts through the level's tile manager.
 * A matching KeyDoor shout marks the button's sequence complete, and Defeated then keeps Reset
 * from releasing it.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Values;
#endregion

namespace ProjectCrimsonNinja
{
	class ObjectActor_KeyButton : BaseActor, ResetsOnDeath, IsDefeatable
	{
		#region Variables
		bool pressed;
		int idNumber;
		bool cleared;
		bool sequenceComplete;
		#endregion

		#region Constructor
		public ObjectActor_KeyButton(Level level, Vector2 position, OgmoXNA.OgmoObject objectData) : base(level, 48, 48, position, objectData)
		{
			Flag_ReceivesShouts = true;
			body.CollisionNumber = CollisionBody.CollisionType.Collision;

			body.BeforeCollision += BeforeCollision;
			body.AfterCollision += AfterCollision;

			idNumber = objectData.GetValue<OgmoIntegerValue>("NumberLock").Value;
		}
		#endregion

		#region Collision

		/// <summary>
		/// Once pressed, the button refuses every contact, so it no longer blocks and
		/// AfterCollision is not reached again. The sound and shout therefore happen once per
		/// press.
		/// </summary>
		public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
		{
			if (pressed == true)
			{
				return false;
			}
			return true;
		}
		public void AfterCollision(CollisionBody body1, CollisionBody body2, Vector2 direction)
		{
			// The engine reports UP to this body when the other body was moving DOWN into it, so
			// only a player landing from above presses the button.
			if (direction == Tools.VecDirection.UP)
			{
				if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
				{
					AudioHandler.PlaySoundEffect("squidmove");
					pressed = true;
					level.TileManager.GlobalShout(this);
				}
			}
		}
		#endregion

		#region Draw
		protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
		{
			string texstring = pressed ? "Keybutton_Stomped_Texture" : "Keybutton_Texture";

			spriteBatch.Draw(ImageBank.textureBank[texstring], body.Position, null, Color.White, body.Rotation, body.Dimensions / 2, 1.0f, SpriteEffects.None, 0.2f);

			base.DrawSomething(spriteBatch, gameTime);
		}
		#endregion

		#region Misc
		public override string ToString()
		{
			return "KeyButton";
		}
		/// <summary>
		/// Unless cleared, a death releases the button and forgets the completed sequence.
		/// </summary>
		public void Reset()
		{
			if(cleared == false)
			{
				sequenceComplete = false;
				pressed = false;
			}
		}
		public void Defeated()
		{
			if(sequenceComplete)
			{
				cleared = true;
			}
		}
		public override void ReceiveShout(string shout)
		{
			// For an idNumber of 2, only the exact string KeyDoor-2 matches.
			if(shout == "KeyDoor" + "-" + idNumber)
			{
				sequenceComplete = true;
			}
		}
		#endregion
	}
}
