// The zone scenes as the engine would load them: "main" (the party, the managers and the whole HUD, shared by every
// zone) and one scene a zone of the zone table, loaded beside it (ground, entrances, portals, peace areas, spawners,
// weather). The HUD canvas sits at the world origin, so a UI object's position is its screen pixel (1280x720).
// A zone: entrances 0 the centre, 1 the gate (the lobby's arrival, a peace area), 2.. the arrival from each neighbour
// in the zone table's order, then the night gate; portals "PortalTo<id>", "PortalToLoby", "NightPortal" (walk in).
// The camera looks north, so touch points north, east or west of the party (`touch x 0 z`, `touchobj <monster>`).
// Taps in "main": "InvenButton", "MissionButton", "Missions/Mission1".."8", "AutoButton", "OptionButton",
// "OptionPanel/Lobby", "HelpButton", "HelpPanel/Close", "ADButton", "Resume", "SkillGroup/Skill1".."3",
// "SkillGroup/AutoSkill", "SkillGroup/Action", "PartyPanel/Leader", "TabA", "TabB" (the companions' tabs),
// "TabA/Skill4".."6", "TabB/Skill7".."9", "TabA/Relive", "TabB/Relive", "MsgBox/Box/Yes", "MsgBox/Box/No",
// "Inventory/slot_0_0".., "Tip/Action"; drag "Joystick to Joystick/Up" (or Down, Left, Right), "OptionPanel/BGM to BGM/Max"
// (or Min; "OptionPanel/Sound" too).
using System.Collections.Generic;
using static B;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns the Zones table into scenes. Register names "main" and one scene for each row. BuildMain
/// builds the camera, managers, party and HUD, and links each HUD object to the component fields
/// that use it. Zone builds one zone from its tuple. Each neighbour's portal records the entrance
/// index by which this zone is reached from that neighbour's side.
/// </summary>
public static class ZoneScenes
{
    // id, neighbours (the zone table's order), monsters N1 passive, N2 aggressive, E elite (pack leader), S servant,
    // B named boss, G gimmick (0: none), screen weather (0 sunny, 1 rain, 2 snow), fog colour (alpha 0: no fog).
    static readonly (int id, int[] nb, int[] mon, int scr, Color fog)[] Zones =
    {
        (801, new[] { 1004 }, new[] { 11001, 13002, 11003, 11004, 11005, 0 }, 0, Color.clear),
        (1004, new[] { 801, 1005, 2001 }, new[] { 11011, 12012, 11013, 11014, 13015, 0 }, 0, new Color(0.5f, 0.7f, 0.5f)),
        (1005, new[] { 1004, 1006 }, new[] { 10021, 15022, 15023, 15024, 19025, 0 }, 1, new Color(0.6f, 0.7f, 0.8f)),
        (1006, new[] { 1005, 1007, 2002 }, new[] { 17031, 14032, 17033, 17034, 19035, 0 }, 0, new Color(0.8f, 0.5f, 0.4f)),
        (1007, new[] { 1006, 1008 }, new[] { 12041, 15042, 15043, 15044, 14045, 0 }, 0, new Color(0.7f, 0.7f, 0.6f)),
        (1008, new[] { 1007, 1009 }, new[] { 11051, 10052, 11053, 11054, 19055, 0 }, 2, new Color(0.8f, 0.8f, 0.9f)),
        (1009, new[] { 1008, 1010, 2003 }, new[] { 16061, 16062, 16063, 16064, 16065, 0 }, 1, new Color(0.4f, 0.4f, 0.5f)),
        (1010, new[] { 1009, 1011 }, new[] { 11071, 15072, 11073, 17074, 19075, 0 }, 2, new Color(0.85f, 0.9f, 1f)),
        (1011, new[] { 1010 }, new[] { 18081, 20082, 18083, 18084, 20085, 0 }, 0, new Color(0.9f, 0.9f, 0.8f)),
        (2001, new[] { 1004 }, new[] { 11091, 15092, 15093, 0, 15094, 0 }, 0, new Color(0.2f, 0.2f, 0.25f)),
        (2002, new[] { 1006 }, new[] { 10101, 19102, 17104, 0, 17105, 30103 }, 0, new Color(0.5f, 0.2f, 0.1f)),
        (2003, new[] { 1009 }, new[] { 16111, 16112, 16113, 16114, 17115, 0 }, 0, new Color(0.25f, 0.2f, 0.3f)),
    };

    /// <summary>
    /// Ids above 2000 get the "Dungeon" prefix and all others get "Zone": 2002 gives "Dungeon2002",
    /// 1004 gives "Zone1004", and 801 gives "Zone801". Portals and Register both rely on this
    /// naming.
    /// </summary>
    public static string SceneOf(int id) => (id > 2000 ? "Dungeon" : "Zone") + id;

    public static void Register()
    {
        Host.RegisterScene("main", BuildMain);
        // Each registered lambda holds its own tuple, so a zone scene is built from its own row
        // only when Host loads it.
        foreach (var z in Zones) { var zone = z; Host.RegisterScene(SceneOf(z.id), () => Zone(zone)); }
    }

    static Button Btn(string name, Transform p, float x, float y, UnityAction click)
    {
        var b = B.Button(name, p, click);
        // The canvas sits at the world origin, so (x, y) is the button's screen pixel with z at 0.
        b.transform.localPosition = new Vector3(x, y);
        return b;
    }
    // A one-shot effect, still until the code plays it.
    static ParticleSystem Fx(string name, Transform p)
    {
        var ps = B.Go(name, p).AddComponent<ParticleSystem>();
        var m = ps.main;
        // With playOnAwake off, the effect stays still until code plays it. Each play emits for 1
        // s, and each particle lives 0.5 s.
        m.loop = false; m.playOnAwake = false; m.duration = 1f; m.startLifetime = 0.5f;
        return ps;
    }

