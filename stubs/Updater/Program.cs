// Plain stand-in for the maker's updater programs (GetLatestVersion.exe of mFastRen,
// appdate.exe of QPlayer): it only prints the arguments it was started with.
using System;

namespace Updater
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("Updater stand-in started with: " + string.Join(" ", args));
        }
    }
}
