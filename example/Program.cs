using System;

namespace Example
{
    /// <summary>
    /// Starts the game: dotnet run --project example [--prefs FILE] [--scene NAME] [--android],
    /// then reads commands from standard input, one a line, and answers each on standard output.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefs = "prefs.txt", scene = "Splash";
            bool android = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i] == "--android") android = true;
            }
            var host = new Host(prefs, android);
            host.Start(scene);
            string line;
            while (!host.Ended && (line = Console.ReadLine()) != null)
                Console.WriteLine(host.Command(line));
            if (!host.Ended) host.End();
        }
    }
}
