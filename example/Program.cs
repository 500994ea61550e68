/*
 * Entry point; all startup is left to Launcher.Run.
 */
namespace Geode.Example
{
    public static class Program
    {
        public static void Main()
        {
            Launcher.Run();
        }
    }
}
