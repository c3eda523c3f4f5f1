// Job 18, the skills (issue 8), in "main" and a zone as the example builds them, reached through the lobby's portal:
// slots by level, the cast bar, names, cooldowns and refusals, the auto-skill toggle, each kind of skill in the skill
// table by the game's formulas, companions' skills and monsters' skills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SkillTests : GameTest
{
    static int Today => (DateTime.Now - new DateTime(2018, 5, 16)).Days;

    // A crew member's save: its level and the skills in its slots A, B, C (0: the job's defaults).
    static (string, int)[] Crew(int job, int level, int a = 0, int b = 0, int c = 0)
    {
        int n = (job - 1000) * 100;
        return new[] { ("level" + job, level), ("skillA" + job, a == 0 ? n + 1 : a), ("skillB" + job, b == 0 ? n + 3 : b), ("skillC" + job, c == 0 ? n + 5 : c) };
    }

    // A save past the tutorials with the given party (leader first); the start, the lobby's portal into the zone,
    // and a walk out of the gate's peace area until the monsters are about.
    void EnterZone(int zone, params (string, int)[][] crew)
    {
        PlayerPrefs.SetInt("checkDay", Today);
        PlayerPrefsX.SetIntArray("crews", new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007 });
        PlayerPrefsX.SetIntArray("openZone", new[] { 801, 1004, 1005, 1006 });
        PlayerPrefsX.SetIntArray("selectedJob", crew.Select(c => int.Parse(c[0].Item1.Substring(5))).ToArray());
        foreach (var (key, value) in crew.SelectMany(c => c)) PlayerPrefs.SetInt(key, value);
        Start();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 2", "tap Zone" + zone + "/Portal", "wait 1", "tap PortalPanel/Frame/Play");
        Assert.True(WaitUntil(() => Scene == "main" && SceneManager.GetSceneByName("Zone" + zone).isLoaded, 15));
        Play("wait 1", "touch 24 0 114", "wait 10");
    }

    static GameObject Leader => GameObject.FindWithTag("Player");
    static PlayerParams Params(string member) => GameObject.Find(member).GetComponent<PlayerParams>();
    static MonsterParams[] Monsters => GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<MonsterParams>()).Where(m => !m.isDead).ToArray();
    static float Dist(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

    // The monster nearest the leader, made sturdy enough to outlast the skill.
    static MonsterParams Foe()
    {
        var m = Monsters.OrderBy(x => Dist(x, Leader.transform)).First();
        m.maxHp = m.curHp = 99999;
        return m;
    }
    static string PathOf(Component c) => Commands.PathOf(c.transform);

    // The skill name over a character (ActionSkillIcon), or null while none shows.
    static string NameOver(Component who)
    {
        var frame = who.GetComponent<ActionSkillIcon>().actSkillFrame;
        return frame.activeInHierarchy ? frame.GetComponentInChildren<Text>().text : null;
    }

    // Runs frames until the condition holds (at most 10 s), then for the given seconds more, noting each drop of
    // the monsters' HP with its time after the condition (negative before it); `began` is when the condition held.
    float began;
    List<(float t, MonsterParams m, int hp)> Hits(Func<bool> start, float seconds, params MonsterParams[] ms)
    {
        var hits = new List<(float t, MonsterParams m, int hp)>();
        var last = ms.Select(m => m.curHp).ToArray();
        float t = 0, t0 = -1;
        for (; t0 < 0 ? t < 10 : t < t0 + seconds; t += Host.FrameTime)
        {
            if (t0 < 0 && start()) t0 = t;
            Host.Frame();
            for (int i = 0; i < ms.Length; i++)
                if (ms[i].curHp < last[i]) hits.Add((t, ms[i], last[i] - ms[i].curHp));
            last = ms.Select(m => m.curHp).ToArray();
        }
        Assert.True(t0 >= 0, "never started");
        began = t0;
        return hits.Select(h => (h.t - t0, h.m, h.hp)).ToList();
    }

    // What the game's own formula (PlayerParams.SkillAttackValue) gives this crew member against the monster: the
    // lowest and highest of many rolls, times the skill's power and split over its hits and actors.
    static (int lo, int hi) Expected(PlayerParams p, MonsterParams m, int id, int parts, bool dot = false)
    {
        var rolls = Enumerable.Range(0, 400).Select(_ => p.SkillAttackValue(m)).ToArray();
        var s = Skill(p, id);
        int power = dot ? s.dPower : s.power, split = dot ? s.dCount : s.count * parts;
        return (Math.Max(1, (int)(rolls.Min() * power * 0.01f) / split), Math.Max(1, (int)(rolls.Max() * power * 0.01f) / split));
    }
    static SkillParams Skill(Component who, int id) => UnityEngine.Object.FindObjectsOfType<SkillParams>().First(s => s.id == id && s.GetComponent<SkillSlot>().player == who.gameObject);

    // Walks the leader a few steps away from the monster, out of its fight, so that only the skill hits it.
    static void StepAway(Component m)
    {
        var p = Leader.transform.position;
        var to = p + (p - m.transform.position).normalized * 6;
        Commands.Run($"touch {to.x} 0 {to.z}");
    }

    [Fact]
    public void ASlotOpensByLevelCastsThroughTheCastBarShowsItsNameAndCoolsDown()
    {
        EnterZone(801, Crew(1001, 12, 101));
        float Y(int n) => Commands.Find("SkillGroup/Skill" + n).transform.localPosition.y;
        Assert.Equal((0f, 0f, -1000f), (Y(1), Y(2), Y(3)));   // B opens at 10, C at 20

        var m = Foe();
        Play("touchobj " + PathOf(m), "tap SkillGroup/Skill1");
        var bar = Commands.Find("Player/center/CastBar").GetComponent<Image>();
        Assert.True(WaitUntil(() => bar.enabled, 10));
        var hits = Hits(() => !bar.enabled, 0.5f, m);
        Assert.InRange(began, 0.45f, 0.6f);                     // castTime 5: half a second
        Assert.Equal("Shield Bash", NameOver(Leader.transform));
        var (lo, hi) = Expected(Leader.GetComponent<PlayerParams>(), m, 101, 1);
        Assert.InRange(Assert.Single(hits).hp, lo, hi);
        Assert.Equal((MonsterFSM.State.Stun, 1), (m.GetComponent<MonsterFSM>().currentState, m.curCcState));

        var cool = Commands.Find("SkillGroup/Skill1/Cool").GetComponent<Image>();
        Assert.True(cool.enabled);
        Play("wait 1.5");
        Assert.InRange(cool.fillAmount, 0.7f, 0.78f);           // coolTime 8 s, 2 s gone
        Play("tap SkillGroup/Skill1", "wait 1");
        Assert.False(bar.enabled);
        Assert.Null(NameOver(Leader.transform));
        Play("wait 5.2");
        Assert.False(cool.enabled);
        Play("tap SkillGroup/Skill1");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Shield Bash", 5));
    }

    [Fact]
    public void WithoutATargetAnAttackSlotSaysSoAndCastsNothing()
    {
        EnterZone(801, Crew(1002, 5));
        foreach (var x in Monsters.Where(x => Dist(x, Leader.transform) < 5)) x.transform.position += Vector3.forward * 20;
        Play("tap SkillGroup/Skill1", "wait 1");
        Assert.Equal("No target.", TextOf("Canvas/Message"));
        Assert.False(Commands.Find("Player/center/CastBar").GetComponent<Image>().enabled);
        Assert.False(Commands.Find("SkillGroup/Skill1/Cool").GetComponent<Image>().enabled);
    }
}
