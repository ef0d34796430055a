/*
 * Rising flood hazard. Each Update moves it up one pixel, keeps it centred on the camera
 * horizontally, swaps between two textures every 30 calls, and kills the player when its
 * texture-sized box touches the player's body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    class CaveFloodEffect
    {
        Level level;

        Vector2 initialPosition;
        Vector2 position;
        Texture2D tex;
        Texture2D tex2;

        Texture2D currentTex;

        int texCounter;
        bool switchTex;

        public CaveFloodEffect(Level level, Vector2 position)
        {
            this.level = level;
            this.position = position;
            initialPosition = position;
            tex = ImageBank.textureBank["RedFlood_Texture"];
            tex2 = ImageBank.textureBank["RedFlood2_Texture"];
            currentTex = tex;
        }

        public void Update()
        {
            texCounter++;
            if (texCounter == 30)
            {
                texCounter = 0;
                switchTex = !switchTex;
                if (switchTex) currentTex = tex2;
                else currentTex = tex;
            }
            position.X = Level.LevelCamera.CameraRectangle.Center.X;
            position.Y -= 1f;
            // The box is centred on position, matching the origin used by Draw.
            Rectangle floodRect = new Rectangle((int)position.X - tex.Width / 2, (int)position.Y - tex.Height / 2, tex.Width, tex.Height);
            // The Dead check keeps FatalBlow from being called again each frame once the player is
            // already dead.
            if (level.PlayerOne.Dead == false && floodRect.Intersects(level.PlayerOne.Body.Rectangle))
            {
                level.PlayerOne.FatalBlow();
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(currentTex, position, null, Color.White, 0f, new Vector2(tex.Width / 2, tex.Height / 2), 1f, SpriteEffects.None, 0.4f);
        }
        public void Reset()
        {
            // Only the position is restored; the texture counter and current texture keep their
            // state.
            position = initialPosition;
        }
    }
}
