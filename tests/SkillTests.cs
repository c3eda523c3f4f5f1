// The skills, in "main" and a zone as the example builds them, reached through the lobby's portal:
// slots by level, the cast bar, names, cooldowns and refusals, the auto-skill toggle, each kind of skill in the skill
// table by the game's formulas, companions' skills and monsters' skills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests : GameTest
{
    // A crew member's save: its level and the skills in its slots A, B, C (0: the job's defaults).
    static (string, int)[] Crew(int job, int level, int a = 0, int b = 0, int c = 0)
    {
        int n = (job - 1000) * 100;
        return new[] { ("level" + job, level), ("skillA" + job, a == 0 ? n + 1 : a), ("skillB" + job, b == 0 ? n + 3 : b), ("skillC" + job, c == 0 ? n + 5 : c) };
    }

    // A save with every crew and the given party (leader first), into the zone (EnterZone), then a walk out of the
    // gate's peace area until the monsters are about.
    void EnterWith(int zone, params (string, int)[][] crew)
    {
        var saved = crew.SelectMany(c => c).Select(k => (k.Item1, (object)k.Item2))
            .Append(("crews", new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007 }))
            .Append(("selectedJob", crew.Select(c => int.Parse(c[0].Item1.Substring(5))).ToArray()));
        EnterZone(zone, saved.ToArray());
        Play("touch 24 0 114", "wait 10");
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

    // ---------------------------------------------------------------- the figures, worked out from the shipped tables
    // A crew member's blow by job_table.csv and its weapon in item_table.csv. A stat at level L of its maximum M (slump 50)
    // is ceil((2(M-1)L/100 + (M-1)((L-50)^3+49^3)/(50^3+49^3))/3): ceil((M-1) 0.16624) at 12, ceil((M-1) 0.25786) at 20
    // (times the leader's own all-stat lead). Attack power ceil(3.17 s) + floor(1.7 s) + 2 of STR (melee), DEX (bows) or
    // INT (casters), times the attack lead; the weapon rolls min..max-1 times that lead; a critical is 1.5 + STR 0.02 +
    // INT 0.0117 times (bows), 1.5 + INT 0.0317 (melee) or 1.5 + STR 0.0317 (casters). The element rate on land (zone 801's
    // monsters; the crew's element level 1 below level 50): wind 150, fire 100, water 50, land 75, plus from level 15 a
    // fifth of the job's alias bonus on its element (aBenefit 410: land +10, so +2). Type 1 physical, 2 magic.
    record Attacker(int power, int rollLo, int rollHi, float crit, int onLand, int type);
    static readonly Dictionary<(int job, int level), Attacker> Attackers = new Dictionary<(int, int), Attacker>
    {
        // Guardian: STR 27: 86 + 45 + 2; mace 801 (9~14); INT 7.
        [(1001, 12)] = new Attacker(133, 9, 13, 1.5f + 7 * 0.0317f, 75, 1),
        // Archer: DEX 34: 108 + 57 + 2; bow 1401 (10~15); STR 15, INT 9.
        [(1002, 12)] = new Attacker(167, 10, 14, 1.5f + 15 * 0.02f + 9 * 0.0117f, 150, 1),
        // Mage, all stats and attack +10%: INT 37 -> 40: 127 + 68 + 2 = 197 -> 216; staff 1301 (11~16) 12..16; STR 7.
        [(1003, 12)] = new Attacker(216, 12, 16, 1.5f + 7 * 0.0317f, 100, 2),
        // at 20: INT 57 -> 62: 197 + 105 + 2 = 304 -> 334; STR 11 -> 12.
        [(1003, 20)] = new Attacker(334, 12, 16, 1.5f + 12 * 0.0317f, 100, 2),
        // Priest: INT 34: 108 + 57 + 2; wand 1201 (9~14); STR 9.
        [(1004, 12)] = new Attacker(167, 9, 13, 1.5f + 9 * 0.0317f, 50, 2),
        // Lancer, attack +10%: STR 34: 167 -> 183; spear 1001 (10~15) 11..15; INT 7.
        [(1005, 12)] = new Attacker(183, 11, 15, 1.5f + 7 * 0.0317f, 75, 1),
        // at 20: STR 52: 165 + 88 + 2 = 255 -> 280; INT 11; land on land 75 + 2.
        [(1005, 20)] = new Attacker(280, 11, 15, 1.5f + 11 * 0.0317f, 77, 1),
        // Ranger: DEX 30: 96 + 51 + 2; bow 1401; STR 17, INT 9.
        [(1006, 12)] = new Attacker(149, 10, 14, 1.5f + 17 * 0.02f + 9 * 0.0117f, 50, 1),
        // at 20: DEX 47: 149 + 79 + 2; STR 26, INT 13.
        [(1006, 20)] = new Attacker(230, 10, 14, 1.5f + 26 * 0.02f + 13 * 0.0117f, 50, 1),
        // Warlock, all stats +5%, attack +10%: INT 39 -> 40: 197 -> 216; staff 12..16; STR 7.
        [(1007, 12)] = new Attacker(216, 12, 16, 1.5f + 7 * 0.0317f, 100, 2),
    };

    // Zone 801's monsters under a party of average level 6 or more: all at level 5 (the top of their bands in
    // monster_table.csv), land (element 4, level 1), physical. Defense 13 + 2 x 3 = 19, times the kind's weight (animals
    // 0.8: 15); the reduction (def 0.075 + log1.2(def + 1) 0.4)%; an elite's rank takes 7% first.
    static readonly Dictionary<int, (float def, float rank)> Defense = new Dictionary<int, (float, float)>
    {
        [11001] = (0.0721f, 0), [11004] = (0.0721f, 0), [11003] = (0.0721f, 0.07f), [13002] = (0.0800f, 0),
    };

    // What a blow or a hit can be: lowest..highest, and on a critical.
    record Figures(int lo, int hi, int clo, int chi)
    {
        public bool Holds(int v) => v >= lo && v <= hi || v >= clo && v <= chi;
        // A drop of HP made of a whole number of such hits (hits landing in one frame add up).
        public bool Whole(int drop) => Enumerable.Range(1, 12).Any(k => Enumerable.Range(0, k + 1).Any(c => drop >= c * clo + (k - c) * lo && drop <= c * chi + (k - c) * hi));
        public Figures Times(Func<int, int> f) => new Figures(f(lo), f(hi), f(clo), f(chi));
        public override string ToString() => $"{lo}..{hi} or {clo}..{chi}";
    }

    // A crew member's blow at such a monster: attack power plus the weapon's roll, less the rank reduction, then less the
    // defense reduction (half of it against the other attack type), or on a critical times the critical damage; times
    // the element rate.
    static Figures Blow(Attacker s, MonsterParams m)
    {
        var (def, rank) = Defense[m.index];
        if (s.type != 1) def *= 0.5f;
        int Less(int roll) => (int)((s.power + roll) * (1 - rank));
        return new Figures((int)(Less(s.rollLo) * (1 - def)), (int)(Less(s.rollHi) * (1 - def)),
            (int)Math.Ceiling(Less(s.rollLo) * s.crit), (int)Math.Ceiling(Less(s.rollHi) * s.crit)).Times(v => (int)(v * s.onLand * 0.01f));
    }
    // One hit of a skill of this power (%), split over its hits and the effect's actors (at least 1).
    static Figures Hit(int job, int level, MonsterParams m, int power, int split) =>
        Blow(Attackers[(job, level)], m).Times(v => Math.Max(1, (int)(v * power * 0.01f) / split));
    // Whether a time falls on a beat of the given gap, from 0 (each beat a frame or so late, as WaitForSeconds is).
    static bool OnBeat(float t, float gap) { int k = (int)Math.Round(t / gap); return t - k * gap > -0.05f && t - k * gap < 0.05f + 0.04f * k; }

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
        EnterWith(801, Crew(1001, 12, 101));
        float Y(int n) => Commands.Find("SkillGroup/Skill" + n).transform.localPosition.y;
        Assert.Equal((0f, 0f, -1000f), (Y(1), Y(2), Y(3)));   // B opens at 10, C at 20

        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill1");
        var bar = Commands.Find("Player/center/CastBar").GetComponent<Image>();
        Assert.True(WaitUntil(() => bar.enabled, 10));
        var hits = Hits(() => !bar.enabled, 0.5f, m);
        Assert.InRange(Began, 0.45f, 0.6f);                     // castTime 5: half a second
        Assert.Equal("Shield Bash", NameOver(Leader.transform));
        var one = Hit(1001, 12, m, 150, 1);                     // power 150 at skill level 1, one hit
        Assert.True(one.Holds(Assert.Single(hits).hp), one.ToString());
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
        EnterWith(801, Crew(1002, 5));
        foreach (var x in Monsters.Where(x => Dist(x, Leader.transform) < 5)) x.transform.position += Vector3.forward * 20;
        Play("tap SkillGroup/Skill1", "wait 1");
        Assert.Equal("No target.", TextOf("Canvas/Message"));
        Assert.False(Commands.Find("Player/center/CastBar").GetComponent<Image>().enabled);
        Assert.False(Commands.Find("SkillGroup/Skill1/Cool").GetComponent<Image>().enabled);
    }

    // Shots at the target, each a kind of effect: one arrow (Straight), a fan of five each a fifth of the skill
    // (Diffusion), a lance whose interceptors each strike in full, a bomb that bursts on its spot (TimeBoom, impact
    // range), a blade that flies to and fro (Boomelang), and a thrust with no effect. Power: the skill table's minPower
    // (skill level 1); split: its count times the effect's actors; count: the hits in all (0: as many as strike).
    [Theory]
    [InlineData(1002, 201, "Power Shot", 200, 1, 1)]
    [InlineData(1002, 202, "Multi Shot", 250, 5, 5)]
    [InlineData(1007, 702, "Spirit Lance", 200, 1, 0)]
    [InlineData(1007, 704, "Dark Bomb", 220, 1, 1)]
    [InlineData(1006, 602, "Boomerang Blade", 150, 1, 3)]
    [InlineData(1005, 501, "Thrust", 180, 1, 1)]
    public void ShotsHitTheirTargetByTheSkillsPower(int job, int id, string name, int power, int split, int count)
    {
        EnterWith(801, Crew(job, 12, id));
        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == name, 3, () => StepAway(m), m);
        var one = Hit(job, 12, m, power, split);
        Assert.NotEmpty(hits);
        Assert.All(hits, h => Assert.True(h.t >= 0 && one.Whole(h.hp), h.hp + " not a whole number of " + one));
        if (count > 0) Assert.True(one.Whole(hits.Sum(h => h.hp)) && hits.Sum(h => h.hp) >= count * one.lo && hits.Sum(h => h.hp) <= count * one.chi);
    }

    // The lance's interceptors of the Intercept kind (its interceptor prefab set so before the zone): each one fired
    // flies on ahead, then comes free (fire) for the next, with no error.
    [Fact]
    public void AnInterceptorOfTheInterceptKindFliesOnAndComesFree()
    {
        EnterLoby(Crew(1007, 12, 702).Select(k => (k.Item1, (object)k.Item2))
            .Append(("crews", new[] { 1007 })).Append(("selectedJob", new[] { 1007 })).Append(("openZone", new[] { 801 })).ToArray());
        Resources.Load<GameObject>("Effect/actor/SpiritLanceInterceptor").GetComponent<BulletIntercept>().moveType = BulletIntercept.MoveType.Intercept;
        ToZone(801);
        Play("touch 24 0 114", "wait 10");
        var interceptors = UnityEngine.Object.FindObjectsOfType<BulletIntercept>();
        Pack(true);
        Play("tap SkillGroup/Skill1");
        Assert.True(WaitUntil(() => interceptors.Any(b => b.fire), 5));
        Assert.True(WaitUntil(() => interceptors.All(b => !b.fire), 8));
        Assert.Empty(Host.Errors);
    }

    // Areas: arrows falling on the target's spot (LocalPoint: power 300 over 3 hits of 5 arrows) and a quake around the
    // caster (detail 4: power 120 over 2 hits); monsters inside the range are hit, one farther off is not.
    [Theory]
    [InlineData(1002, 205, "Arrow Rain", 300, 15, 6f)]
    [InlineData(1001, 102, "Earth Quake", 120, 2, 6f)]
    public void AnAreaSkillHitsEveryMonsterInItsRange(int job, int id, string name, int power, int split, float away)
    {
        EnterWith(801, Crew(job, 12, id));
        var ms = Held = Pack(true, 1.2f, away);
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == name, 3, () => StepAway(ms[0]), ms);
        foreach (var m in ms.Take(2))
        {
            var one = Hit(job, 12, m, power, split);
            Assert.Contains(hits, h => h.m == m);
            Assert.All(hits.Where(h => h.m == m), h => Assert.True(one.Whole(h.hp), h.hp + " not a whole number of " + one));
        }
        Assert.DoesNotContain(hits, h => h.m == ms[2]);
    }

    // Chain lightning: bolts (LightningBolt) from the caster to the target and on to the next two monsters within
    // 3 m of it, each striking every 0.3 s over the skill's 1.5 s with a third of its power (60).
    [Fact]
    public void ChainLightningLinksCasterTargetAndTheNextMonstersWithBolts()
    {
        EnterWith(801, Crew(1003, 12, 303));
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
        // (the bolts share the caster's target, so a hit may land with the figures of another monster struck)
        var any = ms.Select(m => Hit(1003, 12, m, 60, 3)).ToArray();
        foreach (var m in ms)
        {
            Assert.Equal(5, hits.Count(h => h.m == m));
            Assert.All(hits.Where(h => h.m == m), h => Assert.True(any.Any(f => f.Holds(h.hp)), h.hp + " not " + string.Join(", ", any.Select(f => f.ToString()))));
        }
        Assert.All(UnityEngine.Object.FindObjectsOfType<LineRenderer>(), l => Assert.False(l.enabled));
    }

    // The same skill lasting less than its 0.3 s beat (its duration set to 0.2 s): each bolt strikes once and ends.
    [Fact]
    public void AChainLightningShorterThanItsBeatStrikesOnceAndEnds()
    {
        EnterWith(801, Crew(1003, 12, 303));
        var ms = Held = Pack(true, 1f, 1.8f);
        Commands.Find("SkillGroup/Skill1").GetComponent<SkillParams>().duration = 20;
        Play("tap SkillGroup/Skill1");
        var hits = Hits(() => NameOver(Leader.transform) == "Chain Lightning", 2.5f, () => StepAway(ms[0]), ms);
        Assert.All(ms, m => Assert.Single(hits, h => h.m == m));
        Assert.All(UnityEngine.Object.FindObjectsOfType<LineRenderer>(), l => Assert.False(l.enabled));
    }

    // Around the caster: fire orbiting it strikes the monsters near it (InterceptAround), wolves run at them
    // (SummonFollow), a whirlwind hits those within 3 m (RunNearEffect: 3 hits of 3 actors); each for the skill's
    // duration (minDuration) only.
    [Theory]
    [InlineData(1003, 305, "Fire Orbit", 8f, 80, 1)]
    [InlineData(1006, 605, "Summon Wolf", 15f, 80, 1)]
    [InlineData(1005, 505, "Whirlwind", 1.5f, 100, 9)]
    public void AnOrbitOrASummonStrikesNearbyMonstersForItsDuration(int job, int id, string name, float duration, int power, int split)
    {
        EnterWith(801, Crew(job, 20, 0, 0, id));
        var ms = Held = Pack(true, 1f);
        Play("tap SkillGroup/Skill3");
        var hits = Hits(() => NameOver(Leader.transform) == name, duration + 3, ms);
        // (the effect's actors share the caster's target, so a hit may land with the figures of another monster struck)
        var any = ms.Select(m => Hit(job, 20, m, power, split)).ToArray();
        Assert.True(hits.Count >= 3, hits.Count + " hits");
        Assert.All(hits, h => Assert.True(h.t < duration + 1 && any.Any(f => f.Whole(h.hp)), h.t + " s: " + h.hp));
    }

    // Damage over time, under the state it sets (curCcState): a charge that faints and stuns (AddCCState, cc 5) and a
    // curse that poisons (the debuff effect, AddDotDamage, cc 3). After the hit (power), dCount equal ticks of (the
    // hit's own roll * dPower%) / dCount, spread over dDuration (the skill table's minimums at skill level 1).
    [Theory]
    [InlineData(1005, 502, "Charge", 150, 2, 20, 1.5f, 5, true)]
    [InlineData(1007, 701, "Curse", 100, 5, 60, 5f, 3, false)]
    public void ADamageOverTimeTicksByTheSkillsFormula(int job, int id, string name, int power, int ticks, int dPower, float over, int cc, bool stun)
    {
        EnterWith(801, Crew(job, 12, id));
        var m = Pack(true)[0];
        var fsm = m.GetComponent<MonsterFSM>();
        MonsterFSM.State? state = null;   // the monster's state as the skill's cc lands on it
        Action seen = () => { if (state == null && m.curCcState == cc) state = fsm.currentState; };
        Host.AfterFrame += seen;
        List<(float t, MonsterParams m, int hp)> hits;
        try
        {
            Play("tap SkillGroup/Skill1");
            hits = Hits(() => NameOver(Leader.transform) == name, over + 2.5f, () => StepAway(m), m);
        }
        finally { Host.AfterFrame -= seen; }
        var hit = hits[0];
        var dots = hits.Skip(1).ToList();
        Assert.True(Hit(job, 12, m, power, 1).Holds(hit.hp), hit.hp + " not " + Hit(job, 12, m, power, 1));
        Assert.Equal(ticks, dots.Count);
        Assert.Single(dots.Select(d => d.hp).Distinct());
        // the seeds that give the hit also give the tick
        Assert.Contains(Enumerable.Range(1, 9999).Where(x => Math.Max(1, (int)(x * power * 0.01f)) == hit.hp),
            x => Math.Max(1, (int)(x * dPower * 0.01f) / ticks) == dots[0].hp);
        float gap = over / ticks;
        for (int i = 0; i < ticks; i++) Assert.InRange(dots[i].t - (i == 0 ? hit.t : dots[i - 1].t), gap - 0.05f, gap + 0.1f);
        Assert.NotNull(state);
        Assert.Equal(stun, state == MonsterFSM.State.Stun);
        Assert.Equal(0, m.curCcState);
    }

    // Heals: the caster over count ticks (HealPlay), then the whole party at once (HealGroupPlay); each tick is the
    // heal's roll * power% / count (3), a second apart. The priest's roll (Attackers): (attack power + the wand's roll) 0.63
    // = (167 + 9..13) 0.63 = 110..113, or on a critical times 1.7853: 197..202.
    static readonly Figures PriestsHeal = new Figures(110, 113, 197, 202);
    [Fact]
    public void AHealRestoresHpInEqualTicksToTheCasterOrTheWholeParty()
    {
        EnterWith(801, Crew(1004, 12, 401, 402).Append(("healPortion", 0)).ToArray(), Crew(1002, 12), Crew(1003, 12));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        foreach (var (slot, name, power, healed) in new[] { ("Skill1", "Heal", 150, 1), ("Skill2", "Mass Heal", 100, 3) })
        {
            foreach (var c in crew) c.playerCurHp = c.curHp = c.maxHp * 3 / 10;
            Play("tap SkillGroup/" + slot);
            var rises = Track(() => NameOver(Leader.transform) == name, 3.5f, null, crew).Where(r => r.d > 0 && r.t < 2.5f && OnBeat(r.t, 1)).ToList();
            var one = PriestsHeal.Times(v => (int)(v * power * 0.01f) / 3);
            foreach (var c in crew.Take(healed))
            {
                var ticks = rises.Where(r => r.who == c).ToList();
                Assert.Equal(3, ticks.Count);
                Assert.Single(ticks.Select(r => r.d).Distinct());
                Assert.True(one.Holds(ticks[0].d), ticks[0].d + " not " + one);
                Assert.InRange(ticks[2].t - ticks[0].t, 1.9f, 2.2f);
            }
            Assert.All(crew.Skip(healed), c => Assert.True(rises.Count(r => r.who == c) < 2));   // a regeneration tick at most
        }
    }

    // A shield (Guard at skill level 10: power 400, 8 s): a barrier of the guardian's roll (attack power + the mace's
    // roll) 0.63 = (133 + 9..13) 0.63 = 89..91, times 4: 356..364, that takes the monsters' blows instead of HP, until
    // they wear it through or its time runs out.
    [Fact]
    public void AShieldTakesTheBlowsForItsDuration()
    {
        EnterWith(1006, Crew(1001, 12).Append(("skillBLev1001", 10)).ToArray());   // 8 s at level 10
        var p = Params("Player");
        var m = Striker();
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Guard", 5));
        int barrier = p.barrierHp, hp = p.curHp;
        Assert.InRange(barrier, 356, 364);
        float cast = Time.time;
        Assert.True(WaitUntil(() => p.barrierHp < barrier, 7));
        Assert.True(p.curHp >= hp);
        Assert.True(WaitUntil(() => p.barrierHp <= 0, 8));   // worn through by blows (below 0) or run out (0)
        if (p.barrierHp == 0) Assert.InRange(Time.time - cast, 7.9f, 8.3f);
        else Assert.True(Time.time - cast < 8);
    }

    // Buffs with their icon (BuffIconAction over each one buffed): War Cry raises the caster's attack by power% (20 at
    // skill level 1), Battle Rush the party's attack speed (20), both for the skill's duration (10 s), then they end and
    // the icon goes.
    [Theory]
    [InlineData(503, "War Cry", 1)]
    [InlineData(504, "Battle Rush", 3)]
    public void ABuffShowsItsIconAndRaisesAStatForItsDuration(int id, string name, int members)
    {
        EnterWith(801, Crew(1005, 12, 0, id), Crew(1002, 12), Crew(1003, 12));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        var before = crew.Select(c => (c.atkPower, c.atkSpeed)).ToArray();
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == name, 5));
        float start = Time.time, rate = 1.2f;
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

    // A buff icon (BuffIconAction, called on the leader's first icon in the scene) shows for its time; shown again while it
    // runs, it shows for the new time from then, counted once.
    [Fact]
    public void ABuffIconShowsForItsTimeAndARefreshRestartsIt()
    {
        EnterZone(801);
        var icon = Leader.GetComponent<ActionSkillIcon>().buffImgs[0];
        var buff = icon.GetComponent<BuffIconAction>();
        buff.SetIcon(5);
        Assert.True(icon.enabled);
        Play("wait 2");
        buff.SetIcon(5);
        Play("wait 4.5");
        Assert.True(icon.enabled);
        Play("wait 1");
        Assert.False(icon.enabled);
    }

    // The skill selection (SkillGroup.SetSelectSkill, which no slot calls: played on the scene's skill group): a second
    // press on the selected skill deselects it, and the third selects it again.
    [Fact]
    public void ASkillDeselectedByASecondPressIsSelectedByTheNext()
    {
        EnterZone(801);
        var group = UnityEngine.Object.FindObjectOfType<SkillGroup>();
        var click = UnityEngine.Object.FindObjectOfType<ClickManager>();
        var ready = new List<bool>();
        for (int i = 0; i < 3; i++) { group.SetSelectSkill(1, 1); ready.Add(click.skillReady); }
        Assert.Equal(new[] { true, false, true }, ready);
    }

    // Reflect (Bulwark, slot C from level 20, for the party): a monster striking a crew member takes power% of
    // its blow back, for the skill's duration (8 s at skill level 10).
    [Fact]
    public void ReflectSendsPartOfEachBlowBackToTheMonster()
    {
        EnterWith(1006, Crew(1001, 20).Append(("skillCLev1001", 10)).ToArray(), Crew(1002, 1), Crew(1003, 1));
        var crew = new[] { "Player", "CompanionA", "CompanionB" }.Select(Params).ToArray();
        var m = Striker();
        Held = new[] { m };
        Play("tap SkillGroup/Skill3");
        float r = 60 * 0.01f;   // power 60% at skill level 10
        var changes = Track(() => NameOver(Leader.transform) == "Bulwark", 7.5f, () => Assert.All(crew, c => Assert.Equal(r, c.reflectPower)), crew.Append<CharacterParams>(m).ToArray());
        var blows = changes.Where(c => c.who != m && c.d < 0 && c.t >= 0).ToList();
        Assert.Contains(blows, b => changes.Any(c => c.who == m && c.t == b.t && -c.d >= Math.Max(1, (int)(-b.d * r))));   // (its skills' hits are not sent back)
        Play("wait 1.5");
        Assert.All(crew, c => Assert.Equal((1f, -1), (c.reflectPower, c.reflectID)));
    }

    // An enchant (Venom Blade, as in the next test) cast on a companion, the slot cast at a chosen ally as
    // SkillGroup.SelectTarget casts it: the companion's weapon is enchanted, the caster's is left as it was.
    [Fact]
    public void AnEnchantCastOnACompanionEnchantsTheCompanionsWeapon()
    {
        EnterWith(801, Crew(1007, 12).Append(("skillBLev1007", 10)).ToArray(), Crew(1005, 12));
        var p = Params("Player");
        var c = Params("CompanionA");
        var own = (p.echBuff.rate, p.echBuff.powerRate, p.echBuff.count, p.echBuff.duTime, p.echBuff.ccType);
        Commands.Find("SkillGroup/Skill2").GetComponent<SkillSlot>().ActiveSelectSkill(c.gameObject);
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Venom Blade", 5));
        var e = c.echBuff;
        Assert.Equal((40, 1.5f, 3, 4f, 3), (e.rate, e.powerRate, e.count, e.duTime, e.ccType));
        Assert.Equal(own, (p.echBuff.rate, p.echBuff.powerRate, p.echBuff.count, p.echBuff.duTime, p.echBuff.ccType));
    }

    // Enchant (Venom Blade, EnchantBuff, at skill level 10: power 40, dPower 50, dCount 3, dDuration 4 s): for its
    // duration the caster's blows poison at power% odds; the poison ticks dCount times, (blow * (1 + dPower%)) / dCount
    // each, over dDuration.
    [Fact]
    public void AnEnchantedWeaponPoisonsWithItsBlows()
    {
        EnterWith(801, Crew(1007, 12).Append(("skillBLev1007", 10)).ToArray());
        var p = Params("Player");
        var m = Pack(true)[0];
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Venom Blade", 5));
        var e = p.echBuff;
        Assert.Equal((40, 1.5f, 3, 4f, 3), (e.rate, e.powerRate, e.count, e.duTime, e.ccType));
        Assert.Equal("skill703", p.GetComponent<ActionSkillIcon>().buffImgs[0].sprite.name);
        var one = Blow(Attackers[(1007, 12)], m).Times(v => (int)(v * 1.5f) / 3);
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
        Assert.True(one.Holds(tick.Key), tick.Key + " not " + one);
    }

    // Against a boss a proc lasts half as long (SetStun and the ticks get 2 s), but the enchant keeps its 4 s for the
    // procs after it.
    [Fact]
    public void AnEnchantProcOnABossHalvesOnlyItsOwnDuration()
    {
        EnterWith(1004, Crew(1007, 12).Append(("skillBLev1007", 10)).ToArray());
        var p = Params("Player");
        var m = Monsters.First(x => x.index == 13015);
        WalkTo(m.transform.position, 6);
        Play("tap SkillGroup/Skill2");
        Assert.True(WaitUntil(() => NameOver(Leader.transform) == "Venom Blade", 5));
        Held = new[] { m };
        Track(() =>
        {
            if (Leader.GetComponent<PlayerFSM>().curEnemy != m.gameObject) TouchBody(m);
            return m.curCcState == 3;
        }, 0, null);
        Assert.Equal(4f, p.echBuff.duTime);
    }

    // The auto-skill toggle (saved): while the leader plays by itself, each member's first slot casts on its own
    // (SkillGroup, SkillSlot.ActiveAutoSkill, PlayerFSM and CompanionFSM auto skills).
    [Fact]
    public void TheAutoSkillToggleCastsEachMembersFirstSkillByItselfAndIsSaved()
    {
        EnterWith(801, Crew(1002, 12), Crew(1001, 12), Crew(1003, 12));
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
        EnterWith(801, Crew(1001, 12).Append(("healPortion", 0)).ToArray(), Crew(1002, 12), Crew(1004, 12));
        var archer = Params("CompanionA");
        var priest = Params("CompanionB");
        var m = Pack(true)[0];
        Play("tap TabA/Skill4");
        var hits = Hits(() => NameOver(archer.transform) == "Power Shot", 2, m);
        Assert.True(Commands.Find("TabA/Skill4/Cool").GetComponent<Image>().enabled);
        Assert.Contains(hits, h => h.t >= 0 && Hit(1002, 12, m, 200, 1).Whole(h.hp));

        priest.playerCurHp = priest.curHp = priest.maxHp * 3 / 10;
        Play("tap TabB/Skill7");
        var rises = Track(() => NameOver(priest.transform) == "Heal", 3.5f, null, priest).Where(r => r.d > 0 && r.t < 2.5f && OnBeat(r.t, 1)).ToList();
        Assert.Equal(3, rises.Count);
        Assert.All(rises, r => Assert.True(PriestsHeal.Times(v => (int)(v * 1.5f) / 3).Holds(r.d)));   // power 150%, over 3
    }

    // Monsters' skills (SkillMonsterA, skill level 1), whose clock starts at a monster's first blow: a lizardman archer
    // spits at the crew when chasing it from 3 m or more, an imp shaman below half HP heals its kind within 4 m, and a
    // lizard captain rallies its kind within 5 m with Battle Cry (speed), each by the skill's power. The party's average
    // level 30 puts them at the top of their bands in monster_table.csv: the archer at 15, the shaman at 22. A horned
    // rabbit's Roar with no effect (its prefab left empty) only buffs the rabbit, with no error.
    [Theory]
    [InlineData(1005, "mon_lizardmanarcher", "Spit", 901)]
    [InlineData(1006, "mon_impshaman", "Group Heal", 906)]
    [InlineData(1005, "mon_lizardcaptain", "Battle Cry", 908)]
    [InlineData(801, "mon_hornedrabbit", "Roar", 904)]
    public void AMonsterUsesItsSkillOnTheCrewOrItsKind(int zone, string body, string name, int id)
    {
        EnterWith(zone, Crew(1001, 30).Append(("healPortion", 900)).ToArray());
        var p = Params("Player");
        if (id != 901) WalkTo(GameObject.Find("PackSpawner").transform.position, 8);   // the elite's pack
        Assert.True(WaitUntil(() => Monsters.Any(x => x.name.StartsWith(body)), 10));
        var m = Monsters.First(x => x.name.StartsWith(body));
        if (id == 904) m.GetComponentInChildren<SkillMonsterA>().GetComponent<SkillParams>().prefab = "";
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
            // Spit (power 120, 1 hit) on the guardian at 30 (STR 56, CON 77; his own lead: defense +10%). The archer's roll
            // 26 + 3 x 5 + 2 + 2 = 45 .. 28 + 15 + 4 + 2 = 49, less the guardian's armour (shield 5 + plate 6, x 1.1 = 12.1:
            // (log1.3(13.1) 0.93 + 12.1 x 0.012)% = 9.26%) 40..44, less his defense (ceil(12.32 + 5.04) + floor(133 x 0.336)
            // + 2 = 64, x 1.1 = 70) at 0.5% a point against the archer's magic: 35%, 26..28, or on a critical x 1.5 with
            // half that: 49..54; water on land 50%: 13..14 or 24..27; x 120%: 15..16 or 28..32.
            var one = new Figures(15, 16, 28, 32);
            Assert.Contains(changes, c => c.who == p && c.t >= 0 && c.t < 2.5f && one.Whole(-c.d));
        }
        else if (id == 906)
        {
            // Group Heal (power 150 over 4 ticks): the shaman's roll 38 + 5 x 5 + 2 + 3 = 68 .. 41 + 25 + 4 + 4 = 74, x 1.2
            // (demon) x 1.5 (elite): 121..132; x 2.57: 310..339; x 150% / 4: 116..127.
            var heals = changes.Where(c => c.who != p && c.d > 0 && c.t >= 0 && c.d >= 116 && c.d <= 127).ToList();
            Assert.Equal(4, heals.Count(c => c.who == m));
            Assert.True(heals.Select(c => c.who).Distinct().Count() > 1);
        }
        else if (id == 904)
            Assert.True(Logged(", got buff: 1") && Host.Errors.Count == 0, string.Join("\n", Host.Errors));
        else
            for (int i = 0; i < kin.Length; i++) Assert.Equal(speed[i] * 1.1f, kin[i].moveSpeed, 3);   // power 20: half of it on speed
    }
}
