/*
 * Presents the frame through one shared off-screen render target. Other code reaches the target
 * through the static Target property, and reading that property arms the presentation step. Draw
 * then copies the target to the back buffer once and disarms it. The target is created in
 * LoadContent at the back buffer's size, so Target is unset until LoadContent has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    public class FinalRenderHandler : EngineComponent
    {
        private SpriteBatch spriteBatch;

        public static bool renderSet;

        private static RenderTarget2D target;

        public static Texture2D lastTexture;

        /// <summary>
        /// Reading the getter sets renderSet, so whatever fetches the target to draw into also
        /// requests that it be shown this frame.
        /// </summary>
        public static RenderTarget2D Target
        {
            get {
                renderSet = true;
                return target;
            }
            set { target = value; }
        }

        public FinalRenderHandler(Game game) : base(game, "Renderer") {}

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            target = new RenderTarget2D
            (
                GraphicsDevice,
                GraphicsDevice.PresentationParameters.BackBufferWidth,
                GraphicsDevice.PresentationParameters.BackBufferHeight
            );
        }

        /// <summary>
        /// Centres the target on the screen, scaled about its own centre by titleSafeRatio. A ratio
        /// of 0.9 on a 1280x720 target gives a 1152x648 image with a black border around it.
        /// Clearing renderSet afterwards means nothing is presented again until Target is read
        /// again.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (renderSet)
            {
                Game.GraphicsDevice.SetRenderTarget(null);
                Game.GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                if(renderSet)
                    spriteBatch.Draw(target, new Vector2(ProjectCrimsonNinja.ScreenWidth / 2, ProjectCrimsonNinja.ScreenHeight / 2), null, Color.White, 0f, new Vector2(target.Width / 2, target.Height / 2), SaveHandler.GameSaveData.titleSafeRatio, SpriteEffects.None, 0f);
                spriteBatch.End();
                renderSet = false;
            }
            base.Draw(gameTime);
        }
    }
}
