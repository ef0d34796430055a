/*
 * Scrolls a list of credit lines upward over a logo, and swaps the background track to 10 for as
 * long as it runs. Draw places line i at ScreenHeight + 150·i − counter and records the last
 * line's y in lastPosition, while Update advances counter by one per frame. Update therefore acts
 * on the previous frame's lastPosition, which stays 0 until the first Draw. The component
 * completes, restoring the earlier track, once the last line is above −50 or A or Start is newly
 * pressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    class CreditsComponent : EngineComponent
    {

        private List<CreditText> creditText = new List<CreditText>();

        private SpriteBatch spriteBatch;

        private int counter;

        private int lastPosition;

        private class CreditText
        {
            public enum Type { Big, Small };

            public Type type;
            public string text;
            public CreditText(string text,Type type)
            {
                this.text = text;
                this.type = type;
            }
        }

        int previousAudioTrack;

        public CreditsComponent(Microsoft.Xna.Framework.Game game)
            : base(game, "Credits")
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);
            AddBigText("Mute Crimson Credits");
            AddBigText("Everything Except Music:");
            AddBigText("Sam Rivera");
            AddBigText("Music (Except Level 4 Boss Track):");
            AddBigText("Alex Morgan");
            AddBigText("Testers:");
            AddSmallText("Robin");
            AddSmallText("Casey");
            AddSmallText("Jordan");
            AddSmallText("Taylor");
            AddBigText("Thanks for Playing!");
            AddBigText("You are a Super Player!");
            // The current track is saved before switching, so Update can put it back on exit.
            previousAudioTrack = AudioHandler.CurrentBGTrack;
            AudioHandler.PlayImmediately(10);
        }

        private void AddSmallText(string text)
        {
            creditText.Add(new CreditText(text, CreditText.Type.Small));
        }

        private void AddBigText(string text)
        {
            creditText.Add(new CreditText(text, CreditText.Type.Big));
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.SetRenderTarget(FinalRenderHandler.Target);
            spriteBatch.Begin(SpriteSortMode.FrontToBack,
                    BlendState.AlphaBlend,
                    SamplerState.LinearClamp,
                    DepthStencilState.None,
                    RasterizerState.CullCounterClockwise);
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Draw(Content.Load<Texture2D>("assets/menus/creditsLogo"), Vector2.Zero, Color.White);
            for (int i = 0; i < creditText.Count; i++)
            {
                SpriteFont font;
                if (creditText[i].type == CreditText.Type.Big)
                {
                    font = Content.Load<SpriteFont>("fonts/BigFont");
                }
                else
                {
                    font = Content.Load<SpriteFont>("fonts/TextFont");
                }
                // The x position is the screen centre with a zero origin, so each line starts at
                // the centre rather than being centred. For example, with i = 2 and counter = 100,
                // the line's y is ScreenHeight + 200.
                spriteBatch.DrawString(font, creditText[i].text, new Vector2( ProjectCrimsonNinja.ScreenWidth / 2, ProjectCrimsonNinja.ScreenHeight + 150 * i - counter), Color.White,
                    0, Vector2.Zero, 1, SpriteEffects.None, 1);
                if (i == creditText.Count - 1)
                {
                    lastPosition = ProjectCrimsonNinja.ScreenHeight + 150 * i - counter;
                }
            }
            spriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            // Either condition ends the credits and restores the saved track on that frame.
            if (lastPosition<-50||InputHandler.IsButtonDownAndLastFrameNot(Buttons.A)||InputHandler.IsButtonDownAndLastFrameNot(Buttons.Start))
            {
                AudioHandler.PlayImmediately(previousAudioTrack);
                Complete = true;
            }
        }
    }
}
