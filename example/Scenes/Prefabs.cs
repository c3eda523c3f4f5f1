// The prefabs and assets the game loads by path (Resources.Load) or instantiates from a prefab field, built in code
// where Unity would load them from the project: crew and monster bodies (from the tables), skill effects, drops,
// damage numbers, weather overlays and zone colours. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using static B;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Prefabs
{
    public const string DropItem = "Item/dropItem", DamageBlock = "UI/damageBlock", InvenSlot = "UI/invenSlot";

    // A registered prefab by its path (what Resources.Load gives), for the scenes' prefab fields.
    public static GameObject Get(string path) => Resources.Load<GameObject>(path);

    public static void Register()
    {
        var effects = new Dictionary<string, int>();   // effect prefab name -> skill type (-1: a default attack)
        void Need(string name, int type) { if (name != "" && (!effects.ContainsKey(name) || effects[name] < 0)) effects[name] = type; }
        foreach (var j in CSVReader.Read("tables/job_table"))
        {
            if (Str(j, "prefab") != "") CrewBody(Str(j, "prefab"));
            Need(Str(j, "sPrefab"), -1);
        }
        foreach (var m in CSVReader.Read("tables/monster_table"))
        {
            if (Str(m, "body") != "") MonsterBody(Str(m, "body"));
            Need(Str(m, "sPrefab"), -1);
        }
        foreach (var s in CSVReader.Read("tables/skill_table")) Need(Str(s, "prefab"), s["type"] is int t ? t : 0);
        foreach (var e in effects) SkillEffect(e.Key, e.Value);
        Drop(); Damage(); InventorySlot();
        foreach (var w in new[] { "rain", "snow" })
            Host.RegisterPrefab("Env/scrEffect/" + w, () => { var go = new GameObject(w); Particles(go, true); return go; });
        foreach (var id in CSVReader.Read("tables/zone_table").Select(z => Str(z, "id")).Where(i => i != "").Distinct())
        {
            Host.RegisterAsset("Env/zoneColor/" + id, new Material { name = id, color = Color.white });
            Host.RegisterAsset("Env/zoneColor/" + id + "n", new Material { name = id + "n", color = new Color(0.55f, 0.6f, 0.85f) });
        }
    }

    static string Str(Dictionary<string, object> row, string key) => row.TryGetValue(key, out var v) ? v.ToString().Trim() : "";
    static GameObject Go(string name, Transform parent, float y = 0) => B.Go(name, parent, new Vector3(0, y, 0));
    static ParticleSystem Particles(GameObject go, bool loop, float time = 0.5f)
    {
        var ps = go.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.loop = loop; main.duration = time; main.startLifetime = time; main.playOnAwake = false;
        return ps;
    }
    static SpriteRenderer SpriteChild(string name, Transform parent, string art, float y = 0)
    {
        var sr = Go(name, parent, y).AddComponent<SpriteRenderer>();
        sr.sprite = Art(art);
        return sr;
    }

    // Clips by state value 1..n of the int parameter; the attack state's clip sends its hit event at its start, as the
    // FSMs hold the attack value for one frame only. Looping states: the idle and moving ones.
    static RuntimeAnimatorController Controller(string name, string param, string[] states, string loops, string hitEvent, string speed)
    {
        var c = new RuntimeAnimatorController { name = name };
        for (int i = 0; i < states.Length; i++)
        {
            var clip = new AnimationClip { name = name + "_" + states[i], isLooping = loops.Contains(states[i]), length = loops.Contains(states[i]) ? 1f : 0.5f };
            if (states[i] == "Attack") clip.AddEvent(new AnimationEvent { time = 0f, functionName = hitEvent, intParameter = 1 });
            c.AddState(clip, param, i + 1, states[i] == "Attack" || states[i].StartsWith("Skill") ? speed : null);
        }
        return c;
    }

    // "<prefab>" of job_table, instantiated by SpawnPlayer as the crew member's child 2: the body sprite that PlayerFSM
    // and CompanionFSM tint, flip and sink, with PlayerAni's "aniName" states and the SendAttackEnemy(1) event.
    static void CrewBody(string name) => Host.RegisterPrefab(name, () =>
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>().sprite = Art(name);
        go.AddComponent<Animator>().runtimeAnimatorController = Controller(name, "aniName",
            new[] { "Stop", "Walk", "Attack", "AtkIdle", "Dead", "Hit", "SkillA", "SkillB" }, "Stop Walk AtkIdle", "SendAttackEnemy", "buffAtkSpeed");
        go.AddComponent<AniEventControl>().yOffset = 0.5f;
        go.AddComponent<BillboardStart>();
        return go;
    });

    // "Monsters/<body>" of monster_table, pooled by the spawners. Children at the indices the code reads:
    // 0 Body/0 Sprite (SpriteRenderer, Animator on "aniNumber", AniEventControl), 1 EffectPos, 2 Info (name, hp bar, skill
    // name pop-up), 3 Effects, 4 DamagePos, 5..7 SkillA..C (SkillMonsterA + SkillParams).
    static void MonsterBody(string body) => Host.RegisterPrefab("Monsters/" + body, () =>
    {
        var go = new GameObject(body) { tag = "Enemy" };
        var col = go.AddComponent<CapsuleCollider>();
        col.center = new Vector3(0, 0.6f, 0); col.radius = 0.4f; col.height = 1.2f;
        go.AddComponent<MonsterParams>();
        go.AddComponent<MonsterSpec>();
        go.AddComponent<MonsterAni>();
        var fsm = go.AddComponent<MonsterFSM>();
        var icon = go.AddComponent<ActionSkillIcon>();
        go.AddComponent<SkillMonsterDefault>();
        fsm.monType = body.StartsWith("boss_") ? MonsterFSM.MonType.Boss : body.StartsWith("hero_") ? MonsterFSM.MonType.Hero
            : body.StartsWith("gimic_") ? MonsterFSM.MonType.Gimic : body.StartsWith("tuto_") ? MonsterFSM.MonType.Tutorial : MonsterFSM.MonType.Default;

        var bodyT = Go("Body", go.transform);
        bodyT.AddComponent<BillboardStart>();
        var sprite = SpriteChild("Sprite", bodyT.transform, body, 0.3f);
        sprite.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controller(body, "aniNumber",
            new[] { "Idle", "Move", "Attack", "Dead", "Stun", "Hit", "SkillA" }, "Idle Move Stun", "SendAttackPlayer", null);
        sprite.gameObject.AddComponent<AniEventControl>();
        Go("EffectPos", go.transform, 0.6f);

        var info = B.UI<Canvas>("Info", go.transform);
        info.renderMode = RenderMode.WorldSpace;
        info.gameObject.AddComponent<BillboardStart>();
        info.transform.localPosition = new Vector3(0, 1.6f, 0);
        var p = go.GetComponent<MonsterParams>();
        p.nameText = B.Text("Name", info.transform);
        p.hpBack = B.Image("HpBack", info.transform);
        p.hpBar = B.Image("HpBar", info.transform);
        icon.actSkillFrame = B.UI("SkillName", info.transform);
        B.Text("Text", icon.actSkillFrame.transform);
        icon.buffImgs = new List<Image>();

        var fx = Go("Effects", go.transform, 0.6f).transform;
        fsm.hitEffect = Particles(Go("Hit", fx), false);
        fsm.DeadEffect = Particles(Go("Dead", fx), false);
        fsm.stunEffect = Particles(Go("Stun", fx), true);
        fsm.ccHitEffect = Particles(Go("CcHit", fx), false);
        fsm.iceEffect = Particles(Go("Ice", fx), true);
        fsm.selectMark = SpriteChild("SelectMark", fx, "selectMark", -0.6f).gameObject;
        fsm.actionIcon = SpriteChild("ActionIcon", fx, "actionIcon", 1.4f).gameObject;
        fsm.actionIcon.AddComponent<ActionIcon>();
        Go("DamagePos", go.transform, 1.2f);
        foreach (var n in new[] { SkillMonsterA.SkillNum.SkillA, SkillMonsterA.SkillNum.SkillB, SkillMonsterA.SkillNum.SkillC })
        {
            var s = Go(n.ToString(), go.transform);
            s.AddComponent<SkillMonsterA>().skillNum = n;
            s.AddComponent<SkillParams>();
        }
        return go;
    });

    // How each effect's SkillAction fires its actors (SkillAction.ActorType, actorCount, BulletAction.MoveType), as its
    // users call it: SkillControler/SkillMonsterA.SetEffect by the skill type, SkillDefault/SkillMonsterDefault for shots.
    static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
    {
        ["ArrowRain"] = "LocalPoint 5 Skyfall", ["Meteor"] = "LocalPoint 1 Skyfall", ["PierceArrow"] = "LocalPiercing 1 None",
        ["MultiArrow"] = "TargetFollower 5 Diffusion", ["Boomerang"] = "TargetBoomelang 1 DefaultFollower",
        ["DarkBomb"] = "TargetFollower 1 TimeBoom", ["SpiritLance"] = "InterceptForward 1 None", ["Whirlwind"] = "TargetAttach 3 AttachOnce",
    };
    static string KindOf(string name, int type)
    {
        if (Kinds.TryGetValue(name, out var k)) return k;
        int kind = type / 100, part = type / 10 % 10, detail = type % 10;
        if (type < 0) return "TargetFollower 1 Straight";
        if (kind == 2)
        {
            if (part == 5) return detail == 2 ? "SummonFollow 1 None" : "InterceptAround 1 None";
            if (part == 6) return "TargetAttach 3 AttachOnce";
            return part == 2 || part == 1 && detail != 1 ? "TargetBuffAttatch 1 BuffLoop" : "TargetBuffAttatch 1 BuffOnce";
        }
        if (detail == 2) return "TargetLightning 3 Lightning";
        if (detail == 3 || detail == 4 || part == 1 || part == 5) return "TargetAttach 1 AttachOnce";
        return part == 2 || part == 4 ? "TargetFollower 1 DefaultFollower" : "TargetFollower 1 Straight";
    }

    // "Effect/skill/<name>": a SkillAction whose actorObj is the pooled actor prefab "Effect/actor/<name>" (BulletAction;
    // child 0 Head with bulletEff, 1 Tail, 2 Explosion with explosionEff, then Bolt (LineRenderer + LightningBolt) or
    // SummonPos where the kind needs them; interceptor "Effect/actor/<name>Interceptor" with BulletIntercept).
    static void SkillEffect(string name, int type)
    {
        var k = KindOf(name, type).Split(' ');
        var actor = (SkillAction.ActorType)Enum.Parse(typeof(SkillAction.ActorType), k[0]);
        var move = (BulletAction.MoveType)Enum.Parse(typeof(BulletAction.MoveType), k[2]);
        GameObject interceptor = null;
        if (actor == SkillAction.ActorType.InterceptForward || actor == SkillAction.ActorType.InterceptAround)
            interceptor = Host.RegisterPrefab("Effect/actor/" + name + "Interceptor", () =>
            {
                var go = new GameObject(name + "Interceptor");
                var b = go.AddComponent<BulletIntercept>();
                b.moveType = actor == SkillAction.ActorType.InterceptForward ? BulletIntercept.MoveType.Straight : BulletIntercept.MoveType.DefaultFollower;
                b.moveSpeed = 5f;
                b.bulletEff = Particles(Go("Head", go.transform), true);
                Go("Tail", go.transform);
                b.explosionEff = Particles(Go("Explosion", go.transform), false);
                return go;
            });
        var actorObj = Host.RegisterPrefab("Effect/actor/" + name, () =>
        {
            var go = new GameObject(name + "Actor");
            var b = go.AddComponent<BulletAction>();
            b.moveType = move;
            b.moveSpeed = actor == SkillAction.ActorType.SummonFollow ? 3f : 5f;
            b.startDelayTime = move == BulletAction.MoveType.TimeBoom ? 1f : 0f;
            b.bulletEff = Particles(Go("Head", go.transform), true);
            Go("Tail", go.transform);
            b.explosionEff = Particles(Go("Explosion", go.transform), move == BulletAction.MoveType.BuffLoop, 0.6f);
            b.interceptor = interceptor;
            if (actor == SkillAction.ActorType.TargetLightning)
            {
                b.bulletType = BulletAction.BulletType.Mesh;
                b.bulletObj = Go("Bolt", go.transform);
                b.bulletObj.AddComponent<LineRenderer>().sharedMaterial = new Material { name = name };
                b.bulletObj.AddComponent<LightningBolt>();
            }
            if (actor == SkillAction.ActorType.SummonFollow) b.summonPos = Go("SummonPos", go.transform).transform;
            return go;
        });
        Host.RegisterPrefab("Effect/skill/" + name, () =>
        {
            var go = new GameObject(name);
            var s = go.AddComponent<SkillAction>();
            s.actorType = actor;
            s.actorObj = actorObj;
            s.actorCount = int.Parse(k[1]);
            s.maxChainHit = actor == SkillAction.ActorType.TargetBoomelang || actor == SkillAction.ActorType.TargetChain ? 3 : 1;
            s.delayTime = s.actorCount > 1 ? 0.1f : 0f;
            return go;
        });
    }

    // ItemManager.itemPrefab: a field drop (ItemParams, ItemMove) with its icon sprite on a child.
    static void Drop() => Host.RegisterPrefab(DropItem, () =>
    {
        var go = new GameObject("dropItem", typeof(ItemParams), typeof(ItemMove));
        SpriteChild("Icon", go.transform, "iconItem", 0.3f).gameObject.AddComponent<BillboardStart>();
        return go;
    });

    // ObjectManager.damageBlock: a floating number of five digit sprites (NumberRenderer), miss/exp/combo/critical marks.
    static void Damage() => Host.RegisterPrefab(DamageBlock, () =>
    {
        var go = new GameObject("damageBlock");
        var n = go.AddComponent<NumbersRenderer>();
        var digits = Enumerable.Range(0, 10).Select(i => Art("num_" + i)).ToArray();
        var slots = new NumberRenderer[5];
        for (int i = 0; i < 5; i++)
        {
            var sr = SpriteChild("Digit" + i, go.transform, "num_0");
            sr.transform.localPosition = new Vector3((i - 2) * 0.2f, 0, 0);
            slots[i] = sr.gameObject.AddComponent<NumberRenderer>();
            B.Set(slots[i], "_image", sr);
            B.Set(slots[i], "_sprites", digits);
        }
        B.Set(n, "_numberRenderers", slots);
        n.missBlock = SpriteChild("Miss", go.transform, "miss");
        n.expBlock = SpriteChild("Exp", go.transform, "exp");
        n.combo = SpriteChild("Combo", go.transform, "combo");
        n.criBack = SpriteChild("CriBack", go.transform, "criBack");
        n.bPos = B.Go("BPos", go.transform, new Vector3(0.1f, 0, 0)).transform;
        return go;
    });

    // Inventory.OriginSlot: one inventory slot (Slot, ItemParams, ItemDrag) with its icon as child 0, the count and level
    // texts, the selection frame and the carried icon; its EventTrigger calls ItemDrag.
    static void InventorySlot() => Host.RegisterPrefab(InvenSlot, () =>
    {
        var go = B.UI("slot", null);
        go.AddComponent<Image>().sprite = Art("slotBase");
        var slot = go.AddComponent<Slot>();
        go.AddComponent<ItemParams>();
        B.Image("Icon", go.transform);
        slot.itemSum = B.Text("Count", go.transform);
        slot.levText = B.Text("Level", go.transform);
        slot.selectFrame = B.Image("Select", go.transform);
        slot.defaultImg = Art("slotEmpty"); slot.emptyBase = Art("slotBase");
        ((RectTransform)go.transform).sizeDelta = new Vector2(80, 80);
        go.AddComponent<ItemDrag>().img = B.Inactive(B.Image("Carried", go.transform).gameObject).transform;
        DragTrigger(go);
        return go;
    });

    // A slot's EventTrigger: pointer down, drag, end of drag and pointer up call its ItemDrag.
    public static void DragTrigger(GameObject slot)
    {
        var drag = slot.GetComponent<ItemDrag>();
        var trigger = slot.AddComponent<EventTrigger>();
        void On(EventTriggerType id, UnityAction call)
        {
            var e = new EventTrigger.Entry { eventID = id };
            UnityEventTools.AddVoidPersistentListener(e.callback, call);
            trigger.triggers.Add(e);
        }
        On(EventTriggerType.PointerDown, drag.Down);
        On(EventTriggerType.Drag, drag.Drag);
        On(EventTriggerType.EndDrag, drag.DragEnd);
        On(EventTriggerType.PointerUp, drag.Up);
    }
}
