// The start: builds the game's scenes in code, runs frames and plays typed commands from standard input.
// `dotnet run --project example [-- --remote]`: --remote patches from the storage server replacement (stubs/StorageServer).
using System;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        bool remote = args.Contains("--remote");
        Boot.Start(remote);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Console.Write(Commands.Run(line));
        }
        UnityEngine.PlayerPrefs.Save();
        return 0;
    }
}
