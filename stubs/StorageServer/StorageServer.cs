// Stand-in for the game's bundle storage server (the cloud file storage its patch URLs name; none is reachable here):
// serves the files of a folder over HTTP on 127.0.0.1:<port>, GET only, 404 for a missing file. The URL path, decoded
// (so "BundleAssets%2Fzones" is "BundleAssets/zones") and without its query, is the file's path under the folder.
// Run: dotnet run --project stubs/StorageServer -- <port> [folder, default ./storage]; the game finds it through
// UNITY_STORAGE_URL=http://127.0.0.1:<port>. Start(port, folder) serves in-process (tests).
using System;
using System.IO;
using System.Net;
using System.Threading;

public static class StorageServer
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        string root = args.Length > 1 ? args[1] : "storage";
        Start(port, root);
        Console.WriteLine("storage: serving " + Path.GetFullPath(root) + " on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string root)
    {
        root = Path.GetFullPath(root);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { Answer(listener.GetContext(), root); }
                catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(HttpListenerContext c, string root)
    {
        string path = c.Request.RawUrl.Split('?')[0];
        string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
        HttpListenerResponse res = c.Response;
        if (c.Request.HttpMethod != "GET") res.StatusCode = 405;
        else if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file)) res.StatusCode = 404;
        else
        {
            byte[] data = File.ReadAllBytes(file);
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }
        Console.WriteLine("storage: " + c.Request.HttpMethod + " " + path + " " + res.StatusCode);
        res.Close();
    }
}
