using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectCrimsonNinja
{
    /// <summary>
    /// Class for handling animations.
    /// </summary>
    class Animation
    {
        #region Variable Declarations
        /// <summary>
        /// The spritesheet to use.
        /// 
        /// The spritesheet must be a single row of images (can be contained within a single .png for example). There is no way for
        /// this class to be smart enough to find, detect, and place frames, so use one line of images. The number of frames is the
        /// width of the spritesheet divided by the width of a single frame.
        /// </summary>
        Texture2D spriteSheet;

        // Variables for the animation counter
        int animationCounter;

        // Variable determining where, when the Update routine is called, if the function should perform the animation
        bool startAnimation;

        // Variable which determines if the animation will loop or just run once.
        bool loopAnimation;

        // Variable which is true after the animation has ended
        bool animationOver;

        // Variable which holds the amount of time before switching to the next frame in an animation.
        double frameToFrameLimit;

        // Variable to use along with the frame-to-frame limit to determine to change ot the next frame in an animation
        double animationTimer;

        // Variable to determine if the animation goes in reverse
        bool backwards;

        // Graphical bodies
        CollisionBody body;

        /// <summary>
        /// The width of a single frame of animation.
        /// </summary>
        int width;

        /// <summary>
        /// The height of a single frame of animation.
        /// </summary>
        int height;

        #endregion

        #region Properties

        /// <summary>
        /// Change the spritesheet used for this animation.
        /// </summary>
        public Texture2D SpriteSheet { set { spriteSheet = value; } }

        /// <summary>
        /// Start an animation.
        /// </summary>
        public bool StartAnimation { get { return startAnimation; } set { startAnimation = value; } }

        /// <summary>
        /// Variable is true if the animation is over.
        /// </summary>
        public bool AnimationOver { get { return animationOver; } }

        /// <summary>
        /// Variable determines if the animation is going in reverse.
        /// </summary>
        public bool Backwards { get { return backwards; } set { backwards = value; } }

        /// <summary>
        /// If on, hold the final frame of the animation if animation is off even if animation is over.
        /// </summary>
        public bool Hold { get; set; }

        /// <summary>
        /// Differ the draw priority for manipulation/handling of animations being drawn at different priorities.
        /// Default priority is 0.5f.
        /// </summary>
        public float DrawPriority { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="body">
        /// The texture will be drawn with the center handled by the body this animation is linked to.
        /// </param>
        public Animation(Texture2D spriteSheet, CollisionBody body, bool startImmediately, bool loopAnimation, double frameToFrameLimit, int width, int height)
        {
            // The frame counter starts at 0 and the timer at 0, so a forward animation begins on
            // the leftmost frame; a backwards one must be started with StartBackwardAnimation or
            // TurnAnimationOn to begin at the last frame.
            this.spriteSheet = spriteSheet;
            this.body = body;
            this.startAnimation = startImmediately;
            this.loopAnimation = loopAnimation;
            this.frameToFrameLimit = frameToFrameLimit;
            this.DrawPriority = 0.50f;
            this.width = width;
            this.height = height;
        }
        #endregion

        /// <summary>
        /// Advances at most one frame per call, so a frame limit shorter than one game tick still
        /// only moves one frame per update. With a 96 pixel wide sheet and width 32 there are 3
        /// frames, indexed 0 to 2.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Only move through the frames of animation if the animation has been started
            if (startAnimation == true)
            {
                // Advance the frame timer
                animationTimer += gameTime.ElapsedGameTime.TotalSeconds;

                // If the amount of time specified has passed, advance one frame
                if (animationTimer >= frameToFrameLimit)
                {
                    // Reset the animation timer
                    animationTimer = 0;

                    // Advance one frame. If animation is going backwards, decrement instead of
                    // increment
                    if (backwards == true) animationCounter--;
                    else animationCounter++;

                    // If the animation reaches the end of the frames of animation, reset to the beginning.
                    if (animationCounter > (spriteSheet.Width / width) - 1 && backwards == false)
                    {
                        // Check to see if the animation is a loop
                        if (loopAnimation == true) animationCounter = 0;

                        // If the animation is not a loop, the end of the animation has been reached
                        else { animationOver = true; startAnimation = false; }
                    }
                    else if (backwards == true && animationCounter < 0)
                    {
                        // Going backwards, the animation ends once it steps past frame 0, and
                        // looping is ignored in this direction.
                        startAnimation = false;
                        animationOver = true;
                    }
                }
            }
        }
        /// <summary>
        /// Chooses which corner of the body the frame is anchored to when drawn.
        /// </summary>
        public enum AnimationLocation
        {
            Center,
            UpperLeft,
            UpperRight
        }
        /// <summary>
        /// The source rectangle is always taken from the single top row of the sheet, at
        /// animationCounter * width.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Color color, bool flip, AnimationLocation animationLocation)
        {
            // Draw the animation at the location of the object unless it's over and hold is off
            if (animationOver == false || Hold == true) 
            {
                // Center draws at the body position with the frame's middle as origin, so rotation
                // turns about the frame centre.
                if (animationLocation == AnimationLocation.Center)
                {
                    // Center draw
                    spriteBatch.Draw(spriteSheet, new Rectangle((int)body.Position.X, (int)body.Position.Y, width, height),
                        new Rectangle(animationCounter * width, 0, width, height),
                        color, body.Rotation, new Vector2(width / 2, height / 2), flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, DrawPriority);
                }

                // Top left corner draw
                if (animationLocation == AnimationLocation.UpperLeft)
                {
                    // Anchored to the body's top left corner with a zero origin, so the frame
                    // grows right and down from there.
                    spriteBatch.Draw(spriteSheet, new Rectangle(body.Rectangle.Left, body.Rectangle.Top, width, height),
                        new Rectangle(animationCounter * width, 0, width, height),
                        color, body.Rotation, Vector2.Zero, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, DrawPriority);
                }

                // Top right corner draw
                if (animationLocation == AnimationLocation.UpperRight)
                {
                    // Origin (width, 0) pins the frame's top right corner to the body's right
                    // edge, so a frame wider than the body extends leftwards.
                    spriteBatch.Draw(spriteSheet, new Rectangle(body.Rectangle.Right, body.Rectangle.Top, width, height),
                        new Rectangle(animationCounter * width, 0, width, height),
                        color, body.Rotation, new Vector2(width, 0), flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, DrawPriority);
                }
            }
        }
        /// <summary>
        /// Restarts from the end matching the current direction without changing that direction.
        /// </summary>
        public void TurnAnimationOn()
        {
            startAnimation = true; //On, start animation
            animationOver = false; // Animation starts new, not over yet

            // Starts animation from one end or another based on backward option
            if (backwards == false)
                animationCounter = 0;
            else animationCounter = spriteSheet.Width / width - 1;
        }
        
        /// <summary>
        /// Stops the animation, resets it to its starting frame and sets animation over to true.
        /// </summary>
        public void EndAnimation()
        {
            startAnimation = false;
            animationOver = true;

            // Resets animation to one end or another based on backward option
            if (backwards == false)
                animationCounter = 0;
            else animationCounter = spriteSheet.Width / width - 1;
        }
        
        /// <summary>
        /// Starts a forward animation.
        /// </summary>
        public void StartForwardAnimation()
        {
            startAnimation = true;
            animationOver = false;
            // Does not clear backwards, so if it was set the counter decrements from 0 on the next
            // frame step.
            animationCounter = 0;
        }
        
        /// <summary>
        /// Starts a backward animation.
        /// </summary>
        public void StartBackwardAnimation()
        {
            startAnimation = true;
            animationOver = false;
            // Frame count minus one; with a 96 pixel sheet and width 32 this is frame 2. Also
            // switches the direction to backwards, which stays set until changed.
            animationCounter = spriteSheet.Width / width - 1;
            backwards = true;
        }
    }
}
