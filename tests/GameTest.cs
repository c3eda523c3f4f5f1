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

    // The same random draws each run, whatever ran before.
    protected void Start(bool remotePatch = false)
    {
        UnityEngine.Random.InitState(7);
        Boot.Start(remotePatch);
    }

    // Types each line as a player would, returning what the commands print.
    protected string Play(params string[] lines) => string.Concat(lines.Select(Commands.Run));

    // A first start: the patch screen's tap, then the prologue's pages, up to the lobby.
    protected void PlayThroughPrologue()
    {
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 1");
        for (int page = 0; page < 3 && Scene == "Prologue"; page++) Play("wait 7", "tap Canvas/Next", "wait 1");
        Assert.True(WaitUntil(() => Scene == "Loby", 10));
    }

    protected bool Logged(string text) => Log.Any(l => l.Contains(text));

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static string TextOf(string path) => Commands.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    // Runs frames until the condition holds, at most the given seconds of game time.
    protected static bool WaitUntil(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Host.Frame();
        }
        return condition();
    }

    public void Dispose()
    {
        Host.Reset();
        Debug.Sink = Console.WriteLine;
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }
}
