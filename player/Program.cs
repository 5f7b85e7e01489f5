using System;

namespace Player
{
    // The start program: plays the Unity player's part (see README.md).
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Brimerel player: the engine stand-in is not in the build yet.");
            return 0;
        }
    }
}
