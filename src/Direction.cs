/*
 * Declares the four directions in clockwise order, starting from up.
 */
namespace ProjectCrimsonNinja
{
    public enum Direction
    {
        UP,
        RIGHT,
        DOWN,
        LEFT
    }
}
