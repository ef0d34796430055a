/*
 * Declares one hook, Defeated, for objects that can be defeated.
 */
namespace ProjectCrimsonNinja
{
    public interface IsDefeatable
    {
        void Defeated();
    }
}
