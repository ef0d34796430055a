namespace ProjectCrimsonNinja
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game releases its graphics resources when Run returns.
            using (ProjectCrimsonNinja game = new ProjectCrimsonNinja())
            {
                game.Run();
            }
        }
    }
}
