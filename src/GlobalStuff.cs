/*
 * Holds one shared string constant.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectCrimsonNinja
{
    class GlobalStuff
    {
        public const string PLAYER_FRAME_ADVANTAGE = "PLAYER_FRAME_ADVANTAGE";
    }
}