    // ---------------------------------------------------------------- "main"
    static void BuildMain()
    {
        // The camera starts 6 units up and 6 south of the player's start at (24, 0, 124), looking
        // north at it.
        var camGo = B.Go("Main Camera", null, new Vector3(24, 6, 118), typeof(Camera));
        camGo.tag = "MainCamera";
        camGo.GetComponent<Camera>().fieldOfView = 25;
        camGo.AddComponent<CameraControl>().cameraType = CameraControl.Type.Zone;
        var fade = camGo.AddComponent<FadeInOut>();
        // Fade in and fade out are both switched on here; fadeImg is supplied at the end of
        // BuildMain.
        fade.fadeSetting._fadeIn = true;
        fade.fadeSetting._fadeOut = true;
        // ScreenBoard is a child of the camera, 2 units in front of it, so it moves with the view.
        B.Go("ScreenBoard", camGo.transform, new Vector3(0, 0, 2));
        B.Go("EventSystem", null, typeof(EventSystem));
        B.Go("EffectContainer");
        var group = B.Go("CompanionGroup").transform;

        // The managers first: their Awake (instance) comes before the HUD's.
        var gm = B.Go("GameManager").AddComponent<GameManager>();
        // ClickManager, GamePad and TutorialMain share one object. GamePad is fetched from it
        // again by GetComponent when the joystick is assigned.
        var clickGo = B.Go("ClickManager");
        var click = clickGo.AddComponent<ClickManager>();
        clickGo.AddComponent<GamePad>();
        var tuto = clickGo.AddComponent<TutorialMain>();
        var im = B.Go("ItemManager", null, typeof(ItemParams)).AddComponent<ItemManager>();
        im.useType = ItemManager.UseType.Main;
        // Resources.Load by path finds this only after Prefabs.Register has registered DropItem.
        // DamageBlock and InvenSlot below need the same.
        im.itemPrefab = Prefabs.Get(Prefabs.DropItem);
        var om = B.Go("ObjectManager").AddComponent<ObjectManager>();
        om.damageBlock = Prefabs.Get(Prefabs.DamageBlock);
        om.initDamBlock = 20;
        var ui = B.Go("UIManager").AddComponent<UIManager>();
        var marker = B.Go("TargetMarker").AddComponent<ParticleSystem>();
        // ClickManager receives the marker's object, not the ParticleSystem component.
        click.targetMarker = marker.gameObject;

        // The party: the leader and two companions, whose bodies SpawnPlayer puts in as child 2.
        var player = B.Go("Player", null, new Vector3(24, 0, 124));
        // The companions are parented to CompanionGroup. SpawnPlayer's list keeps them in the
        // order A, then B.
        var compA = B.Go("CompanionA", group);
        var compB = B.Go("CompanionB", group);
        var spawn = B.Go("SpawnPlayer").AddComponent<SpawnPlayer>();
        spawn.mainPlayer = player;
        spawn.companionPlayers = new List<GameObject> { compA, compB };

        var canvas = B.UI<Canvas>("Canvas", null).transform;

        // Status of the party, wallet, minimap, zone name, messages, DPS meter.
        var st = UI("Status", canvas).transform;
        // The leader's rows are at y 690, 672 and 660, companion A's at 640, 625 and 615, and B's
        // at 595, 580 and 570. Names are at x 90, levels at 200 and bars at 120.
        ui.playerName = Txt("Name", st, 90, 690); ui.playerLevel = Txt("Level", st, 200, 690);
        ui.playerHpBar = Img("Hp", st, 120, 672); ui.playerExpBar = Img("Exp", st, 120, 660);
        ui.compNameA = Txt("NameA", st, 90, 640); ui.compLevelA = Txt("LevelA", st, 200, 640);
        ui.compHpBarA = Img("HpA", st, 120, 625); ui.compExpBarA = Img("ExpA", st, 120, 615);
        ui.compNameB = Txt("NameB", st, 90, 595); ui.compLevelB = Txt("LevelB", st, 200, 595);
        ui.compHpBarB = Img("HpB", st, 120, 580); ui.compExpBarB = Img("ExpB", st, 120, 570);
        var wallet = UI("Wallet", canvas).transform;
        // The wallet is a column at x 1180, one row every 15 px, from 705 down to 570. The potion
        // icon sits 30 px left of its count.
        ui.playerGold = Txt("Gold", wallet, 1180, 705); ui.sStone = Txt("Stone", wallet, 1180, 690);
        ui.rSeed = Txt("Seed", wallet, 1180, 675); ui.windEL = Txt("Wind", wallet, 1180, 660);
        ui.fireEL = Txt("Fire", wallet, 1180, 645); ui.waterEL = Txt("Water", wallet, 1180, 630);
        ui.landEL = Txt("Land", wallet, 1180, 615); ui.rZem = Txt("RedGem", wallet, 1180, 600);
        ui.bZem = Txt("BlueGem", wallet, 1180, 585); ui.hPortion = Txt("Potion", wallet, 1180, 570);
        ui.portionImg = Img("PotionIcon", wallet, 1150, 570);
        ui.minimap = Img("Minimap", canvas, 1180, 480);
        var zoneName = Txt("ZoneName", canvas, 640, 600);
        zoneName.gameObject.AddComponent<ZoneNameTag>();
        // GameManager keeps the whole object, so the ZoneNameTag beside the text comes with it.
        gm.zoneName = zoneName.gameObject;
        ui.txtMessage = Txt("Message", canvas, 640, 500);
        ui.txtMessage.gameObject.AddComponent<NoticeControl>();
        ui.txtWarning = Txt("Warning", canvas, 640, 470);
        // The DPS meter's three rows sit 20 px apart under its origin at (60, 420).
        var dps = UI("Dps", canvas, 60, 420).AddComponent<DpsCalculator>();
        dps.pDps = Txt("Player", dps.transform, 0, 0); dps.cADps = Txt("CompanionA", dps.transform, 0, -20);
        dps.cBDps = Txt("CompanionB", dps.transform, 0, -40);

        // Boost icons (BoostManager reads the boost items through its own ItemParams).
        var boostGo = UI("Boosts", canvas, 320, 690);
        boostGo.AddComponent<ItemParams>();
        var bm = boostGo.AddComponent<BoostManager>();
        // Each icon's sprite is "boost" plus its name, for example "boostSpeed". The icons are
        // spaced 40 px apart along x and each one blinks.
        Image Boost(string n, float x) { var i = Img(n, boostGo.transform, x); i.sprite = Art("boost" + n); i.gameObject.AddComponent<SimpleBlink>(); return i; }
        bm.boostExp = Boost("Exp", 0); bm.boostSpeed = Boost("Speed", 40); bm.boostLucky = Boost("Lucky", 80); bm.boostPower = Boost("Power", 120);
        // GameManager and MainUpdate hold the same BoostManager instance.
        gm.bm = bm;
        var mu = B.Go("MainUpdate").AddComponent<MainUpdate>();
        mu.bm = bm;

        // Reward ad: the button comes every 3 minutes.
        var ad = B.Go("ADManager").AddComponent<ADManager>();
        // The ad button calls ADManager.ShowReward. ADManager keeps the button's object, not the
        // Button component.
        ad.adBtn = Btn("ADButton", canvas, 1000, 600, ad.ShowReward).gameObject;

        // The message box.
        var msg = UI("MsgBox", canvas, 640, 360).AddComponent<MessageTool>();
        msg.box = UI("Box", msg.transform);
        msg.box.AddComponent<Image>();
        msg.msgTxt = Txt("Text", msg.box.transform, 0, 40);
        // Yes and No sit 100 px either side of the box centre, 80 px below it. Each has its own
        // Text child.
        msg.btnYes = Btn("Yes", msg.box.transform, -100, -80, msg.ButtonYes).gameObject;
        Txt("Text", msg.btnYes.transform);
        msg.btnNo = Btn("No", msg.box.transform, 100, -80, msg.ButtonNo).gameObject;
        Txt("Text", msg.btnNo.transform);
        ui.msgBox = msg;

        // The item tip of the inventory and the equipment panel.
        var tip = UI("Tip", canvas, 900, 360).AddComponent<TipPanel>();
        // The tip asks through the same MessageTool that UIManager holds as msgBox.
        tip.mTool = msg;
        tip.img = Img("Icon", tip.transform, -80, 60);
        tip.itemName = Txt("Name", tip.transform, 40, 80); tip.itemType = Txt("Type", tip.transform, 40, 50);
        tip.level = Txt("Level", tip.transform, -80, 20); tip.itemSpec = Txt("Spec", tip.transform, 0, -20);
        tip.enchantBar = Img("Bar", tip.transform, 0, -70); tip.coverBar = Img("Cover", tip.transform, 0, -70);
        var act = Btn("Action", tip.transform, 0, -120, tip.DecompositionItem);
        // The tip receives the action button's Image and Text so it can change them; the click
        // itself always calls DecompositionItem.
        tip.decompoBtn = act.GetComponent<Image>();
        tip.decompoTxt = Txt("Text", act.transform);

        // Equipment panel (shown by a party tab) with the 8 slots in EquipPanel's order.
        var equip = UI("EquipPanel", canvas, 2000, 360).AddComponent<EquipPanel>();
        // The panel starts at x 2000, right of the 1280-wide screen. PlayerPanel is given (640,
        // 360) as equipActive.
        equip.tipPanel = tip.gameObject;
        var et = equip.transform;
        equip.jobClass = Txt("Job", et, -150, 200); equip.lev = Txt("Level", et, -40, 200);
        equip.element = Img("Element", et, 60, 200);
        string[] stats = { "Attack", "AttackSpeed", "Defense", "MaxHp", "Critical", "Evasion", "STR", "AGI", "CON", "INT", "DEX", "LUC" };
        var statTexts = new Text[stats.Length];
        // The first six stats go in the column at x -150 and the last six at x -40. y is 160 - 30
        // * (i % 6), so i = 5 gives 10 and i = 6 starts again at 160.
        for (int i = 0; i < stats.Length; i++) statTexts[i] = Txt(stats[i], et, i < 6 ? -150 : -40, 160 - 30 * (i % 6));
        // These assignments depend on the order of the stats array: index 4 is Critical as
        // criRate, and index 5 is Evasion as fleeRate.
        equip.attack = statTexts[0]; equip.atkSpeed = statTexts[1]; equip.defense = statTexts[2]; equip.maxHp = statTexts[3];
        equip.criRate = statTexts[4]; equip.fleeRate = statTexts[5]; equip.sttStr = statTexts[6]; equip.sttAgi = statTexts[7];
        equip.sttCon = statTexts[8]; equip.sttInt = statTexts[9]; equip.sttDex = statTexts[10]; equip.sttLuc = statTexts[11];
        string[] slotNames = { "Weapon1", "Weapon2", "Head", "Costume", "Glove", "Boots", "Necklace", "Ring" };
        // This array runs parallel to slotNames, so index i gives both the name and the type of
        // slot i.
        Slot.EquipType[] types = { Slot.EquipType.WeaponFirst, Slot.EquipType.WeaponSecond, Slot.EquipType.Head, Slot.EquipType.Costume,
            Slot.EquipType.Glove, Slot.EquipType.Boots, Slot.EquipType.Necklace, Slot.EquipType.Ring };
        // This is a two-column grid: x is 100 or 190, and y falls by 90 every two slots. For
        // example, i = 3 (Costume) lands at (190, 60), and i = 7 (Ring) at (190, -120).
        for (int i = 0; i < 8; i++) equip.AllSlot.Add(NewSlot(slotNames[i], et, 100 + (i % 2) * 90, 150 - (i / 2) * 90, types[i]));
        // The lock image sits on the same spot as slot 1, Weapon2.
        equip.temLock = Img("Lock", et, 190, 150);

        // The bottom bar (ButtonPanel + MovePanel): child 0 the inventory, child 1 the mission list, then its buttons.
        var bar = UI("BottomBar", canvas, 1180, 80);
        var bp = bar.AddComponent<ButtonPanel>();
        bar.AddComponent<MovePanel>().panelType = MovePanel.PanelType.Inventory;
        // The inventory is created before the mission list and the buttons, so the child indices 0
        // and 1 that the bar's panels read stay true.
        var inv = UI("Inventory", bar.transform, 40, 360).AddComponent<Inventory>();
        inv.useType = Inventory.UseType.Main;
        inv.equipBase = equip.gameObject;
        inv.InvenRect = (RectTransform)inv.transform;
        // The prefab's slots are 80x80, which matches slotSize below.
        inv.OriginSlot = Prefabs.Get(Prefabs.InvenSlot);
        inv.AllSlot = new List<GameObject>();
        inv.tipPanel = tip.gameObject;
        inv.slotSize = 80; inv.slotGap = 10;
        // The tip, ItemManager and UIManager all refer to this one Inventory.
        tip.inven = inv;
        im.inventory = inv;
        ui.inventory = inv.gameObject;
        // The mission list starts at local y 1000, above the 720-pixel screen.
        var mp = UI("Missions", bar.transform, 40, 1000).AddComponent<MissionPanel>();
        // This array runs parallel to the button loop: Mission1 gets GetReward1. Buttons step 60
        // px down from y 280, so Mission8 is at -140.
        UnityAction[] rewards = { mp.GetReward1, mp.GetReward2, mp.GetReward3, mp.GetReward4, mp.GetReward5, mp.GetReward6, mp.GetReward7, mp.GetReward8 };
        for (int i = 0; i < 8; i++)
        {
            var b = Btn("Mission" + (i + 1), mp.transform, 0, 280 - 60 * i, rewards[i]);
            Txt("Text", b.transform);
            mp.mButtons.Add(b.gameObject);
        }
        bp.invenBtn = Btn("InvenButton", bar.transform, -80, 0, bp.InventoryUse).gameObject;
        bp.missionBtn = Btn("MissionButton", bar.transform, -160, 0, bp.MissionPanelUse).gameObject;
        bp.invenOpen = Art("inven_open"); bp.invenClose = Art("inven_close");
        bp.missionOpen = Art("mission_open"); bp.missionClose = Art("mission_close");
        // Both panels share the same open position, (-400, 360).
        bp.invenActPos = new Vector3(-400, 360); bp.missionActPos = new Vector3(-400, 360);
        bp.tipPanel = tip.gameObject;
        bp.ltPanel = UI("ClientDone", canvas, 640, 560); Txt("Text", bp.ltPanel.transform);
        bp.localPanel = UI("LocalMission", canvas, 640, 530); Txt("Text", bp.localPanel.transform);

        // Auto-play button (OptionPanel in Auto mode) and the option panel with the way back to the lobby.
        var auto = Btn("AutoButton", canvas, 1100, 250, () => player.GetComponent<PlayerFSM>().OnAutoPlay()).gameObject;
        // AutoButton's click looks up PlayerFSM only when tapped, because Member adds that
        // component later in this method. In Auto mode, OptionPanel drives the frame, label, timer
        // and lock under the button.
        var autoPanel = auto.AddComponent<OptionPanel>();
        autoPanel.optionUse = OptionPanel.OptionUse.Auto;
        autoPanel.playBlink = Img("Frame", auto.transform);
        autoPanel.autoTxt = Txt("Label", auto.transform);
        autoPanel.rTime = Txt("Time", auto.transform, 0, -30);
        autoPanel.autoLock = Img("Lock", auto.transform).gameObject;
        // GameManager and ButtonPanel get the button object, while MainUpdate gets its
        // OptionPanel.
        gm.autoBtn = auto; bp.autoBtn = auto; mu.autoBtn = autoPanel;
        // The button is created without a click because its listener is the OptionPanel placed on
        // that same button. The listener is added just after.
        var option = Btn("OptionButton", canvas, 1240, 640, null);
        var optionPanel = option.gameObject.AddComponent<OptionPanel>();
        option.onClick.AddListener(optionPanel.SetOptionPanel);
        optionPanel.optionUse = OptionPanel.OptionUse.Option;
        // The options panel waits at y 1500, off screen, and activatePos is the screen centre.
        optionPanel.optionPanel = UI("OptionPanel", canvas, 640, 1500);
        optionPanel.activatePos = new Vector3(640, 360);
        // ZoneManager.instance is read at tap time, so the button works as long as ZoneManager
        // exists then.
        Btn("Lobby", optionPanel.optionPanel.transform, 0, -100, () => ZoneManager.instance.MoveToLoby());
        // The volumes, saved where SoundManager (applied as the panel closes) and the lobby's BGMControler read them.
        Volume("BGM", optionPanel.optionPanel.transform, 60, SoundManager.instance.sndBGMVolume, v => SoundManager.instance.sndBGMVolume = v);
        // The sliders read SoundManager.instance here, while "main" is being built. The
        // SoundManager created by the Patch scene must already be alive.
        Volume("Sound", optionPanel.optionPanel.transform, 0, SoundManager.instance.sndEffVolume, v => SoundManager.instance.sndEffVolume = v);
        ui.optionPanel = option.gameObject;
        // After the leader falls: reload the zone at the nearest entrance.
        Btn("Resume", canvas, 640, 300, gm.ResumeGame);

        // Help: the button blinks at a level milestone; its panel pauses the game until closed.
        var help = Btn("HelpButton", canvas, 1080, 600, null);
        var hm = help.gameObject.AddComponent<HelpManager>();
        // The listener is added after HelpManager exists, because HelpManager lives on the button
        // that calls it.
        help.onClick.AddListener(hm.ShowHelpPanel);
        hm.helpPanel = UI("HelpPanel", canvas, 2000, 360);
        hm.subjTxt = Txt("Subject", hm.helpPanel.transform, 0, 200);
        hm.contTxt = Txt("Content", hm.helpPanel.transform, 0, 0);
        hm.closeBtnTxt = Txt("Text", Btn("Close", hm.helpPanel.transform, 0, -250, hm.CloseHelpPanel).transform);
        // Three pointers sit at x -300, 0 and 300 on y -150. Nine refers run from x -320 to 320,
        // 80 px apart, on y 120.
        for (int i = 0; i < 3; i++) hm.pointers.Add(Img("Pointer" + (i + 1), hm.helpPanel.transform, -300 + 300 * i, -150).gameObject);
        for (int i = 0; i < 9; i++) hm.refers.Add(Img("Refer" + (i + 1), hm.helpPanel.transform, -320 + 80 * i, 120).gameObject);
        hm.autoBtn = autoPanel;

        // Virtual stick: drag from it toward one of its marks.
        var stick = UI("Joystick", canvas, 150, 150);
        stick.AddComponent<RawImage>();
        var joystick = stick.AddComponent<Joystick>();
        Img("Knob", stick.transform);
        // The direction marks are 100 px from the stick's centre, and drags aim at them. They
        // carry no components.
        UI("Up", stick.transform, 0, 100); UI("Down", stick.transform, 0, -100);
        UI("Left", stick.transform, -100, 0); UI("Right", stick.transform, 100, 0);
        // ClickManager and GamePad share this one Joystick.
        click.joystick = joystick;
        clickGo.GetComponent<GamePad>().joystick = joystick;

        // Skill bar: the leader's three slots (nums 1-3) under SkillGroup; each companion's under its party tab.
        var sg = UI("SkillGroup", canvas, 1000, 80).AddComponent<SkillGroup>();
        ui.skillG = sg.transform;
        var skills = new List<GameObject>();
        // The skills list is filled in order: indices 0-2 are the leader's (nums 1-3, at x -120, 0
        // and 120), then 3-5 for companion A and 6-8 for companion B.
        for (int k = 0; k < 3; k++) skills.Add(SkillButton("Skill" + (k + 1), sg.transform, -120 + 120 * k, 0, player, k + 1, SkillSlot.PlayerType.MainPlayer));
        Btn("AutoSkill", sg.transform, 200, 0, sg.AutoSkillOnOff);
        ui.actBtn = Btn("Action", sg.transform, 260, 60, sg.ActiveActionButton).transform;
        sg.click = clickGo;
        ui.playerSkillA = skills[0]; ui.playerSkillB = skills[1]; ui.playerSkillC = skills[2];

        // Party tabs (PlayerPanel: child 0 the leader, 1 and 2 the companions with their MovePanel).
        var pp = UI("PartyPanel", canvas, 60, 300).AddComponent<PlayerPanel>();
        pp.panelBase = equip.gameObject;
        pp.equipActive = new Vector3(640, 360);
        pp.posLeader = new Vector3(0, 0);
        // Created first, the leader's tab is child 0 of PartyPanel, as PlayerPanel's order
        // requires.
        var leaderTab = Tab("Leader", pp.transform, 0, PlayerTab.PlayerType.Leader);
        var tabs = new List<PlayerTab> { leaderTab };
        GameObject[] comps = { compA, compB };
        for (int c = 0; c < 2; c++)
        {
            // The tabs sit at y -80 (A) and -170 (B), then shift 300 px left. activePos keeps the
            // same y at x 0, so MovePanel slides them in horizontally.
            var tab = Tab(c == 0 ? "TabA" : "TabB", pp.transform, -80 - 90 * c, PlayerTab.PlayerType.CompanionA + c);
            tab.transform.localPosition += Vector3.left * 300;
            var move = tab.gameObject.AddComponent<MovePanel>();
            move.panelType = MovePanel.PanelType.PlayerPanel;
            move.activePos = new Vector3(0, -80 - 90 * c);
            // The cast gives the conditional a delegate type for both lambdas. Each lambda finds
            // PlayerFSM on the leader at tap time.
            var relive = Btn("Relive", tab.transform, 60, 0, c == 0 ? (UnityAction)(() => player.GetComponent<PlayerFSM>().CrewAResurrection())
                : () => player.GetComponent<PlayerFSM>().CrewBResurrection());
            move.reliveBtn = relive.gameObject;
            // For c = 0 this makes Skill4-6 with nums 4-6, and for c = 1 Skill7-9 with nums 7-9.
            // They sit at x 120, 180 and 240 on the tab.
            for (int k = 0; k < 3; k++)
                skills.Add(SkillButton("Skill" + (4 + 3 * c + k), tab.transform, 120 + 60 * k, 0, comps[c], 4 + 3 * c + k, SkillSlot.PlayerType.CompanionA + c));
            // 3 + 3 * c picks this companion's three buttons out of the shared list, for example
            // indices 6-8 for companion B.
            move.skillSlotA = skills[3 + 3 * c]; move.skillSlotB = skills[4 + 3 * c]; move.skillSlotC = skills[5 + 3 * c];
            ui.companionPanels.Add(tab.gameObject);
            tabs.Add(tab);
        }
        // PanelAdd is parked at x 2000, outside the screen.
        pp.panelAdd = UI("PanelAdd", canvas, 2000, 0).transform;
        sg.skills = skills;
        ui.playerPanel = pp.gameObject;

        // Each member gets the skills and tab range built for it above. The type numbers are 0 for
        // the leader, 1 for A and 2 for B.
        Member(player, 0, tabs[0], equip, skills.GetRange(0, 3));
        Member(compA, 1, tabs[1], equip, skills.GetRange(3, 3));
        Member(compB, 2, tabs[2], equip, skills.GetRange(6, 3));

        // The zone tutorial's pointer, its speech box and its nine focus points.
        tuto.fTool = Focus(canvas, 640, 360);
        // skills[6] is companion B's first button, Skill7. The list order is the order of the
        // tutorial's nine focus points.
        tuto.fPos = new List<Transform> { UI("MoveMark", canvas, 640, 420).transform, UI("MonsterMark", canvas, 640, 480).transform,
            skills[6].transform, bp.invenBtn.transform, bp.missionBtn.transform, mp.mButtons[0].transform, ui.minimap.transform,
            leaderTab.transform, equip.transform };
        // mPanel is the bottom bar's MovePanel, the one that shows the inventory.
        tuto.mPanel = bar.GetComponent<MovePanel>();
        tuto.oPanel = optionPanel; tuto.autoPanel = autoPanel; tuto.pPanel = pp; tuto.jStick = joystick; tuto.tips = tip;
        tuto.missionSlot = mp.mButtons[0].GetComponent<Image>();
        tuto.textSlot = mp.mButtons[0].GetComponentInChildren<Text>();
        // The tutorial gets all nine SkillSlots in the same index order as sg.skills.
        tuto.skills = skills.ConvertAll(s => s.GetComponent<SkillSlot>());

        // The screen fade of the main camera, over everything.
        fade.fadeImg = Img("Fade", canvas, 640, 360);
        // The fade image starts opaque black and is the canvas's last child, so it covers the HUD
        // until the fade-in.
        fade.fadeImg.color = Color.black;
    }

