// The start: builds the game's scenes in code, runs frames and plays typed commands from standard input.
// `dotnet run --project example [-- --remote]`: --remote patches from the storage server replacement (stubs/StorageServer).
using System;
using System.IO;
using System.Linq;

public static class Program
{
    public static int Main(string[] args)
    {
        bool remote = args.Contains("--remote");
        if (remote && Environment.GetEnvironmentVariable("UNITY_STORAGE_URL") == null) Storage.Start();
        Boot.Start(remote);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Console.Write(Commands.Run(line));
            if (UnityEngine.Application.quitRequested) break;   // the game quit, as a device ends the app
        }
        UnityEngine.PlayerPrefs.Save();
        return 0;
    }
}

// Starts the storage server replacement (stubs/StorageServer) on this machine and points the game's storage URLs at it.
public static class Storage
{
    public static System.Net.HttpListener Start(int port = 8765)
    {
        string folder = Environment.GetEnvironmentVariable("UNITY_STORAGE_FOLDER");
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); folder == null && d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs/StorageServer/storage"))) folder = Path.Combine(d.FullName, "stubs/StorageServer/storage");
        var listener = StorageServer.Start(port, folder);
        Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", "http://127.0.0.1:" + port);
        return listener;
    }
}
