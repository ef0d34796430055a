using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// A simple interface made for all basic functionality.
    /// </summary>
    interface LevelPart
    {
        void Update(GameTime gameTime);
        void Draw(SpriteBatch spriteBatch);
        void Reset();
        void Enable();
        void Disable();
    }
}