    // A volume slider 200 wide, ends marked "Min" and "Max": `drag OptionPanel/BGM to BGM/Max`.
    static void Volume(string name, Transform p, float y, float value, UnityAction<float> save)
    {
        // The slider is centred on the panel at height y.
        var s = UI(name, p, 0, y).AddComponent<Slider>();
        ((RectTransform)s.transform).sizeDelta = new Vector2(200, 20);
        // The value is set before the listener is added, so building the slider doesn't save the
        // volume back.
        s.value = value;
        s.onValueChanged.AddListener(save);
        // At 200 wide, the Min and Max marks sit exactly on the slider's ends, 100 px either side.
        UI("Min", s.transform, -100); UI("Max", s.transform, 100);
    }

    static PlayerTab Tab(string name, Transform p, float y, PlayerTab.PlayerType type)
    {
        var t = UI(name, p, 0, y).AddComponent<PlayerTab>();
        t.playerType = type;
        t.portrait = Img("Face", t.transform);
        // Only companion tabs get the Revive text; the leader's resurrect stays unset.
        if (type != PlayerTab.PlayerType.Leader) t.resurrect = Txt("Revive", t.transform, 0, -30);
        t.gameObject.AddComponent<Button>().onClick.AddListener(t.Down);
        return t;
    }

