namespace Bounce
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
            // The using block disposes the game and its graphics resources once Run returns when
            // the window closes.
            using (Game game = new Game()) {
                game.Run();
            }
        }
    }
}
