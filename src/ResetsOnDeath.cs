namespace ProjectCrimsonNinja
{
    /// <summary>
    /// An interface for level objects that make something simple happen on player's death.
    /// </summary>
    public interface ResetsOnDeath
    {
        void Reset();
    }
}