    // A skill button: hidden below the bar until SkillSlot opens it at activePos; child 1 is the icon.
    static GameObject SkillButton(string name, Transform p, float x, float y, GameObject member, int num, SkillSlot.PlayerType type)
    {
        // Placed 1000 px below its spot, the button is out of view. activePos holds the real spot
        // for SkillSlot to move it to.
        var g = UI(name, p, x, y - 1000);
        g.AddComponent<Image>();
        g.AddComponent<SkillParams>();
        var s = g.AddComponent<SkillSlot>();
        // Creation order fixes the children: Select is 0, Icon is 1, Cool is 2 and Level is 3.
        s.selectImg = Img("Select", g.transform);
        Img("Icon", g.transform);
        s.coolImage = Img("Cool", g.transform);
        s.levText = Txt("Level", g.transform, 20, -20);
        // SkillSlot finds its owner, its num (1-9) and its party role here.
        s.player = member; s.num = num; s.playerType = type;
        s.activePos = new Vector3(x, y);
        // Tapping calls SkillSlot.ActiveButton. The slot's position is left to SkillSlot.
        g.AddComponent<Button>().onClick.AddListener(s.ActiveButton);
        return g;
    }

    // The leader or a companion: children 0 "pos" (shot start) and 1 "center" (hit point, effects, pop-ups).
    static void Member(GameObject g, int type, PlayerTab tab, EquipPanel equip, List<GameObject> slots)
    {
        // The tag separates the leader from the companions, but all three share the "Player"
        // layer.
        g.tag = type == 0 ? "Player" : "Companion";
        g.layer = LayerMask.NameToLayer("Player");
        var cap = g.AddComponent<CapsuleCollider>();
        cap.center = new Vector3(0, 0.6f, 0); cap.radius = 0.4f; cap.height = 1.2f;
        // Only the leader gets a Rigidbody, which is kinematic, so code moves it rather than
        // physics.
        if (type == 0) g.AddComponent<Rigidbody>().isKinematic = true;
        // pos and center must be the first children, as 0 and 1, before SpawnPlayer adds the body
        // as child 2. Everything else in this method hangs under center.
        B.Go("pos", g.transform, new Vector3(0, 0.3f, 0));
        var c = B.Go("center", g.transform, new Vector3(0, 0.6f, 0)).transform;
        var p = g.AddComponent<PlayerParams>();
        p.useType = PlayerParams.UseType.Main; p.type = type; p.equipPanel = equip.gameObject; p.pTab = tab;
        g.AddComponent<PlayerAni>();
        var cast = g.AddComponent<CastController>();
        // The cast bar is 1.2 above center, and the skill-name and hit pop-ups are 1.5 above it.
        cast.CastBar = Img("CastBar", c, 0, 1.2f);
        cast.castEff = Fx("CastEffect", c);
        var icon = g.AddComponent<ActionSkillIcon>();
        icon.actSkillFrame = UI("SkillName", c, 0, 1.5f); Txt("Text", icon.actSkillFrame.transform);
        icon.actHitFrame = UI("HitText", c, 0, 1.5f); Txt("Text", icon.actHitFrame.transform);
        icon.buffImgs = new List<Image>();
        // Three buff icons sit at x -0.4, 0 and 0.4, 1 above center. Each gets its own
        // BuffIconAction.
        for (int i = 0; i < 3; i++) { var b = Img("Buff" + (i + 1), c, -0.4f + 0.4f * i, 1f); b.gameObject.AddComponent<BuffIconAction>(); icon.buffImgs.Add(b); }
        g.AddComponent<SkillDefault>();
        // Each SkillControl is paired with the slot button of the same position in slots.
        g.AddComponent<SkillControlFirst>().myButton = slots[0];
        g.AddComponent<SkillControlSecond>().myButton = slots[1];
        g.AddComponent<SkillControlThird>().myButton = slots[2];
        if (type == 0)
        {
            // Only the leader's FSM gets an item pick-up effect and a map icon. The companions'
            // FSM gets the other six effects.
            var f = g.AddComponent<PlayerFSM>();
            f.nightLight = Fx("NightLight", c); f.levUpEff = Fx("LevelUp", c); f.teleportEff = Fx("Teleport", c);
            f.footstepEff = Fx("Footstep", c); f.itemGetEff = Fx("ItemGet", c); f.portionEff = Fx("Potion", c); f.bloodEff = Fx("Blood", c);
            f.mapIcon = B.Go("MapIcon", c).transform;
        }
        else
        {
            var f = g.AddComponent<CompanionFSM>();
            f.nightLight = Fx("NightLight", c); f.levUpEff = Fx("LevelUp", c); f.teleportEff = Fx("Teleport", c);
            f.footstepEff = Fx("Footstep", c); f.portionEff = Fx("Potion", c); f.bloodEff = Fx("Blood", c);
        }
    }

