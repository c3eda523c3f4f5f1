// Boots the game as the example does, with saves in a folder of its own, and keeps what it logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.PersistentDataPath = saveDir;
        Host.Language = SystemLanguage.English;
        Debug.Sink = Log.Add;
    }

    protected void Start(bool remotePatch = false) => Boot.Start(remotePatch);

    // Types each line as a player would, returning what the commands print.
    protected string Play(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    protected bool Logged(string text) => Log.Any(l => l.Contains(text));

    public void Dispose()
    {
        Host.Reset();
        Debug.Sink = Console.WriteLine;
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }
}
