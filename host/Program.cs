// The host: plays the engine's part and starts the game (filled in by the start issue).
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