    /// <summary>
    /// This is the equipment panel's slot builder, fixed to the Main use type.
    /// </summary>
    static GameObject NewSlot(string name, Transform p, float x, float y, Slot.EquipType type) => B.NewSlot(name, p, x, y, type, Slot.UseType.Main);

    // ---------------------------------------------------------------- a zone
    static readonly Vector3 Center = new Vector3(24, 0, 108), Gate = new Vector3(24, 0, 124);
    // Where the tutorial's monster stands (TutorialMain.tMonPos): the first zone's named spawner.
    static readonly Vector3 TutorialSpot = new Vector3(23.56f, 0f, 134.79f);
    /// <summary>
    /// PortalSpots and Arrivals run parallel, indexed by the neighbour's position in nb, so a zone
    /// can have at most three neighbours. Each arrival lies 4 units inward from its portal, outside
    /// the portal's 1.5 trigger radius.
    /// </summary>
    static readonly Vector3[] PortalSpots = { new Vector3(54, 0, 124), new Vector3(-6, 0, 124), new Vector3(24, 0, 160) };
    static readonly Vector3[] Arrivals = { new Vector3(50, 0, 124), new Vector3(-2, 0, 124), new Vector3(24, 0, 156) };
    /// <summary>
    /// The lobby portal and the night portal sit 12 units north of the gate's row, at x -6 and 44.
    /// </summary>
    static readonly Vector3 LobbySpot = new Vector3(-6, 0, 136), NightSpot = new Vector3(44, 0, 136), NightGate = new Vector3(40, 0, 132);

