using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Initialize and LoadContent are called from the base constructor, so an override runs before
    /// the subclass's own constructor body and field initializers.
    /// </summary>
    public abstract class EngineComponent
    {
        //This abstract class will serve as a superclass for all Components not part of the player or level such as
        //the title screen, credits, and menu.

        public ContentManager Content;
        public ProjectCrimsonNinja Game;
        public GraphicsDevice GraphicsDevice;
        public bool Complete;

        private string key;

        public string Key { get { return key; } }

        public EngineComponent(Microsoft.Xna.Framework.Game game,string key)
        {
            this.key = key;
            this.Game = (ProjectCrimsonNinja)game;
            this.Content = game.Content;
            this.GraphicsDevice = game.GraphicsDevice;
            this.Initialize();
            this.LoadContent();
        }

        public virtual void Initialize()
        {
        }

        public virtual void LoadContent()
        { 
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

    }
}
