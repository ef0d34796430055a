/*
 * Game entry class that sets a 1280 by 720 back buffer and registers input, medal, save and audio
 * components, which XNA updates every frame. It keeps a stack of EngineComponents, and only the
 * front entry is updated and drawn. AddToStack inserts at the front, so MenuHandler, added after
 * LevelHandler, starts on top. GivePriorityTo moves an existing component to the front, and Update
 * drops completed ones. FinalRenderHandler draws after the front component each frame.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectCrimsonNinja
{
    public class ProjectCrimsonNinja : Game
    {
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Index 0 is the active component, and the keys are unique.
        /// </summary>
        List<EngineComponent> componentStack;

        FinalRenderHandler finalRenderHandler;

        public ProjectCrimsonNinja()
            : base()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = ScreenWidth;
            graphics.PreferredBackBufferHeight = ScreenHeight;


            Content.RootDirectory = "Content";
            componentStack = new List<EngineComponent>();
        }

        protected override void Initialize()
        {
            Components.Add(new InputHandler(this));
            Components.Add(new MedalHandler(this));
            Components.Add(new SaveHandler(this));
            Components.Add(new AudioHandler(this));
            AddToStack(new LevelHandler(this));
            AddToStack(new MenuHandler(this));
            finalRenderHandler = new FinalRenderHandler(this);


            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Builds the shared texture bank once the graphics device exists; GenerateImages
            // throws if called twice.
            ImageBank.GenerateImages(Content);
        }

        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // After a removal, i is stepped back so the entry that slid into slot i is checked.
            // The Count-1 bound leaves the last entry in place, so componentStack[0] always
            // exists.
            for (int i = 0; i < componentStack.Count-1; i++)
            {
                if(componentStack[i].Complete)
                {
                    componentStack.RemoveAt(i);
                    i--;
                }
            }

            componentStack[0].Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            componentStack[0].Draw(gameTime);    

            finalRenderHandler.Draw(gameTime);
        }

        


        public void AddToStack(EngineComponent component)
        {
            // A component whose Key is already on the stack is ignored rather than added twice.
            foreach (var item in componentStack)
            {
                if (item.Key == component.Key)
                    return;
            }

            componentStack.Insert(0, component);
        }


        /// <summary>
        /// Removing the component first lets AddToStack reinsert it at the front without hitting
        /// its duplicate check. An unknown key changes nothing.
        /// </summary>
        public void GivePriorityTo(String componentString)
        {
            for (int i = 0; i < this.componentStack.Count; i++)
            {
                if (this.componentStack[i].Key == componentString)
                {
                    EngineComponent component = componentStack[i];
                    componentStack.RemoveAt(i);
                    this.AddToStack(component);
                    return;
                }
            }
        }

        
    }
}
