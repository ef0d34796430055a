/*
 * Implements a collectible coin that a player picks up by touching it. It never blocks movement
 * and is drawn as a spinning four-frame sprite. Collection is recorded on the level. Through
 * ResetsOnDeath a death restores the coin, and through IsDefeatable, Defeated makes a collected
 * coin permanent.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ProjectCrimsonNinja
{
	class ObjectActor_Coin : BaseActor, ResetsOnDeath, IsDefeatable
	{
		#region Variables
		int drawCounter;
		Texture2D tex;
		bool collected;
		Vector2 texDimensions;
		#endregion
		#region Constructors
		public ObjectActor_Coin(Level level, Vector2 position, OgmoXNA.OgmoObject objectData) : base(level, 32, 32, position, objectData)
		{
			body.BeforeCollision += BeforeCollision;
			tex = ImageBank.textureBank["Coin_Frame0_Texture"];
			texDimensions = new Vector2(tex.Width, tex.Height);
			// A coin already collected on this level starts complete, so its first Update after
			// instantiation removes it.
			if(level.IsCoinCollected == true)
			{
				collected = true;
				complete = true;
			}
		}
		#endregion

		#region Methods
		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Always returns false, so the engine never pushes anything against the coin. A player's
		/// first touch collects it and disables the body, which keeps it out of later collision
		/// checks.
		/// </summary>
		public bool BeforeCollision(CollisionBody body1, CollisionBody body2, Vector2 difference)
		{
			if (collected == false)
			{
				if (body2.CollisionNumber == CollisionBody.CollisionType.Player)
				{
					AudioHandler.PlaySoundEffect("coin");
					body.Disabled = true;
					collected = true;
					level.IsCoinCollected = true;
				}
			}
			return false;
		}

		protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
		{
			if(collected == false)
			{
				// The frame changes every 30 draws and the cycle restarts at 120, so each of the
				// four frames shows for 30 draws. The coin also turns half a degree per draw.
				drawCounter += 1;
				if (drawCounter == 30)
				{
					tex = ImageBank.textureBank["Coin_Frame1_Texture"];
				}
				else if (drawCounter == 60)
				{
					tex = ImageBank.textureBank["Coin_Frame2_Texture"];
				}
				else if (drawCounter == 90)
				{
					tex = ImageBank.textureBank["Coin_Frame3_Texture"];
				}
				else if (drawCounter == 120)
				{
					tex = ImageBank.textureBank["Coin_Frame0_Texture"];
					drawCounter = 0;
				}
				body.Rotation += MathHelper.ToRadians(.5f);
				spriteBatch.Draw(tex, body.Position, null, Color.White, body.Rotation, texDimensions / 2, 1.0f, SpriteEffects.None, 0.2f);
			}
		}
		#endregion

		#region Misc
		public void Reset()
		{
			// Once complete (collected before this visit, or marked by Defeated), a death no longer
			// brings the coin back.
			if(complete == false)
			{
				body.Disabled = false;
				collected = false;
				level.IsCoinCollected = false;
			}
		}
		public void Defeated()
		{
			if(collected == true)
			{
				complete = true;
			}
		}
		#endregion
	}
}
