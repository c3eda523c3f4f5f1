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

    // The day count ConfigManager keeps: whole days since 2018-05-16.
    protected static int Today => (DateTime.Now - new DateTime(2018, 5, 16)).Days;

    // A save past the tutorials (checked today) with the first three crews, all in the party, plus the given keys (an int
    // or an int[] each); then the start and a tap into the lobby.
    protected void EnterLoby(params (string key, object value)[] saved)
    {
        PlayerPrefs.SetInt("checkDay", Today);
        PlayerPrefsX.SetIntArray("crews", new[] { 1001, 1002, 1003 });
        PlayerPrefsX.SetIntArray("selectedJob", new[] { 1001, 1002, 1003 });
        foreach (var (key, value) in saved)
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefsX.SetIntArray(key, (int[])value);
        Start();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 2");
        Assert.Equal("Loby", Scene);
        Assert.Empty(Host.Errors);
    }

    // The same with the first zones open, then the zone's portal into "main" (ToZone).
    protected void EnterZone(int zone, params (string key, object value)[] saved)
    {
        EnterLoby(saved.Prepend(("openZone", new[] { 801, 1004, 1005, 1006, 2001 })).ToArray());
        ToZone(zone);
    }

    // From the lobby through a zone's portal: "main" with the zone's scene beside it, once the party is in (or a box asks).
    protected void ToZone(int zone)
    {
        Play("tap Zone" + zone + "/Portal", "wait 1", "tap PortalPanel/Frame/Play");
        Assert.True(WaitUntil(() => InZone(zone), 15));
        Assert.True(WaitUntil(() => GameManager.instance.playerLoaded || Time.timeScale == 0, 10));
        Play("wait 1");
    }

    // A saved inventory of ten slots (id and count; a gear's count is its capacity), nothing enhanced.
    protected static void SaveInventory(params (int id, int n)[] items)
    {
        var slots = items.Concat(Enumerable.Repeat((0, 0), 10 - items.Length)).ToArray();
        PlayerPrefsX.SetIntArray("inventorySlots", slots.Select(s => s.Item1).ToArray());
        PlayerPrefsX.SetIntArray("inventoryNums", slots.Select(s => s.Item2).ToArray());
        PlayerPrefsX.SetIntArray("inventoryExps", new int[10]);
        PlayerPrefsX.SetIntArray("inventoryStats", new int[10]);
    }

    // A first start: the patch screen's tap, then the prologue's pages, up to the lobby.
    protected void PlayThroughPrologue()
    {
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 1");
        for (int page = 0; page < 3 && Scene == "Prologue"; page++) Play("wait 7", "tap Canvas/Next", "wait 1");
        Assert.True(WaitUntil(() => Scene == "Loby", 10));
    }

    // Walks the leader by touches on the ground, a few metres at a time (the camera looks north: southward only a few
    // metres show below the party), first north or south, then east or west (which keeps clear of the zone's portals);
    // it stops when the leader leaves the scene (a portal).
    protected static void WalkTo(Vector3 to, float within = 3)
    {
        var leader = GameObject.FindWithTag("Player").transform;
        foreach (var leg in new[] { new Vector3(leader.position.x, 0, to.z), to })
            for (int i = 0; i < 30 && leader && Vector3.Distance(leader.position, leg) > (leg == to ? within : 1); i++)
            {
                var p = leader.position;
                var step = p + Vector3.ClampMagnitude(leg - p, leg.z < p.z - 1 ? 4 : 6);
                Commands.Run($"touch {step.x} 0 {step.z}");
                Host.Wait(1.5f);
            }
    }

    protected bool Logged(string text) => Log.Any(l => l.Contains(text));

    protected bool Shown(string path) => !Play("show " + path).StartsWith("no active object");
    // The message box's text (null while it is hidden), and the message line of the zone's screen.
    protected string Box => Shown("MsgBox/Box") ? TextOf("MsgBox/Box/Text") : null;
    protected static string Message => TextOf("Canvas/Message");
    // A figure of the wallet: the lobby's wallet panel, or the zone's.
    protected static int Wallet(string name) => int.Parse(TextOf((Scene == "Loby" ? "WalletPanel/" : "Wallet/") + name));

    protected static bool InZone(int zone) => Scene == "main" && UnityEngine.SceneManagement.SceneManager.GetSceneByName(ZoneScenes.SceneOf(zone)).isLoaded;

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
