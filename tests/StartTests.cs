// Patching, the prologue, the language and the saves, from the first scene as the example builds it.
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void LocalPatchOpensThePrologueWhosePagesLeadToTheLobby()
    {
        Start();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        // The local patch leaves the progress bar full.
        Assert.Equal(1f, Commands.Find("Canvas/ProgressBar").GetComponent<UnityEngine.UI.Slider>().value);
        Play("tap Canvas/TouchText", "wait 1");
        Assert.Equal("Prologue", Scene);
        Assert.Equal("The portals have opened.", TextOf("Canvas/FirstWord"));
        // The loop stops as soon as the scene leaves Prologue, so a shorter prologue gets no extra
        // taps.
        for (int page = 0; page < 3 && Scene == "Prologue"; page++) Play("wait 7", "tap Canvas/Next", "wait 1");
        Assert.True(WaitUntil(() => Scene == "Loby", 10));
    }

    [Fact]
    public void TheSaveNoticeFollowsTheDeviceLanguage()
    {
        // The language is set before Start so the notice is chosen from it.
        Host.Language = SystemLanguage.Japanese;
        Start();
        Host.Wait(1);
        Assert.Equal("<注意>アプリの削除時セーブデータは削除されます。", TextOf("Canvas/Notice"));
    }

    [Fact]
    public void AfterTheTutorialARestartGoesStraightToTheLobbyAndANewDayResetsTheGift()
    {
        // A save past the tutorial, last played yesterday.
        PlayerPrefs.SetInt("checkDay", Today - 1);
        PlayerPrefsX.SetIntArray("crews", new[] { 1001, 1002, 1003 });
        Start();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        // Start rewrites the check day to today, which is what grants the gift.
        Assert.Equal(Today, PlayerPrefs.GetInt("checkDay"));
        Assert.True(Logged("daily gift: True"));
        Play("tap Canvas/TouchText", "wait 1");
        Assert.Equal("Loby", Scene);

        // Again the same day: no gift.
        Log.Clear();
        Start();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Assert.True(Logged("daily gift: False"));
    }

    [Fact]
    public void RemotePatchDownloadsEveryBundleOnceThenOnlyTheManifest()
    {
        var server = Storage.Start(18765);
        try
        {
            Start(remotePatch: true);
            Assert.True(WaitUntil(() => Logged("Down load end"), 60));
            string data = Path.Combine(Application.persistentDataPath, "AssetData");
            // This is the file count after a full download. The corrupt-manifest test below
            // expects the same count.
            Assert.Equal(9, Directory.GetFiles(data).Length);
            Play("tap Canvas/TouchText", "wait 1");
            Assert.Equal("Loby", Scene);

            var stamp = File.GetLastWriteTimeUtc(Path.Combine(data, "monsters"));
            Start(remotePatch: true);
            Assert.True(WaitUntil(() => Logged("Down load end"), 60));
            // An unchanged write time shows the bundle was not fetched a second time.
            Assert.Equal(stamp, File.GetLastWriteTimeUtc(Path.Combine(data, "monsters")));
        }
        finally { server.Stop(); System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", null); }
    }

    [Fact]
    public void WithTheStorageServerDownThePatchLogsTheErrorAndWaits()
    {
        // No server listens on this port.
        System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", "http://127.0.0.1:18799");
        try
        {
            Start(remotePatch: true);
            Host.Wait(3);
            Assert.True(Logged("Cannot connect to destination host"));
            // The failed patch stays in the Patch scene instead of moving on.
            Assert.Equal("Patch", Scene);
        }
        finally { System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", null); }
    }

    [Fact]
    public void DailyMonstersNewToTheTableJoinAShorterSavedList()
    {
        // Saved when the table held two daily monsters, the first defeated today.
        EnterLoby(("dailyMonster", new[] { -13015, 19025 }));
        // The saved entries keep their order and sign, with the negative one marking the defeat.
        // The table's remaining daily monsters are appended after them.
        Assert.Equal(new[] { -13015, 19025, 19035, 14045, 19055, 16065, 19075, 20085 }, DataManager.instance.dailyMonster);
    }

    [Fact]
    public void ThePatchSceneLoadedAgainKeepsOneOfEachManagerAndRunsNoSecondStartUp()
    {
        EnterLoby();
        Log.Clear();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Boot.FirstScene);
        Host.Wait(1);
        Assert.Single(Object.FindObjectsOfType<ConfigManager>());
        Assert.Single(Object.FindObjectsOfType<DataManager>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        // No "login time" line means the start-up did not run again.
        Assert.False(Logged("login time"));
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 2");
        Assert.Equal("Loby", Scene);
    }

    [Fact]
    public void APatchThatBrokeOffOrLeftACorruptManifestFetchesEveryBundleAgain()
    {
        // A storage whose monsters bundle is missing: the patch stops there and stores no new manifest.
        string storage = Path.Combine(Path.GetTempPath(), "storage-" + System.Guid.NewGuid().ToString("N"));
        var root = new DirectoryInfo(System.AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs/StorageServer/storage"))) root = root.Parent;
        string served = Path.Combine(root.FullName, "stubs/StorageServer/storage");
        foreach (var f in Directory.GetFiles(served, "*", SearchOption.AllDirectories))
        {
            // The stub storage is copied so that moving a bundle leaves the shared files
            // untouched.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(storage, Path.GetRelativePath(served, f))));
            File.Copy(f, Path.Combine(storage, Path.GetRelativePath(served, f)));
        }
        string monsters = Path.Combine(storage, "v0/b/YOUR_PROJECT_ID.appspot.com/o/BundleAssets/monsters");
        // Without the monsters bundle the server answers 404 for it.
        File.Move(monsters, monsters + ".away");
        System.Environment.SetEnvironmentVariable("UNITY_STORAGE_FOLDER", storage);
        var server = Storage.Start(18765);
        try
        {
            string data = Path.Combine(Application.persistentDataPath, "AssetData");
            Start(remotePatch: true);
            Assert.True(WaitUntil(() => Logged("404"), 60));
            // This gives the patch time to go on, if it wrongly would, before checking that it
            // stopped.
            Host.Wait(2);
            Assert.False(Logged("Down load end"));
            Assert.False(File.Exists(Path.Combine(data, "StreamingAssets")));

            // The bundle back, and a stored manifest left corrupt: every bundle is fetched again.
            File.Move(monsters + ".away", monsters);
            // A manifest that cannot be read must lead to a full download, not a partial one.
            File.WriteAllText(Path.Combine(data, "StreamingAssets"), "partly written");
            Start(remotePatch: true);
            Assert.True(WaitUntil(() => Logged("Down load end"), 60));
            Assert.Equal(9, Directory.GetFiles(data).Length);
            Play("tap Canvas/TouchText", "wait 1");
            Assert.Equal("Loby", Scene);
        }
        finally
        {
            server.Stop();
            System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", null);
            System.Environment.SetEnvironmentVariable("UNITY_STORAGE_FOLDER", null);
            // Removes the temporary storage copy.
            Directory.Delete(storage, true);
        }
    }
}
