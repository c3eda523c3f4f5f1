// The start scenes as the engine would load them: "Patch" (the first scene: the patch screen and the managers that
// live across scenes), "Prologue" and "Loading". Art is placeholder sprites by name.
using static B;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class PatchScenes
{
    public static void Register(bool remotePatch)
    {
        Host.RegisterScene("Patch", () => Patch(remotePatch));
        Host.RegisterScene("Prologue", Prologue);
        Host.RegisterScene("Loading", Loading);
    }

    static Transform NewCanvas() => B.UI<Canvas>("Canvas", null).transform;

    // Taps: "Canvas/TouchText" once the bar is full and "Touch to Start." blinks.
    static void Patch(bool remotePatch)
    {
        var canvas = NewCanvas();
        B.Image("Title", canvas).sprite = Art("title");
        var bar = B.UI<Slider>("ProgressBar", canvas);
        var message = B.Text("TouchText", canvas);
        message.gameObject.AddComponent<SimpleBlink>();
        var touch = message.gameObject.AddComponent<Button>();

        // BundleAssetPatchDev always sits on the loader (TextManager.titleTxt shows the save notice through it);
        // with the remote patch it is switched off and BundleAssetPatch with CachingDownload does the loading.
        var loader = B.Go("PatchLoader");
        var dev = loader.AddComponent<BundleAssetPatchDev>();
        B.Set(dev, "progressBar", bar);
        B.Set(dev, "loadingMessage", message);
        dev.verTxt = B.Text("Version", canvas);
        dev.notice = B.Text("Notice", canvas);
        UnityAction start = dev.StartGame;
        if (remotePatch)
        {
            dev.enabled = false;
            var patch = loader.AddComponent<BundleAssetPatch>();
            B.Set(patch, "progressBar", bar);
            B.Set(patch, "loadingMessage", message);
            loader.AddComponent<CachingDownload>();
            start = patch.StartGame;
        }
        touch.onClick.AddListener(start);

        // The managers that DontDestroyOnLoad; ConfigManager first, as its first-run wipe of the saves comes first.
        B.Go("ConfigManager", null, typeof(ConfigManager));
        B.Go("TextManager", null, typeof(TextManager)).GetComponent<TextManager>().titleTxt = dev;
        B.Go("DataManager", null, typeof(DataManager));
        B.Go("ItemDataManager", null, typeof(ItemDataManager));
        B.Go("MissionManager", null, typeof(MissionManager));
        var zones = B.Go("ZoneManager", null, typeof(ZoneManager)).GetComponent<ZoneManager>();
        zones.nextZoneColor = Color.white; zones.dayTime = true;
        B.Go("SkillManager", null, typeof(SkillManager));
        var sound = B.Go("SoundManager", null, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>();
        foreach (var f in new[] { "criticalHit", "hitSound", "teleport", "enemyAttack", "enemyDie", "enemyDisappear", "pickUp", "levelUp" })
            B.Set(sound, f, new AudioClip { name = f });
    }

    // Taps: "Canvas/Next" when it blinks: text page, first picture, second picture, then "Loby".
    static void Prologue()
    {
        var canvas = NewCanvas();
        var p = B.Go("Prologue").AddComponent<PrologueLoad>();
        // The scene's own pictures are the Korean ones; English and Japanese are swapped in by PrologueLoad.
        p.curImg = B.Image("Picture", canvas);
        p.curImg.sprite = Art("prologue01_kor");
        p.nextImg = Art("prologue02_kor");
        p.curEng = Art("prologue01_eng"); p.nextEng = Art("prologue02_eng");
        p.curJpn = Art("prologue01_jpn"); p.nextJpn = Art("prologue02_jpn");
        p.firstWord = B.Text("FirstWord", canvas);
        p.secondWord = B.Text("SecondWord", canvas);
        p.fCover = B.Image("Cover", canvas);
        p.fCover.color = Color.black;
        p.nextT = B.Text("Next", canvas);
        p.nextT.gameObject.AddComponent<SimpleBlink>();
        p.nextT.gameObject.AddComponent<Button>().onClick.AddListener(p.GotoNext);
        p.nextBtn = p.nextT.gameObject;
    }

    // No taps: the bar fills and the target scene follows.
    static void Loading()
    {
        var canvas = NewCanvas();
        var l = B.Go("LoadingSceneManager").AddComponent<LoadingSceneManager>();
        l.loadImg = B.Image("LoadImg", canvas);
        B.Set(l, "progressBar", B.UI<Slider>("ProgressBar", canvas));
    }
}