    /// <summary>
    /// Runs when the zone's scene loads, next to "main", and builds that scene from the zone's row.
    /// </summary>
    static void Zone((int id, int[] nb, int[] mon, int scr, Color fog) z)
    {
        // Only zones 1004 to 1011 have a night. Zone 801 and the dungeons have only the day
        // groups.
        bool dungeon = z.id > 2000, night = z.id >= 1004 && z.id <= 1011;
        // The mon row splits into the header's six roles, read by position. An entry of 0 means no
        // monster for that role.
        int n1 = z.mon[0], n2 = z.mon[1], e = z.mon[2], s = z.mon[3], boss = z.mon[4], g = z.mon[5];

        // Weather first: its Awake picks the day or the night groups before their spawners wake.
        var env = B.Go("Environment", null, new Vector3(24, 20, 124), typeof(Light));
        env.GetComponent<Light>().type = LightType.Directional;
        var w = env.AddComponent<EnvWeather>();
        // A scr of 0 turns screen weather off, and the number maps straight onto ScreenWeather: 1
        // is rain, 2 is snow.
        w.isScrWeather = z.scr != 0;
        w.scrWeather = (EnvWeather.ScreenWeather)z.scr;
        // Zone 801 has Color.clear, whose alpha of 0 leaves fog off. Every other row has an opaque
        // colour.
        w.isFogOnOff = z.fog.a > 0;
        w.RkFogColor = z.fog;
        // Dungeons use exponential fog with density 0.05, while zones use linear fog from 20 to
        // 60.
        w.RkFogModeEnum = dungeon ? EnvWeather.RkFogMode.Expotential : EnvWeather.RkFogMode.Linear;
        w.LinearStart = 20; w.LinearEnd = 60; w.ExpotentialDensity = 0.05f;
        w.nightColor = new Color(0.3f, 0.35f, 0.6f); w.nightFog = new Color(0.1f, 0.1f, 0.2f);
        w.nightFogStart = 5; w.nightFogEnd = 25;
        var spawnDay = B.Go("SpawnDay").transform;
        var spawnNight = B.Go("SpawnNight").transform;
        var portalDay = B.Go("PortalDay").transform;
        var wallNight = B.Go("WallNight").transform;
        // Only night zones give EnvWeather the day and night groups. Elsewhere the groups exist
        // but EnvWeather never switches them.
        if (night) { w.spawnDay = spawnDay.gameObject; w.spawnNight = spawnNight.gameObject; w.portalDay = portalDay.gameObject; w.wallNight = wallNight.gameObject; }

        // The ground (touches and the spawners' downward rays), its bounds and a few rocks.
        var ground = B.Go("Ground", null, new Vector3(80, -0.5f, 80));
        ground.tag = "Terrain";
        // The box runs from -40 to 200 on x and z, with its top at y 0. The walls stand 1 unit
        // inside each edge, at 199 and -39.
        ground.AddComponent<BoxCollider>().size = new Vector3(240, 1, 240);
        Block("WallNorth", null, new Vector3(80, 1, 199), new Vector3(240, 2, 1), "Wall");
        Block("WallSouth", null, new Vector3(80, 1, -39), new Vector3(240, 2, 1), "Wall");
        Block("WallEast", null, new Vector3(199, 1, 80), new Vector3(1, 2, 240), "Wall");
        Block("WallWest", null, new Vector3(-39, 1, 80), new Vector3(1, 2, 240), "Wall");
        Block("Rock1", null, new Vector3(12, 1, 132), new Vector3(2, 2, 2), "Obstacle");
        Block("Rock2", null, new Vector3(36, 1, 114), new Vector3(2, 2, 2), "Obstacle");
        Block("Rock3", null, new Vector3(70, 1, 140), new Vector3(3, 2, 3), "Obstacle");
        var clouds = B.Go("Clouds", null, new Vector3(24, 20, 130), typeof(MeshRenderer));
        clouds.AddComponent<MovingUvSelf>();
        var ambient = B.Go("Ambient", null, typeof(AudioSource));
        // Each zone's ambience and BGM clips are named by its id, for example "ambient_1004" and
        // "bgm_1004".
        ambient.GetComponent<AudioSource>().clip = new AudioClip { name = "ambient_" + z.id };
        ambient.AddComponent<ReloadShaderToEditor>();

        // The zone's base: its settings, BGM and entrances.
        var zb = B.Go("ZoneBase", null, Gate, typeof(ZoneParam));
        // Placed at the gate, the base carries ZoneParam, the looping BGM and ZoneInit.
        var bgm = zb.AddComponent<AudioSource>();
        bgm.clip = new AudioClip { name = "bgm_" + z.id };
        bgm.loop = true;
        var zi = zb.AddComponent<ZoneInit>();
        var ent = B.Go("Entrances").transform;
        // Each Add sets an entrance's index, so the adds must follow the header's order: centre,
        // gate, then neighbours, then the night gate.
        zi.entrances.Add(B.Go("Center", ent, Center));
        zi.entrances.Add(B.Go("Gate", ent, Gate));
        // The gate's peace area has a radius of 6, and each arrival's has 4.
        Peace("GatePeace", Gate, 6);
        // Neighbour i uses entrance index 2 + i, at Arrivals[i], and PortalSpots[i] for its
        // portal.
        for (int i = 0; i < z.nb.Length; i++)
        {
            int to = z.nb[i];
            zi.entrances.Add(B.Go("From" + to, ent, Arrivals[i]));
            Peace("PeaceFrom" + to, Arrivals[i], 4);
            // Every neighbour id must have a row in Zones. Otherwise Find returns a default tuple
            // whose nb is null, and IndexOf throws.
            var back = System.Array.Find(Zones, o => o.id == to);
            var portal = Portal("PortalTo" + to, portalDay, PortalSpots[i], PortalTrigger.PortalType.Default);
            portal.nextZoneID = to;
            // This is where the neighbour's own entrance for this zone lies. For example, 1004's
            // portal to 1005: 1005's nb is {1004, 1006}, so 1004 is at index 0 and the entrance is
            // 2, at 1005's Arrivals[0].
            portal.entrance = 2 + System.Array.IndexOf(back.nb, z.id);
            // Each portal has a night wall on its spot, under WallNight. The lobby portal gets one
            // below.
            Block("NightWall" + i, wallNight, PortalSpots[i] + Vector3.up, new Vector3(4, 2, 4), "Wall");
        }
        Portal("PortalToLoby", portalDay, LobbySpot, PortalTrigger.PortalType.Loby);
        Block("NightWallLoby", wallNight, LobbySpot + Vector3.up, new Vector3(4, 2, 4), "Wall");
        // The night gate is added after the arrivals, so its index is 2 + nb.Length: 5 for zone
        // 1004, which has three neighbours.
        if (night)
        {
            // Day and night lead into each other here; it opens once the zone's local mission has begun.
            var gateNight = B.Go("NightGate", ent, NightGate);
            zi.entrances.Add(gateNight);
            Peace("PeaceNight", NightGate, 4);
            // The night portal has no parent, so it stays out of PortalDay, the group that
            // EnvWeather switches for the day.
            var np = Portal("NightPortal", null, NightSpot, PortalTrigger.PortalType.Default);
            np.nightPortal = PortalTrigger.NightPortal.NightPortal;
            np.nightEntrance = gateNight;
            np.dayEff = B.Go("DayEffect", np.transform);
            np.nightEff = B.Go("NightEffect", np.transform);
            zi.nightPortal = np.gameObject;
        }
        // The tutorial's sign by its monster, and the block that keeps the first move toward it.
        zi.tutoObj = B.Inactive(B.Go("TutoSign", null, TutorialSpot + new Vector3(0, 2, 0), typeof(SpriteRenderer)));
        // The tutorial block is 12 wide, at z 117 between the centre (z 108) and the gate (z 124).
        // Every zone gets it, starting inactive.
        zi.tutoBlock = B.Inactive(Block("TutoBlock", null, new Vector3(24, 1, 117), new Vector3(12, 2, 1), "Wall"));

        // Monsters: the field (area), a pack (linked, at one of three random points) and the named boss.
        var mons = B.Go("Monsters").transform;
        // Five field monsters, drawn from the passive and aggressive ids, spread over a radius of
        // 100 around the gate.
        MakeSpawner<AreaSpawner>("FieldSpawner", spawnDay, mons, Gate, new[] { n1, n2 }, null, 5, 0).areaRadius = 100;
        // The elite leads 3 servants. If the row's servant is 0, the passive monster stands in:
        // 2001 gets 11091.
        var pack = MakeSpawner<LinkedSpawner>("PackSpawner", spawnDay, mons, Gate, new[] { e }, new[] { s != 0 ? s : n1 }, 1, 3);
        pack.areaRadius = 15; pack.spawnRadius = 2;
        // RandomSetter receives three points to place the pack at. They sit under SpawnDay, so
        // they switch with the day group.
        var rs = pack.gameObject.AddComponent<RandomSetter>();
        foreach (var pt in new[] { new Vector3(44, 0, 144), new Vector3(4, 0, 148), new Vector3(64, 0, 132) })
            rs.setPoints.Add(B.Go("PackPoint", spawnDay, pt).transform);
        // Zone 801 puts its boss at the tutorial spot. Other zones use (40, 0, 150) with two
        // servants, falling back to the aggressive monster.
        var named = MakeSpawner<NamedSpawner>("BossSpawner", spawnDay, mons, z.id == 801 ? TutorialSpot : new Vector3(40, 0, 150),
            new[] { boss }, new[] { s != 0 ? s : n2 }, 1, z.id == 801 ? 0 : 2);   // the tutorial's monster comes alone
        named.spawnRadius = z.id == 801 ? 0.5f : 3f;
        // Only zone bosses count as mission named; dungeon bosses do not.
        named.missionNamed = !dungeon;
        // The boss number steps by 4 per dungeon: 2001 gives 1, 2002 gives 5, 2003 gives 9.
        if (dungeon) named.bossNum = 1 + 4 * (z.id - 2001);
        // Only 2002 has a gimmick id, 30103, so only it gets two gimmick monsters.
        if (g != 0) MakeSpawner<AreaSpawner>("GimmickSpawner", spawnDay, mons, Gate, new[] { g }, null, 2, 0).areaRadius = 100;
        if (night)
        {
            // The night: aggressive ones in the field and the elite as the night's named, with its servants.
            MakeSpawner<AreaSpawner>("NightFieldSpawner", spawnNight, mons, Gate, new[] { n2 }, null, 6, 0).areaRadius = 100;
            // The night boss takes the row's servant id without a fallback. Every night zone's row
            // has a non-zero servant.
            var nightNamed = MakeSpawner<NamedSpawner>("NightBossSpawner", spawnNight, mons, new Vector3(40, 0, 150), new[] { e }, new[] { s }, 1, 3);
            // The night's spawners and walls start inactive and wait for the night to switch them
            // on.
            nightNamed.spawnRadius = 3;
            B.Inactive(spawnNight.gameObject);
            B.Inactive(wallNight.gameObject);
        }
        else B.Inactive(wallNight.gameObject);
    }

