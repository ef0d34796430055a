namespace ProjectCrimsonNinja
{
    /// <summary>
    /// A variable indicating which player is in control of a particular actor.
    /// </summary>
    public enum PlayerNumber
    {
        One,
        Two,
        Three,
        Four
    }
}
