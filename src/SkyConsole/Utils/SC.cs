using SkyConsole.Model;

namespace SkyConsole.Utils
{
    public static class SC
    {
        /// <summary>
        /// The running console's log; set by the console's start.
        /// </summary>
        public static ConsoleLog Log;

        public static void WriteLine(object line)
        {
            Log.WriteLine(line);
        }
    }
}
