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
        if (Environment.GetEnvironmentVariable("SKILLSEED") is string seed) UnityEngine.Random.InitState(int.Parse(seed));
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 2", "tap Zone" + zone + "/Portal", "wait 1", "tap PortalPanel/Frame/Play");
        Assert.True(WaitUntil(() => Scene == "main" && SceneManager.GetSceneByName("Zone" + zone).isLoaded, 15));
        Play("wait 1", "touch 24 0 114", "wait 10");
    }

    static GameObject Leader => GameObject.FindWithTag("Player");
    static PlayerParams Params(string member) => GameObject.Find(member).GetComponent<PlayerParams>();
    static MonsterParams[] Monsters => GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<MonsterParams>()).Where(m => !m.isDead).ToArray();
    static float Dist(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

    // Monsters (the passive ones first, then the nearest), the first where it stands (or 2.5 m ahead of the leader, on screen),
    // the others at the given distances beside it, all made sturdy enough to outlast the skills.
    static MonsterParams[] Pack(bool byLeader, params float[] beside)
    {
        var all = Monsters.OrderBy(x => x.agrType != 1).ThenBy(x => Dist(x, Leader.transform)).Take(beside.Length + 1).ToArray();
        var at = byLeader ? Leader.transform.position + Vector3.forward * 2.5f : all[0].transform.position;
        for (int i = 0; i < all.Length; i++)
        {
            if (byLeader || i > 0) all[i].transform.position = at + Vector3.right * (i == 0 ? 0 : beside[i - 1]);
            all[i].maxHp = all[i].curHp = 99999;
        }
        foreach (var x in Monsters.Except(all).Where(x => Dist(x, Leader.transform) < 15)) x.transform.position += Vector3.forward * 40;
        return all;
    }
    static string PathOf(Component c) => Commands.PathOf(c.transform);

    // The skill name over a character (ActionSkillIcon), or null while none shows.
    static string NameOver(Component who)
    {
        var frame = who.GetComponent<ActionSkillIcon>().actSkillFrame;
        return frame.activeInHierarchy ? frame.GetComponentInChildren<Text>().text : null;
    }

    // Runs frames until the condition holds (at most 40 s), then does `then` and runs the given seconds more, noting
    // each drop of the monsters' HP in every frame with its time after the condition; `began`: when it held.
    List<(float t, MonsterParams m, int hp)> Hits(Func<bool> start, float seconds, params MonsterParams[] ms) => Hits(start, seconds, null, ms);
    List<(float t, MonsterParams m, int hp)> Hits(Func<bool> start, float seconds, Action then, params MonsterParams[] ms) =>
        Track(start, seconds, then, ms).Where(c => c.d < 0).Select(c => (c.t, (MonsterParams)c.who, -c.d)).ToList();
    List<(float t, CharacterParams who, int d)> Track(Func<bool> start, float seconds, Action then, params CharacterParams[] ms)
    {
        var changes = new List<(float t, CharacterParams who, int d)>();
        var last = ms.Select(m => m.curHp).ToArray();
        var held = Held.Select(m => m.transform.position).ToArray();
        Action note = () =>
        {
            for (int i = 0; i < ms.Length; i++) if (ms[i].curHp != last[i]) changes.Add((Time.time, ms[i], ms[i].curHp - last[i]));
            last = ms.Select(m => m.curHp).ToArray();
            for (int i = 0; i < held.Length; i++) Held[i].transform.position = held[i];
        };
        Host.AfterFrame += note;
        try
        {
            float from = Time.time;
            Assert.True(WaitUntil(start, 40), "never started");
            float t0 = Time.time;
            Began = t0 - from;
            then?.Invoke();
            Host.Wait(t0 + seconds - Time.time);
            return changes.Select(h => (h.t - t0, h.who, h.d)).ToList();
        }
        finally { Host.AfterFrame -= note; }
    }
    float Began;
    // Monsters kept where they stand while Hits runs (the skill's geometry, not their walking, is under test).
    MonsterParams[] Held = new MonsterParams[0];

    // What the game's own formula (PlayerParams.SkillAttackValue) gives this crew member against the monster: the
    // lowest and highest of many rolls, times the skill's power and split over its hits and actors.
    static (int lo, int hi) Expected(PlayerParams p, MonsterParams m, int id, int parts, bool dot = false)
    {
        var rolls = Enumerable.Range(0, 400).Select(_ => p.SkillAttackValue(m)).ToArray();
        var s = Skill(p, id);
        int power = dot ? s.dPower : s.power, split = dot ? s.dCount : s.count * parts;
        return (Math.Max(1, (int)(rolls.Min() * power * 0.01f) / split), Math.Max(1, (int)(rolls.Max() * power * 0.01f) / split));
    }
    static (int lo, int hi) Range(Func<int> roll, int power, int split)
    {
        var rolls = Enumerable.Range(0, 400).Select(_ => roll()).ToArray();
        return ((int)(rolls.Min() * power * 0.01f) / split, (int)(rolls.Max() * power * 0.01f) / split);
    }
    // Whether a time falls on a beat of the given gap, from 0 (each beat a frame or so late, as WaitForSeconds is).
    static bool OnBeat(float t, float gap) { int k = (int)Math.Round(t / gap); return t - k * gap > -0.05f && t - k * gap < 0.05f + 0.04f * k; }
    // A drop of HP made of a whole number of the skill's hits (hits landing in one frame add up).
    static bool Whole(int drop, (int lo, int hi) one) => Enumerable.Range(1, 12).Any(k => drop >= k * one.lo && drop <= k * one.hi);
    static SkillParams Skill(Component who, int id) => UnityEngine.Object.FindObjectsOfType<SkillParams>().First(s => s.id == id && s.GetComponent<SkillSlot>().player == who.gameObject);

    // Walks the leader a few steps away from the monster, out of its fight, so that only the skill hits it.
    static void StepAway(Component m)
    {
        var p = Leader.transform.position;
        var to = p + (p - m.transform.position).normalized * 6;
        Commands.Run($"touch {to.x} 0 {to.z}");
    }

    // A finger on a monster's body (its middle, where a moving camera still finds it).
    static void TouchBody(Component m)
    {
        var p = m.transform.position;
        Commands.Run($"touch {p.x} 0.6 {p.z}");
    }

    // A sturdy monster set a step ahead of the leader (held there till it strikes): one that attacks on sight,
    // or else one the leader strikes first.
    MonsterParams Striker()
    {
        var m = Monsters.OrderBy(x => x.agrType != 2).ThenBy(x => Dist(x, Leader.transform)).First();
        m.maxHp = m.curHp = 99999;
        m.transform.position = Leader.transform.position + Vector3.forward * 0.6f;
        Held = new[] { m };
        if (m.agrType != 2) TouchBody(m);
        Track(() => m.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Attack, 0, null);
        Held = new MonsterParams[0];
        return m;
    }

    [Fact]
    public void ASlotOpensByLevelCastsThroughTheCastBarShowsItsNameAndCoolsDown()
    {
        EnterZone(801, Crew(1001, 12, 101));
        float Y(int n) => Commands.Find("SkillGroup/Skill" + n).transform.localPosition.y;
        Assert.Equal((0f, 0f, -1000f), (Y(1), Y(2), Y(3)));   // B opens at 10, C at 20

        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill1");
        var bar = Commands.Find("Player/center/CastBar").GetComponent<Image>();
        Assert.True(WaitUntil(() => bar.enabled, 10));
        var hits = Hits(() => !bar.enabled, 0.5f, m);
        Assert.InRange(Began, 0.45f, 0.6f);                     // castTime 5: half a second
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

    // Shots at the target: one arrow (Straight), a fan of five each a fifth of the skill (Diffusion), a ball that
    // homes in (DefaultFollower), a lance whose interceptors each strike in full, and a thrust with no effect.
    [Theory]
    [InlineData(1002, 201, "Power Shot", 1, 1)]
    [InlineData(1002, 202, "Multi Shot", 5, 5)]
    [InlineData(1007, 702, "Spirit Lance", 1, 0)]
    [InlineData(1007, 704, "Dark Bomb", 1, 1)]
    [InlineData(1006, 602, "Boomerang Blade", 1, 3)]
    [InlineData(1005, 501, "Thrust", 1, 1)]
    public void ShotsHitTheirTargetByTheSkillsPower(int job, int id, string name, int parts, int count)
    {
        EnterZone(801, Crew(job, 12, id));
        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == name, 3, () => StepAway(m), m);
        var one = Expected(Leader.GetComponent<PlayerParams>(), m, id, parts);
        Assert.NotEmpty(hits);
        Assert.All(hits, h => Assert.True(h.t >= 0 && Whole(h.hp, one), h.hp + " not a whole number of " + one));
        if (count > 0) Assert.InRange(hits.Sum(h => h.hp), count * one.lo, count * one.hi);
    }

    // Areas: arrows falling on the target's spot (LocalPoint) and a quake around the caster (detail 4); monsters
    // inside the range are hit, one farther off is not.
    [Theory]
    [InlineData(1002, 205, "Arrow Rain", 5, 6f)]
    [InlineData(1001, 102, "Earth Quake", 1, 6f)]
    public void AnAreaSkillHitsEveryMonsterInItsRange(int job, int id, string name, int parts, float away)
    {
        EnterZone(801, Crew(job, 12, id));
        var ms = Held = Pack(true, 1.2f, away);
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == name, 3, () => StepAway(ms[0]), ms);
        foreach (var m in ms.Take(2))
        {
            var one = Expected(Leader.GetComponent<PlayerParams>(), m, id, parts);
            Assert.Contains(hits, h => h.m == m);
            Assert.All(hits.Where(h => h.m == m), h => Assert.True(Whole(h.hp, one), h.hp + " not a whole number of " + one));
        }
        Assert.DoesNotContain(hits, h => h.m == ms[2]);
    }

    // Chain lightning: bolts (LightningBolt) from the caster to the target and on to the next two monsters within
    // 3 m of it, each striking every 0.3 s over the skill's 1.5 s with a third of its power.
    [Fact]
    public void ChainLightningLinksCasterTargetAndTheNextMonstersWithBolts()
    {
        EnterZone(801, Crew(1003, 12, 303));
        var ms = Held = Pack(true, 1f, 1.8f);
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == "Chain Lightning", 0.4f, ms);
        var bolts = UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.enabled).Select(l => (from: l.GetPosition(0), to: l.GetPosition(l.positionCount - 1))).ToList();
        var at = new[] { Leader.transform }.Concat(ms.Select(m => m.transform)).Select(x => x.position).ToArray();
        hits.AddRange(Hits(() => true, 2.5f, () => StepAway(ms[0]), ms));
        // one path: caster to the target, on to a second monster, on to the third
        int Who(Vector3 v) => Array.FindIndex(at, a => Vector3.Distance(a, v) < 0.3f);
        var links = bolts.ToDictionary(b => Who(b.from), b => Who(b.to));
        var path = new List<int> { 0 };
        while (path.Count < 4 && links.TryGetValue(path.Last(), out int next)) path.Add(next);
        Assert.Equal(new[] { 1, 2, 3 }, path.Skip(1).OrderBy(x => x));
        foreach (var m in ms)
        {
            var one = Expected(Leader.GetComponent<PlayerParams>(), m, 303, 3);
            Assert.Equal(5, hits.Count(h => h.m == m));
            Assert.All(hits.Where(h => h.m == m), h => Assert.InRange(h.hp, one.lo, one.hi));
        }
        Assert.All(UnityEngine.Object.FindObjectsOfType<LineRenderer>(), l => Assert.False(l.enabled));
    }

    // Around the caster: fire orbiting it strikes the monsters near it (InterceptAround), wolves run at them
    // (SummonFollow), a whirlwind hits those within 3 m (RunNearEffect); each for the skill's duration only.
    [Theory]
    [InlineData(1003, 305, "Fire Orbit", 8f, 1)]
    [InlineData(1006, 605, "Summon Wolf", 15f, 1)]
    [InlineData(1005, 505, "Whirlwind", 1.5f, 3)]
    public void AnOrbitOrASummonStrikesNearbyMonstersForItsDuration(int job, int id, string name, float duration, int parts)
    {
        EnterZone(801, Crew(job, 20, 0, 0, id));
        var ms = Held = Pack(true, 1f);
        Play("tap SkillGroup/Skill3");
        var hits = Hits(() => NameOver(Leader.transform) == name, duration + 3, ms);
        var one = ms.ToDictionary(m => m, m => Expected(Leader.GetComponent<PlayerParams>(), m, id, parts));
        Assert.True(hits.Count >= 3, hits.Count + " hits");
        Assert.All(hits, h => Assert.True(h.t < duration + 1 && Whole(h.hp, one[h.m]), h.t + " s: " + h.hp));
    }

    // Damage over time: a poison arrow, and a charge that also faints (stun): after the hit, dCount equal ticks
    // of (power of the hit's own roll * dPower%) / dCount, spread over dDuration, under the state it sets.
    [Theory]
    [InlineData(1002, 203, "Poison Arrow", 3, 5, 5f, false)]
    [InlineData(1005, 502, "Charge", 5, 2, 1.5f, true)]
    [InlineData(1007, 701, "Curse", 3, 5, 5f, false)]
    public void ADamageOverTimeTicksByTheSkillsFormula(int job, int id, string name, int cc, int ticks, float over, bool stun)
    {
        EnterZone(801, Crew(job, 12, id));
        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == name, over + 2.5f, () => StepAway(m), m);
        var s = Skill(Leader.transform, id);
        var hit = hits[0];
        var dots = hits.Skip(1).ToList();
        Assert.Equal(ticks, dots.Count);
        Assert.Single(dots.Select(d => d.hp).Distinct());
        // the seeds that give the hit also give the tick
        Assert.Contains(Enumerable.Range(1, 9999).Where(x => Math.Max(1, (int)(x * s.power * 0.01f)) == hit.hp),
            x => Math.Max(1, (int)(x * s.dPower * 0.01f) / s.dCount) == dots[0].hp);
        float gap = over / ticks;
        for (int i = 0; i < ticks; i++) Assert.InRange(dots[i].t - (i == 0 ? hit.t : dots[i - 1].t), gap - 0.05f, gap + 0.1f);
        Assert.Equal(0, m.curCcState);
    }

    // Heals: the caster over count ticks (HealPlay), then the whole party at once (HealGroupPlay); each tick is
    // HealValue * power% / count, a second apart.
    [Fact]
    public void AHealRestoresHpInEqualTicksToTheCasterOrTheWholeParty()
    {
        EnterZone(801, Crew(1004, 12, 401, 402).Append(("healPortion", 0)).ToArray(), Crew(1002, 12), Crew(1003, 12));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        foreach (var (slot, name, id, healed) in new[] { ("Skill1", "Heal", 401, 1), ("Skill2", "Mass Heal", 402, 3) })
        {
            foreach (var c in crew) c.playerCurHp = c.curHp = c.maxHp * 3 / 10;
            Play("tap SkillGroup/" + slot);
            var rises = Track(() => NameOver(Leader.transform) == name, 3.5f, null, crew).Where(r => r.d > 0 && r.t < 2.5f && OnBeat(r.t, 1)).ToList();
            var s = Skill(crew[0], id);
            var (lo, hi) = Range(() => crew[0].HealValue(), s.power, s.count);
            foreach (var c in crew.Take(healed))
            {
                var ticks = rises.Where(r => r.who == c).ToList();
                Assert.Equal(3, ticks.Count);
                Assert.Single(ticks.Select(r => r.d).Distinct());
                Assert.InRange(ticks[0].d, lo, hi);
                Assert.InRange(ticks[2].t - ticks[0].t, 1.9f, 2.2f);
            }
            Assert.DoesNotContain(rises, r => !crew.Take(healed).Contains(r.who));
        }
    }

    // A shield (Guard): a barrier of ShieldValue * power% that takes the monsters' blows instead of HP, until they
    // wear it through or duration / count runs out.
    [Fact]
    public void AShieldTakesTheBlowsForItsDuration()
    {
        EnterZone(1006, Crew(1001, 12).Append(("skillBLev1001", 10)).ToArray());   // 8 s at level 10
        var p = Params("Player");
        var m = Striker();
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Guard", 5));
        var s = Skill(p, 103);
        int barrier = p.barrierHp, hp = p.curHp;
        Assert.InRange(barrier, Range(() => p.ShieldValue(), s.power, 1).lo, Range(() => p.ShieldValue(), s.power, 1).hi);
        float cast = Time.time;
        Assert.True(WaitUntil(() => p.barrierHp < barrier, 7));
        Assert.True(p.curHp >= hp);
        Assert.True(WaitUntil(() => p.barrierHp <= 0, 8));   // worn through by blows (below 0) or run out (0)
        if (p.barrierHp == 0) Assert.InRange(Time.time - cast, s.duration * 0.01f - 0.1f, s.duration * 0.01f + 0.3f);
        else Assert.True(Time.time - cast < s.duration * 0.01f);
    }

    // Buffs with their icon (BuffIconAction over each one buffed): War Cry raises the caster's attack by power%,
    // Battle Rush the party's attack speed, both for the skill's duration (10 s), then they end and the icon goes.
    [Theory]
    [InlineData(503, "War Cry", 1)]
    [InlineData(504, "Battle Rush", 3)]
    public void ABuffShowsItsIconAndRaisesAStatForItsDuration(int id, string name, int members)
    {
        EnterZone(801, Crew(1005, 12, 0, id), Crew(1002, 12), Crew(1003, 12));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        var before = crew.Select(c => (c.atkPower, c.atkSpeed)).ToArray();
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == name, 5));
        float start = Time.time, rate = 1 + Skill(crew[0], id).power * 0.01f;
        for (int i = 0; i < 3; i++)
        {
            var icon = crew[i].GetComponent<ActionSkillIcon>().buffImgs[0];
            Assert.Equal(i < members, icon.enabled && icon.sprite.name == "skill" + id);
            if (i >= members) Assert.Equal(before[i], (crew[i].atkPower, crew[i].atkSpeed));
            else if (id == 503) Assert.InRange(crew[i].atkPower, (int)(before[i].atkPower * rate) - 1, (int)(before[i].atkPower * rate) + 1);
            else Assert.Equal(before[i].atkSpeed / rate, crew[i].atkSpeed, 2);
        }
        var first = crew[0].GetComponent<ActionSkillIcon>().buffImgs[0];
        Assert.True(WaitUntil(() => !first.enabled, 12));
        Assert.InRange(Time.time - start, 9.8f, 10.3f);
        Play("wait 0.5");
        Assert.Equal(before, crew.Select(c => (c.atkPower, c.atkSpeed)).ToArray());
    }

    // Reflect (Bulwark, slot C from level 20, for the party): a monster striking a crew member takes power% of
    // its blow back, for the skill's duration (8 s at skill level 10).
    [Fact]
    public void ReflectSendsPartOfEachBlowBackToTheMonster()
    {
        EnterZone(1006, Crew(1001, 20).Append(("skillCLev1001", 10)).ToArray(), Crew(1002, 1), Crew(1003, 1));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        var m = Striker();
        Held = new[] { m };
        Play("tap SkillGroup/Skill3");
        float r = Skill(crew[0], 105).power * 0.01f;
        var changes = Track(() => NameOver(Leader.transform) == "Bulwark", 7.5f, () => Assert.All(crew, c => Assert.Equal(r, c.reflectPower)), crew.Append<CharacterParams>(m).ToArray());
        var blows = changes.Where(c => c.who != m && c.d < 0 && c.t >= 0).ToList();
        Assert.Contains(blows, b => changes.Any(c => c.who == m && c.t == b.t && -c.d >= Math.Max(1, (int)(-b.d * r))));   // (its skills' hits are not sent back)
        Play("wait 1.5");
        Assert.All(crew, c => Assert.Equal((1f, -1), (c.reflectPower, c.reflectID)));
    }

    // Enchant (Venom Blade, EnchantBuff): for its duration the caster's blows poison at power% odds; the poison
    // ticks dCount times, (blow * (1 + dPower%)) / dCount each, over dDuration.
    [Fact]
    public void AnEnchantedWeaponPoisonsWithItsBlows()
    {
        EnterZone(801, Crew(1007, 12).Append(("skillBLev1007", 10)).ToArray());
        var p = Params("Player");
        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Venom Blade", 5));
        var s = Skill(p, 703);
        var e = p.echBuff;
        Assert.Equal((s.power, 1 + s.dPower * 0.01f, s.dCount, s.dDuration * 0.01f, 3), (e.rate, e.powerRate, e.count, e.duTime, e.ccType));
        Assert.Equal("skill703", p.GetComponent<ActionSkillIcon>().buffImgs[0].sprite.name);
        var (lo, hi) = Range(() => p.SkillAttackValue(m), (int)(e.powerRate * 100), e.count);
        // the leader strikes it (tapped again whenever the leader lets go) until a blow poisons it
        Held = new[] { m };
        var ticks = Hits(() =>
        {
            if (Leader.GetComponent<PlayerFSM>().curEnemy != m.gameObject) TouchBody(m);
            return m.curCcState == 3;
        }, e.duTime + 0.3f, () => StepAway(m), m);
        // count equal ticks on the beat of duTime / count (a blow landing after the step away may come between)
        var tick = ticks.Where(h => h.t > 0.5f && OnBeat(h.t, e.duTime / e.count)).GroupBy(h => h.hp).OrderByDescending(g => g.Count()).First();
        Assert.Equal(e.count, tick.Count());
        Assert.InRange(tick.Key, lo, hi);
    }

    // The auto-skill toggle (saved): while the leader plays by itself, each member's first slot casts on its own
    // (SkillGroup, SkillSlot.ActiveAutoSkill, PlayerFSM and CompanionFSM auto skills).
    [Fact]
    public void TheAutoSkillToggleCastsEachMembersFirstSkillByItselfAndIsSaved()
    {
        EnterZone(801, Crew(1002, 12), Crew(1001, 12), Crew(1003, 12));
        Play("tap SkillGroup/AutoSkill");
        Assert.True(PlayerPrefsX.GetBool("autoSkillToggle", false));
        float Frame(string slot) => Commands.Find(slot + "/Select").GetComponent<Image>().color.a;
        Assert.Equal((1f, 1f, 1f, 0f), (Frame("SkillGroup/Skill1"), Frame("TabA/Skill4"), Frame("TabB/Skill7"), Frame("SkillGroup/Skill2")));
        Pack(true, 1f, 2f);
        Play("tap AutoButton");
        var seen = new HashSet<string>();
        Assert.True(WaitUntil(() =>
        {
            foreach (var who in new[] { "Player", "CompanionA", "CompanionB" }) if (NameOver(GameObject.Find(who).transform) is string n) seen.Add(who + ": " + n);
            return seen.Count == 3;
        }, 30), string.Join(", ", seen));
        Assert.Equal(new[] { "CompanionA: Shield Bash", "CompanionB: Fireball", "Player: Power Shot" }, seen.OrderBy(x => x));

        Play("tap AutoButton", "tap OptionButton", "tap OptionPanel/Lobby", "wait 5");
        Assert.Equal("Loby", Scene);
        Play("tap Zone801/Portal", "wait 1", "tap PortalPanel/Frame/Play");
        Assert.True(WaitUntil(() => Scene == "main" && Commands.Find("SkillGroup/Skill1/Select").GetComponent<Image>().color.a > 0, 15));
    }

    // A companion's slot under its party tab, tapped by hand: an attack at the leader's target (Power Shot) and a
    // buff on the companion itself (Heal).
    [Fact]
    public void ACompanionsSlotCastsItsSkillWhenTapped()
    {
        EnterZone(801, Crew(1001, 12).Append(("healPortion", 0)).ToArray(), Crew(1002, 12), Crew(1004, 12));
        var archer = Params("CompanionA");
        var priest = Params("CompanionB");
        var m = Pack(true)[0];
        Play("tap TabA/Skill4");
        var hits = Hits(() => NameOver(archer.transform) == "Power Shot", 2, m);
        Assert.True(Commands.Find("TabA/Skill4/Cool").GetComponent<Image>().enabled);
        Assert.Contains(hits, h => h.t >= 0 && Whole(h.hp, Expected(archer, m, 201, 1)));

        priest.playerCurHp = priest.curHp = priest.maxHp * 3 / 10;
        Play("tap TabB/Skill7");
        var rises = Track(() => NameOver(priest.transform) == "Heal", 3.5f, null, priest).Where(r => r.d > 0 && r.t < 2.5f && OnBeat(r.t, 1)).ToList();
        var s = Skill(priest, 401);
        Assert.Equal(3, rises.Count);
        Assert.All(rises, r => Assert.InRange(r.d, Range(() => priest.HealValue(), s.power, s.count).lo, Range(() => priest.HealValue(), s.power, s.count).hi));
    }

    // Walks the leader by touches on the ground, a few metres at a time, first north or south, then east or west
    // (which keeps clear of the zone's portals).
    static void WalkTo(Vector3 to, float within = 3)
    {
        foreach (var leg in new[] { new Vector3(Leader.transform.position.x, 0, to.z), to })
            for (int i = 0; i < 30 && Vector3.Distance(Leader.transform.position, leg) > (leg == to ? within : 1); i++)
            {
                var p = Leader.transform.position;
                var step = p + Vector3.ClampMagnitude(leg - p, 6);
                Commands.Run($"touch {step.x} 0 {step.z}");
                Host.Wait(1.5f);
            }
    }

    // Monsters' skills (SkillMonsterA), whose clock starts at a monster's first blow: a lizardman archer spits
    // at the crew when chasing it from 3 m or more, an imp shaman below half HP heals its kind within 4 m, and a
    // lizard captain rallies its kind within 5 m with Battle Cry (speed), each by the skill's power.
    [Theory]
    [InlineData(1005, "mon_lizardmanarcher", "Spit", 901)]
    [InlineData(1006, "mon_impshaman", "Group Heal", 906)]
    [InlineData(1005, "mon_lizardcaptain", "Battle Cry", 908)]
    public void AMonsterUsesItsSkillOnTheCrewOrItsKind(int zone, string body, string name, int id)
    {
        EnterZone(zone, Crew(1001, 30).Append(("healPortion", 900)).ToArray());
        var p = Params("Player");
        if (id != 901) WalkTo(GameObject.Find("PackSpawner").transform.position, 8);   // the elite's pack
        Assert.True(WaitUntil(() => Monsters.Any(x => x.name.StartsWith(body)), 10));
        var m = Monsters.First(x => x.name.StartsWith(body));
        var s = m.GetComponentsInChildren<SkillParams>().First(x => x.id == id);
        if (id != 901) Assert.True(WaitUntil(() => Monsters.Count(x => Dist(x, m) < 8) >= 3, 15));   // its pack
        var kin = Monsters.Where(x => Dist(x, m) < 8).OrderBy(x => Dist(x, m)).Take(3).ToArray();
        Held = kin;
        foreach (var k in kin) k.maxHp = k.curHp = 99999;
        if (id == 901) WalkTo(m.transform.position, 4); else Play("touchobj " + PathOf(m));
        Assert.True(WaitUntil(() => m.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Attack, 10));
        if (id == 906) foreach (var k in kin) k.curHp = k.maxHp / 3;
        for (int i = 0; i < kin.Length; i++) if (kin[i] != m) kin[i].transform.position = m.transform.position + Vector3.right * (0.8f + 0.4f * i);
        var speed = kin.Select(k => k.moveSpeed).ToArray();
        // the leader steps to and fro 2 to 5.5 m from the monster (held), on its side away from the portals, so that
        // it chases the leader
        var portal = UnityEngine.Object.FindObjectsOfType<PortalTrigger>().OrderBy(x => Dist(x, m)).First();
        var off = (m.transform.position - portal.transform.position).normalized;
        int step = 0;
        var changes = Track(() =>
        {
            if (Time.frameCount % 60 == 0) { var to = m.transform.position + off * (step++ % 2 == 0 ? 2 : 5.5f); Commands.Run($"touch {to.x} 0 {to.z}"); }
            return NameOver(m.transform) == name;
        }, 4.5f, null, kin.Append<CharacterParams>(p).ToArray());
        if (id == 901)
        {
            var one = Range(() => m.AttackValue(p.defense, p.element, p.elementLev, p.atkType, p.armorReduce), s.power, s.count);
            Assert.Contains(changes, c => c.who == p && c.t >= 0 && c.t < 2.5f && Whole(-c.d, one));
        }
        else if (id == 906)
        {
            var one = Range(() => m.HealValue(), s.power, s.count);
            var heals = changes.Where(c => c.who != p && c.d > 0 && c.t >= 0 && c.d >= one.lo && c.d <= one.hi).ToList();
            Assert.Equal(s.count, heals.Count(c => c.who == m));
            Assert.True(heals.Select(c => c.who).Distinct().Count() > 1);
        }
        else
            for (int i = 0; i < kin.Length; i++) Assert.Equal(speed[i] * (1 + s.power * 0.005f), kin[i].moveSpeed, 3);
    }
}
