/*
 * A static hazard actor with a 44 by 24 body marked NegativeObject. It is aligned to the tile grid
 * when initialized and drawn with the spike texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using OgmoXNA;

namespace ProjectCrimsonNinja
{
    class ObjectActor_Spikes : BaseActor
    {
       

        public ObjectActor_Spikes(Level level, Vector2 position, OgmoObject objectData)
            : base(level, 44, 24, position, objectData)
        {
            body.CollisionNumber = CollisionBody.CollisionType.NegativeObject;
        }

        public override void Initialize()
        {
            // Snaps to the nearest tile before base initialization runs.
            level.TileManager.FindNearestTile(body, true);
            base.Initialize();
        }

        protected override void DrawSomething(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The origin is half a tile across and half the body's original height, so the sprite
            // centres on the body. Load is called on every draw and relies on the ContentManager
            // cache.
            spriteBatch.Draw(level.ContentManager.Load<Texture2D>("assets/actor_objects/actor_spikes"), body.Position, null, Color.White, body.Rotation, new Vector2(Tile.Width/2, body.OriginalHeight/2), 1.0f, SpriteEffects.None, 0.2f);

            base.DrawSomething(spriteBatch, gameTime);
           
        }

       

    }
}