    static GameObject Block(string name, Transform p, Vector3 pos, Vector3 size, string tag)
    {
        // Without a parent, p is null and the block sits at the scene root.
        var g = B.Go(name, p, pos);
        g.tag = tag;
        g.AddComponent<BoxCollider>().size = size;
        return g;
    }

    /// <summary>
    /// NoSpawn marks a circle of this radius around the point, keeping it free of spawns.
    /// </summary>
    static void Peace(string name, Vector3 pos, float radius) => B.Go(name, null, pos).AddComponent<NoSpawn>().areaRadius = radius;

    static PortalTrigger Portal(string name, Transform p, Vector3 pos, PortalTrigger.PortalType type)
    {
        var g = B.Go(name, p, pos, typeof(ZoneParam));
        // The portal goes on the "Portal" layer with a 1.5 trigger sphere lifted 0.5 up, so a
        // member walking in enters it.
        g.layer = LayerMask.NameToLayer("Portal");
        var col = g.AddComponent<SphereCollider>();
        col.isTrigger = true; col.radius = 1.5f; col.center = new Vector3(0, 0.5f, 0);
        var t = g.AddComponent<PortalTrigger>();
        t.portalType = type;
        // Every portal's mainScene is "main", the scene that stays loaded beside the zone.
        t.mainScene = "main";
        return t;
    }

    static T MakeSpawner<T>(string name, Transform p, Transform mons, Vector3 pos, int[] ids, int[] servants, int number, int servantNumber) where T : Spawner
    {
        var s = B.Go(name, p, pos).AddComponent<T>();
        // The id arrays are copied into new lists. A null servant array becomes an empty list, so
        // servantIndexs is never null.
        s.monsterIndexs = new List<int>(ids);
        s.servantIndexs = servants == null ? new List<int>() : new List<int>(servants);
        s.spawnNumber = number; s.servantNumber = servantNumber;
        // All spawners share a 2-second respawn delay and put their monsters under the zone's
        // Monsters object.
        s.respawnDelay = 2f;
        s.monContainer = mons;
        return s;
    }
}
