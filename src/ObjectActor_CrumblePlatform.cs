/*
 * Implements a platform tile that stays solid but starts a timer on its first contact. It shakes
 * while the timer counts and shows a crumbling texture past half the timer. When the timer reports
 * done, it disables its body, so it stops colliding and is no longer drawn. Reset restores it
 * after a death.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OgmoXNA.Values;
#endregion

namespace ProjectCrimsonNinja
{
	class ObjectActor_CrumblePlatform : BaseActor, ResetsOnDeath
	{
		#region Variables
		bool startCrumbling;
		Tools.Timer crumbleTimer;
		bool crumbling;
		bool crumbled;
		bool jitter;
		#endregion

		#region Constructors
		public ObjectActor_CrumblePlatform(Level level, Vector2 position, OgmoXNA.OgmoObject objectData) : base(level, Tile.Width, Tile.Height, position, objectData)
		{
			body.CollisionNumber = CollisionBody.CollisionType.Collision;
			body.BeforeCollision += BeforeCollision;

			crumbleTimer = new Tools.Timer(1);
		}


		#endregion

		#region Methods
		/// <summary>
		/// Any accepted contact from any body starts the crumble. Returning true keeps the platform
		/// solid meanwhile.
		/// </summary>
		bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
		{
			startCrumbling = true;
			return true;
		}
		protected override void DoSomething(GameTime gameTime)
		{
			if (startCrumbling == true)
			{
				if (crumbleTimer.UpdateTimerAndCheck(gameTime) == true)
				{
					// The crumbled check plays the sound only on the first update on which the
					// timer reports done.
					if(crumbled == false)
					{
						AudioHandler.PlaySoundEffect("crumble");
					}
					crumbled = true;
					body.Disabled = true;
				}
				if (crumbleTimer.Percentage > 50)
				{
					crumbling = true;
				}
			}
			base.DoSomething(gameTime);
		}
		protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
		{
			if (crumbled == false)
			{
				if(startCrumbling == true)
				{
					// Toggling on each draw shifts the sprite 2 pixels right on every other frame,
					// which makes it shake.
					jitter = !jitter;
				}
				Texture2D tex = crumbling ? ImageBank.textureBank["CrumblePlatform_Crumbling_Texture"] : ImageBank.textureBank["CrumblePlatform_Texture"];
				spriteBatch.Draw(tex, jitter ? body.Position + new Vector2(2,0) : body.Position, null, Color.White, body.Rotation, new Vector2(tex.Width/2, tex.Height / 2), 1.0f, SpriteEffects.None, 0.2f);
			}
			base.DrawSomething(spriteBatch, gameTime);
		}

		/// <summary>
		/// Returns every flag and the timer to their starting state, so the platform is solid and
		/// intact again.
		/// </summary>
		public void Reset()
		{
			startCrumbling = false;
			crumbleTimer.Reset();
			crumbling = false;
			crumbled = false;
			body.Disabled = false;
			jitter = false;
		}
		#endregion
	}
}
