/*
 * Size of one grid cell in pixels, used by the camera and actors.
 */
using Microsoft.Xna.Framework;

namespace ProjectCrimsonNinja
{
    public static class Tile
    {
        public static byte Width = 48;
        public static byte Height = 48;
    }
}
