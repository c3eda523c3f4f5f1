// Jobs 1-3, 30, 31: patching, the prologue, the language and the saves, from the first scene as the example builds it.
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
        Assert.Equal(1f, Commands.Find("Canvas/ProgressBar").GetComponent<UnityEngine.UI.Slider>().value);
        Play("tap Canvas/TouchText", "wait 1");
        Assert.Equal("Prologue", Scene);
        Assert.Equal("The portals have opened.", TextOf("Canvas/FirstWord"));
        for (int page = 0; page < 3 && Scene == "Prologue"; page++) Play("wait 7", "tap Canvas/Next", "wait 1");
        Assert.True(WaitUntil(() => Scene == "Loby", 10));
    }

    [Fact]
    public void TheSaveNoticeFollowsTheDeviceLanguage()
    {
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
            Assert.Equal(9, Directory.GetFiles(data).Length);
            Play("tap Canvas/TouchText", "wait 1");
            Assert.Equal("Loby", Scene);

            var stamp = File.GetLastWriteTimeUtc(Path.Combine(data, "monsters"));
            Start(remotePatch: true);
            Assert.True(WaitUntil(() => Logged("Down load end"), 60));
            Assert.Equal(stamp, File.GetLastWriteTimeUtc(Path.Combine(data, "monsters")));
        }
        finally { server.Stop(); System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", null); }
    }

    [Fact]
    public void WithTheStorageServerDownThePatchLogsTheErrorAndWaits()
    {
        System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", "http://127.0.0.1:18799");
        try
        {
            Start(remotePatch: true);
            Host.Wait(3);
            Assert.True(Logged("Cannot connect to destination host"));
            Assert.Equal("Patch", Scene);
        }
        finally { System.Environment.SetEnvironmentVariable("UNITY_STORAGE_URL", null); }
    }
}
