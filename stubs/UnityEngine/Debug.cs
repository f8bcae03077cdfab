// Stand-in for Unity's Debug: writes to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // A release build, as the game ships.
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
