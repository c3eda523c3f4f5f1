// The lobby ("Loby") as the engine would load it. The map lies in the world's XY plane 10 units in front of the camera;
// the UI canvas is screen space (a UI object's position is its screen pixel) seen by the camera, so touches through the
// camera reach its colliders ("UI": the lobby's buttons, the crew list) before the map ("Terrain") and its portals.
// Taps: "Canvas/Trade", "Canvas/Crew", "Canvas/Mission", "Canvas/Save"; "Zone801/Portal", "PortalPanel/Frame/Play";
// "List/Crew1002", "Crew1002/Expand", "Main/Lead", "Spec/SkillTab", "Spec/MainTab", "Skill/Skill2", "Skill2/Up",
// "Equip/Weapon1", "Main/Enhance", "Spec/Close"; "Products/Potion" (Potion2, Potion3, AutoPlay, Gold, Inventory, Seed,
// Boost), "MsgBox/Box/Yes", "MsgBox/Box/No", "Craft/Roll", "Craft/Make", "Result/Close"; "Clients/Client1".."Client7",
// "Request/Accept", "Request/Decline", "Request/Cancel", "Request/Claim". `swipe` or `touch` on the map pans it or
// returns to the home panel; `key Escape` closes the message box. Developer tools: "Dev/Wipe", "Dev/Open".
using System.Collections.Generic;
using static B;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class LobyScene
{
    public static void Register() => Host.RegisterScene("Loby", Build);

    // The lobby's collider buttons (OnMouseDown/Up) are tagged "UI", as ClickLobyManager sorts its hits by tag.
    static T Hit<T>(GameObject g, float w, float h) where T : Component
    {
        g.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
        g.tag = "UI";
        return g.GetComponent<T>() ?? g.AddComponent<T>();
    }
    static SimpleLobyButton Simple(string name, Transform p, float x, float y, SimpleLobyButton.ButtonType type)
    {
        var b = Hit<SimpleLobyButton>(UI(name, p, x, y), 120, 50);
        b.gameObject.AddComponent<Image>();
        b.buttonType = type;
        return b;
    }
    static Button Btn(string name, Transform p, float x, float y, UnityAction click)
    {
        var b = B.Button(name, p, click);
        b.transform.localPosition = new Vector3(x, y);
        return b;
    }
    static Text Label(Component c) => Txt("Text", c.transform);

    static void Build()
    {
        // Camera and map. CameraControl keeps the camera 10 units in front of its target, looking along +z.
        var target = B.Go("CameraTarget");
        var cam = B.Go("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera));
        cam.tag = "MainCamera";
        var follow = cam.AddComponent<CameraControl>();
        follow.cameraType = CameraControl.Type.Loby;
        follow.target = target.transform;
        follow.height = 0; follow.dist = 10;
        var fade = cam.AddComponent<FadeInOut>();

        var map = B.Go("Map").transform;
        var ground = B.Go("Ground", map, new Vector3(6, 2, 0.2f));
        ground.tag = "Terrain";
        ground.AddComponent<BoxCollider>().size = new Vector3(44, 26, 0.2f);
        var shop = B.Go("Shop", map, new Vector3(-1, 1, 0)).transform;
        var barracks = B.Go("Barracks", map, new Vector3(-2, -1, 0)).transform;
        var board = B.Go("Board", map, new Vector3(1, 2, 0)).transform;
        int[] zones = { 801, 1004, 2001, 1005, 1006, 2002, 1007, 1008, 1009, 2003, 1010, 1011 };
        float[] zx = { -7, -3, -4, 1, 5, 5, 9, 13, 12, 16, 7, 1 }, zy = { -3, -4, 0, -4, -3, 1, -4, -2, 3, 5, 6, 8 };
        var pointers = new List<Transform>();
        var portals = new List<PortalButton>();
        for (int i = 0; i < zones.Length; i++)
        {
            // A map pointer: the section frame, with its portal as child 0 (LobyPanel.GetSavePosition).
            var section = B.Go("Zone" + zones[i], map, new Vector3(zx[i], zy[i], -0.1f));
            section.AddComponent<SpriteRenderer>().sprite = Art("section");
            var portal = B.Go("Portal", section.transform, new Vector3(0, 0, -0.2f));
            portal.tag = "Portal";
            portal.AddComponent<SphereCollider>().radius = 0.6f;
            var pb = portal.AddComponent<PortalButton>();
            pb.mainScene = "main"; pb.addZoneID = zones[i]; pb.entrance = 1;
            pb.rejectTag = B.Go("Reject", portal.transform).AddComponent<SpriteRenderer>();
            portal.AddComponent<ZoneParam>();
            pointers.Add(section.transform);
            portals.Add(pb);
        }

        // The zone info popup stands on the map beside the chosen portal (LobyPanel.SetPortalPanel).
        var pp = B.Go("PortalPanel", null, new Vector3(0, 40, -1)).AddComponent<PortalPanel>();
        pp.upGuide = B.Add<Image>("UpGuide", pp.transform);
        pp.downGuide = B.Add<Image>("DownGuide", pp.transform);
        var frame = B.Go("Frame", pp.transform).transform;
        pp.zName = B.Add<Text>("Name", frame);
        pp.monLev = B.Add<Text>("Level", frame);
        pp.eleTxt = B.Add<Text>("Element", frame);
        pp.eleImg = B.Add<Image>("ElementIcon", frame);
        pp.unknown = B.Add<Text>("Unknown", frame);
        var play = B.Go("Play", frame, new Vector3(0, -0.6f, 0));
        Hit<SimpleLobyButton>(play, 1.2f, 0.5f).buttonType = SimpleLobyButton.ButtonType.PortalPlay;
        pp.playBtn = play.AddComponent<Image>();
        pp.playBtnTxt = B.Add<Text>("Text", play.transform);

        // The managers of the lobby: created before the UI, so their Start (the tutorial check) runs first.
        var clickGo = B.Go("ClickLobyManager");
        var click = clickGo.AddComponent<ClickLobyManager>();
        var tuto = clickGo.AddComponent<TutorialLoby>();
        var im = B.Go("ItemManager", null, typeof(ItemParams)).AddComponent<ItemManager>();
        im.useType = ItemManager.UseType.Loby;
        var bgm = B.Go("BGM", null, typeof(AudioSource));
        bgm.GetComponent<AudioSource>().clip = new AudioClip { name = "bgm_loby" };
        bgm.AddComponent<BGMControler>();

        var canvas = B.UI<Canvas>("Canvas", null).transform;
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;   // its colliders ("UI") stand before the map
        canvas.position = new Vector3(640, 360, 500);
        var loby = canvas.gameObject.AddComponent<LobyPanel>();
        loby.checkClick = click;
        loby.originTarget = target.transform;
        loby.mapPointers = pointers;
        loby.portalPanel = pp.gameObject;

        // Panels, all placed where they show; LobyPanel slides the hidden ones 660 left (the wallet 770 right).
        loby.defaultPanel = UI("HomePanel", canvas);
        var crewPanel = UI("CrewPanel", canvas);
        var shopPanel = UI("ShopPanel", canvas);
        var wallet = UI("WalletPanel", canvas);
        var missionPanel = UI("MissionPanel", canvas);
        loby.crewPanel = crewPanel; loby.tradePanel = shopPanel; loby.tradeTaskPanel = wallet; loby.missionPanel = missionPanel;

        // The four lobby buttons (children of LobyPanel); each has one anchor for all its places.
        string[] names = { "Trade", "Crew", "Mission", "Save" };
        Transform[] looks = { shop, barracks, board, shop };
        var buttons = new List<LobyButton>();
        for (int i = 0; i < 4; i++)
        {
            var anchor = UI(names[i] + "Pos", canvas, -300 + 200 * i, -320).transform;
            var lb = Hit<LobyButton>(UI(names[i], canvas, anchor.localPosition.x, anchor.localPosition.y), 180, 70);
            lb.gameObject.AddComponent<Image>();
            lb.myType = (LobyButton.ButtonUI)i;
            lb.originPointer = looks[i];
            lb.originPos = lb.defaultPos = lb.crewPos = lb.tradePos = lb.missionPos = anchor;
            lb.defaultPanel = loby.defaultPanel.transform; lb.crewPanel = crewPanel.transform;
            lb.tradePanel = shopPanel.transform; lb.missionPanel = missionPanel.transform;
            buttons.Add(lb);
        }
        loby.tradeTxt = Label(buttons[0]); loby.crewTxt = Label(buttons[1]);
        loby.missionTxt = Label(buttons[2]); loby.lastplayTxt = Label(buttons[3]);
        loby.shopBtn = buttons[0].gameObject; loby.crewBtn = buttons[1].gameObject; loby.missionBtn = buttons[2].gameObject;

        var crew = BuildCrew(crewPanel, click);
        BuildShop(shopPanel, wallet, im);
        var clients = BuildMissions(missionPanel);

        // The lobby inventory: 8 slots listing the items that fit the chosen equipment slot.
        var inv = UI("Inventory", canvas, -150, -1000).AddComponent<Inventory>();
        inv.useType = Inventory.UseType.Loby;
        inv.activePos = UI("InventoryPos", canvas, -150, 100).transform;
        inv.AllSlot = new List<GameObject>();
        inv.crewControl = crewPanel;
        inv.InvenRect = (RectTransform)inv.transform;
        inv.OriginSlot = Host.RegisterPrefab("UI/lobySlot", () => NewSlot("slot", null, 0, 0, Slot.EquipType.Inven));
        inv.slotSize = 80; inv.slotGap = 10;
        im.inventory = inv;
        var tip = BuildTip(canvas, inv);
        inv.tipPanel = tip.gameObject;

        // The message box, above the panels.
        var msg = UI("MsgBox", canvas).AddComponent<MessageTool>();
        msg.box = UI("Box", msg.transform);
        Hit<Image>(msg.box, 500, 260);
        msg.msgTxt = Txt("Text", msg.box.transform, 0, 40);
        msg.btnYes = Btn("Yes", msg.box.transform, -100, -80, msg.ButtonYes).gameObject;
        Label(msg.btnYes.transform);
        msg.btnNo = Btn("No", msg.box.transform, 100, -80, msg.ButtonNo).gameObject;
        Label(msg.btnNo.transform);
        loby.msgBox = msg.gameObject;
        im.tradeTask.mTool = msg;

        // The tutorial's pointer and speech box, then its nine focus points (TutorialLoby): the mission button,
        // client 1, the accept button, the crew button, crews 1002 and 1003, zone 801's portal and the play button
        // as the camera sees them, and client 2.
        var focus = Focus(canvas);
        // A mark where the camera, standing at seenFrom, shows a point of the map.
        Transform OnScreen(string name, Vector3 world, Vector3 seenFrom)
        {
            var p = UI(name, canvas).transform;
            var s = cam.GetComponent<Camera>().WorldToScreenPoint(world + cam.transform.position - seenFrom);
            p.position = new Vector3(s.x, s.y, 500);
            return p;
        }
        tuto.fPos = new List<Transform> { buttons[2].transform, clients[0].transform, missionPanel.transform.Find("Request/Accept"),
            buttons[1].transform, crew.crewSlots[1].transform, crew.crewSlots[2].transform,
            OnScreen("PortalMark", pointers[0].position, new Vector3(0, 0, -10)),
            OnScreen("PlayMark", pointers[0].position + new Vector3(0, 0.9f, -1), new Vector3(-6, -2, -10)), clients[1].transform };
        tuto.fTool = focus;
        tuto.panelBtns = buttons;
        tuto.portalBtns = new List<PortalButton> { portals[0] };

        // The developer buttons (DevTest): "Dev/Wipe" deletes every save, "Dev/Open" opens every zone and crew member.
        var dev = UI("Dev", canvas, 580, -320).AddComponent<DevTest>();   // the screen's bottom right corner
        Btn("Wipe", dev.transform, 0, 0, dev.InitPlayerPrefs); Btn("Open", dev.transform, 0, 40, dev.DevMode);

        // The screen fade of the main camera, over everything.
        fade.fadeImg = Img("Fade", canvas);
        fade.fadeImg.color = new Color(0, 0, 0, 0);

        click.target = target;
        click.heightTop = 5; click.heightBottom = -2; click.widthLeft = -4; click.widthRight = 12;
        click.crewSwipe = crewPanel.transform.Find("List");
    }

    static GameObject NewSlot(string name, Transform p, float x, float y, Slot.EquipType type) => B.NewSlot(name, p, x, y, type, Slot.UseType.Loby);

    static CrewControl BuildCrew(GameObject panel, ClickLobyManager click)
    {
        var cc = panel.AddComponent<CrewControl>();
        var p = panel.transform;
        // The crew list scrolls (ClickLobyManager.crewSwipe); a crew's card opens its spec beside the list.
        var list = UI("List", p, -400, 0);
        list.AddComponent<BoxCollider>().size = new Vector3(300, 700, 1);
        list.tag = "UI";
        int[] ids = { 1001, 1002, 1003, 1004, 1005, 1006, 1007 };
        for (int i = 0; i < ids.Length; i++)
        {
            var card = UI("Crew" + ids[i], list.transform, 0, 240 - 110 * i);
            var cs = Hit<CrewSlot>(card, 280, 100);
            card.AddComponent<PlayerParams>().useType = PlayerParams.UseType.Loby;
            cs.crewIndex = ids[i];
            cs.cLobyManager = click; cs.crewControl = cc;
            cs.selectColor = Color.green;
            cs.crewFrame = Img("Frame", card.transform);
            cs.faceImage = Img("Face", card.transform, -100);
            cs.unknown = Img("Unknown", card.transform, -100);
            cs.crewName = Txt("Name", card.transform, 0, 30);
            cs.jobName = Txt("Job", card.transform, 0, 0);
            cs.levText = Txt("Level", card.transform, 60, 30);
            cs.levTextAdd = Txt("Exp", card.transform, 100, 30);
            cs.hpBarBack = Img("HpBack", card.transform, 0, -35);
            cs.playerHpBar = Img("Hp", card.transform, 0, -35);
            cs.element = Img("Element", card.transform, 110, 0);
            cs.leaderTag = UI("Leader", card.transform, -120, 40); Txt("Text", cs.leaderTag.transform);
            cs.crewTag = UI("Member", card.transform, -120, 40); Txt("Text", cs.crewTag.transform);
            cs.expandBtn = Simple("Expand", card.transform, 120, -30, SimpleLobyButton.ButtonType.CrewExpand).gameObject;
            cc.crewSlots.Add(card);
        }

        var spec = UI("Spec", p, 2000, 0);
        cc.crewSpec = spec;
        cc.specActivePos = UI("SpecPos", p, 150, 0).transform;
        var s = spec.transform;
        Simple("Close", s, 250, 280, SimpleLobyButton.ButtonType.CrewSpecCancle);
        cc.specMainTab = Simple("MainTab", s, -150, 280, SimpleLobyButton.ButtonType.SpecTabMain).GetComponent<Image>();
        cc.specSkillTab = Simple("SkillTab", s, 0, 280, SimpleLobyButton.ButtonType.SpecTabSkill).GetComponent<Image>();
        cc.mainT = Art("tab_main_on"); cc.mainF = Art("tab_main_off"); cc.skillT = Art("tab_skill_on"); cc.skillF = Art("tab_skill_off");

        var main = UI("Main", s);
        cc.specMainInfo = main;
        var m = main.transform;
        cc.selectLeadBtn = Simple("Lead", m, 200, 220, SimpleLobyButton.ButtonType.SelectLeader).GetComponent<Image>();
        cc.selectLeadTxt = Label(cc.selectLeadBtn);
        cc.leadTxt = Txt("LeaderSkill", m, -200, 220);
        cc.leadAdvantage = Txt("LeaderBuff", m, -200, 190);
        cc.equipInfo = Txt("Gear", m, -200, 160);
        string[] statNames = { "Attack", "AttackSpeed", "Defense", "MaxHp", "ElementInfo", "TitleBonus", "Critical", "Evasion",
            "STR", "CON", "AGI", "INT", "DEX", "LUC" };
        var stats = new Text[statNames.Length];
        for (int i = 0; i < statNames.Length; i++) stats[i] = Txt(statNames[i], m, i < 8 ? -200 : -60, 120 - 30 * (i < 8 ? i : i - 8));
        cc.tAttack = stats[0]; cc.tAtkSpeed = stats[1]; cc.tDefense = stats[2]; cc.tMaxHp = stats[3]; cc.elementInfo = stats[4];
        cc.aliasBuff = stats[5]; cc.criRate = stats[6]; cc.fleeRate = stats[7]; cc.tStr = stats[8]; cc.tCon = stats[9];
        cc.tAgi = stats[10]; cc.tInt = stats[11]; cc.tDex = stats[12]; cc.tLuc = stats[13];
        // The 8 equipment slots in CrewControl's order: weapons, head, costume, glove, boots, necklace, ring.
        var equip = UI("Equip", m, 150, 0).transform;
        string[] slotNames = { "Weapon1", "Weapon2", "Head", "Costume", "Glove", "Boots", "Necklace", "Ring" };
        Slot.EquipType[] types = { Slot.EquipType.WeaponFirst, Slot.EquipType.WeaponSecond, Slot.EquipType.Head, Slot.EquipType.Costume,
            Slot.EquipType.Glove, Slot.EquipType.Boots, Slot.EquipType.Necklace, Slot.EquipType.Ring };
        for (int i = 0; i < 8; i++) cc.AllSlot.Add(NewSlot(slotNames[i], equip, (i % 2) * 90 - 45, 150 - (i / 2) * 90, types[i]));
        cc.temLock = Img("Lock", equip, 45, 150);
        cc.enhanceBtn = Simple("Enhance", m, 150, -250, SimpleLobyButton.ButtonType.Enhance).GetComponent<Image>();
        cc.enhanceTxt = Label(cc.enhanceBtn);
        cc.requireTxt = Txt("Require", m, 0, -210);
        cc.requireRes = Txt("Cost", m, 0, -240);
        cc.remainTxt = Txt("Remain", m, 0, -270);

        // The 5 skills: A (first two), B (next two) and the passive C.
        var skill = UI("Skill", s);
        cc.specSkillInfo = skill;
        for (int i = 0; i < 5; i++)
        {
            var g = UI("Skill" + (i + 1), skill.transform, 0, 200 - 100 * i);
            g.AddComponent<SkillParams>();
            var ls = g.AddComponent<LobySkillSlot>();
            ls.buttonType = i < 2 ? LobySkillSlot.ButtonType.First : i < 4 ? LobySkillSlot.ButtonType.Second : LobySkillSlot.ButtonType.Third;
            Hit<SimpleLobyButton>(g, 400, 90).buttonType = SimpleLobyButton.ButtonType.SkillSelect;
            ls.skillImg = Img("Icon", g.transform, -170);
            ls.selectFrame = Img("Frame", g.transform);
            ls.skillName = Txt("Name", g.transform, -50, 20);
            ls.skillComment = Txt("Comment", g.transform, -50, -20);
            ls.skillUpBtn = Simple("Up", g.transform, 170, 0, SimpleLobyButton.ButtonType.SkillUpgrade).GetComponent<Image>();
            ls.skillUpTxt = Label(ls.skillUpBtn);
            ls.skillGold = Txt("Cost", ls.skillUpBtn.transform, 0, -20);
            cc.AllSkill.Add(g);
        }
        return cc;
    }

    // The shop (TradeTask: child 0 the products, child 1 the craft panel) and its wallet header.
    static void BuildShop(GameObject panel, GameObject wallet, ItemManager im)
    {
        var tt = panel.AddComponent<TradeTask>();
        im.tradeTask = tt;
        var products = UI("Products", panel.transform, -150, 0).transform;
        var craftGo = UI("Craft", panel.transform, 150, 0);
        tt.restoreBtn = Btn("Restore", panel.transform, 0, -280, null).gameObject;
        Label(tt.restoreBtn.transform);

        // name, kind, item id, name text, amount, its handler (null: real money, the store's own button below)
        var shopList = new (string name, ProductParam.ProdType type, int id, int nid, int num, UnityAction buy)[]
        {
            ("Potion", ProductParam.ProdType.Default, 21, 9021, 100, tt.RunSlotA),
            ("Potion2", ProductParam.ProdType.Default, 22, 9022, 100, tt.RunSlotB),
            ("Potion3", ProductParam.ProdType.Default, 23, 9023, 100, tt.RunSlotC),
            ("AutoPlay", ProductParam.ProdType.Auto, 0, 4015, 1, tt.RunSlotD),
            ("NoAds", ProductParam.ProdType.Advertising, 0, 181, 1, null),
            ("Gold", ProductParam.ProdType.Gold, 1, 2001, 10000, tt.RunSlotF),
            ("Inventory", ProductParam.ProdType.Inventory, 0, 4014, 5, tt.RunSlotG),
            ("Seed", ProductParam.ProdType.Default, 62, 9062, 1, tt.RunSlotH),
            ("Stones", ProductParam.ProdType.Default, 61, 9061, 20, null),
            ("Boost", ProductParam.ProdType.Default, 31, 9031, 10, tt.RunSlotJ),
        };
        tt.prodSlots = new List<GameObject>();
        for (int i = 0; i < shopList.Length; i++)
        {
            var e = shopList[i];
            var b = Btn(e.name, products, 0, 250 - 55 * i, e.buy);
            var pr = b.gameObject.AddComponent<ProductParam>();
            pr.pType = e.type; pr.id = e.id; pr.nid = e.nid; pr.num = e.num;
            pr.prodSp = Img("Icon", b.transform, -80);
            pr.prodAmt = Txt("Amount", b.transform, 60);
            if (i == 0) pr.tagTxt = Txt("Tag", b.transform, -120, 20);
            tt.prodSlots.Add(b.gameObject);
        }
        // The store's buttons: the inspector points their events at BuyIAPResource (-1 for a failed purchase).
        foreach (var (name, index) in new[] { ("NoAds", 1), ("Stones", 2) })
        {
            var iap = products.Find(name).gameObject.AddComponent<IAPButton>();
            iap.productId = name;
            iap.onPurchaseComplete.AddListener(_ => tt.BuyIAPResource(index));
            iap.onPurchaseFailed.AddListener((_, __) => tt.BuyIAPResource(-1));
        }

        var ci = craftGo.AddComponent<CraftItem>();
        var c = craftGo.transform;
        ci.subjTxt = Txt("Subject", c, 0, 260);
        ci.windel = Txt("Wind", c, -120, 180); ci.fireel = Txt("Fire", c, -40, 180);
        ci.waterel = Txt("Water", c, 40, 180); ci.landel = Txt("Land", c, 120, 180);
        ci.feeText = Txt("Fee", c, 0, 130);
        var roll = Btn("Roll", c, -80, 60, ci.RecombineElement);
        ci.rcBtnImg = roll.GetComponent<Image>(); ci.rcBtnTxt = Label(roll);
        var make = Btn("Make", c, 80, 60, ci.RunCraftItem);
        ci.mBtnImg = make.GetComponent<Image>(); ci.mBtnTxt = Label(make);
        var result = UI("Result", c, 0, -120);
        result.AddComponent<ItemParams>();
        ci.craftResult = result;
        ci.resultTxt = Txt("Title", result.transform, 0, 80);
        ci.resultImg = Img("Icon", result.transform, 0, 30);
        ci.itemNameTxt = Txt("ItemName", result.transform, 0, -20);
        ci.resultMsgTxt = Txt("Message", result.transform, 0, -60);
        Simple("Close", result.transform, 120, 80, SimpleLobyButton.ButtonType.CraftInfoCancle);

        var w = wallet.transform;
        tt.gold = Txt("Gold", w, 0, 250); tt.sStone = Txt("Stone", w, 0, 220); tt.rSeed = Txt("Seed", w, 0, 190);
        tt.windEl = Txt("Wind", w, 0, 160); tt.fireEl = Txt("Fire", w, 0, 130); tt.waterEl = Txt("Water", w, 0, 100);
        tt.landEl = Txt("Land", w, 0, 70); tt.rZem = Txt("RedGem", w, 0, 40); tt.bZem = Txt("BlueGem", w, 0, 10);
        tt.hPortion = Txt("Potion", w, 0, -20); tt.portionImg = Img("PotionIcon", w, -60, -20);
    }

    // The client board (MissionControl): seven client cards, each with its tags (running, open, done),
    // and the chosen client's page with its buttons.
    static List<Button> BuildMissions(GameObject panel)
    {
        var mc = panel.AddComponent<MissionControl>();
        var p = panel.transform;
        var cards = new List<Button>();
        UnityAction[] shows = { mc.ShowClient1, mc.ShowClient2, mc.ShowClient3, mc.ShowClient4, mc.ShowClient5, mc.ShowClient6, mc.ShowClient7 };
        var clientsRoot = UI("Clients", p, -200, 0).transform;
        for (int i = 0; i < 7; i++)
        {
            var b = Btn("Client" + (i + 1), clientsRoot, 0, 240 - 80 * i, shows[i]);
            Img("Running", b.transform, 40, 20); Img("Open", b.transform, 40, 20); Img("Done", b.transform, 40, 20);
            mc.clients.Add(b.gameObject);
            cards.Add(b);
        }
        mc.unknownF = Art("npc_unknown");
        var sel = UI("Request", p, 150, -720);   // below the screen until a client is chosen
        mc.selectClient = sel;
        mc.selectActPos = new Vector3(150, 0, 0);
        var s = sel.transform;
        mc.sFace = Img("Face", s, -100, 200);
        mc.sName = Txt("Name", s, 50, 220);
        mc.sDetail = Txt("Detail", s, 0, 120);
        mc.sContent = Txt("Content", s, 0, 40);
        mc.sLocal = Txt("Region", s, 0, -40);
        GameObject Choice(string name, float x, UnityAction act) { var b = Btn(name, s, x, -200, act); Label(b); return b.gameObject; }
        mc.btnAccept = Choice("Accept", -80, mc.AcceptMissionGroup);
        mc.btnReject = Choice("Decline", 80, mc.InitSelectClient);
        mc.btnRunning = Choice("Running", -80, null);
        mc.btnCancle = Choice("Cancel", 80, mc.CancleMissionGroup);
        mc.btnReward = Choice("Claim", 0, mc.RewardMissionGroup);
        mc.rewardInfo = UI("Reward", s, 0, -120);
        Img("Icon", mc.rewardInfo.transform, -40); Img("Frame", mc.rewardInfo.transform, -40); Txt("Count", mc.rewardInfo.transform, 40);
        return cards;
    }

    // The item tip of the lobby inventory and equipment (TipPanel). It has no message box here (mTool), which keeps its
    // action button (sell, scrap, use: main game only) off in the lobby.
    static TipPanel BuildTip(Transform canvas, Inventory inv)
    {
        var tp = UI("Tip", canvas, 300, 0).AddComponent<TipPanel>();
        var t = tp.transform;
        tp.inven = inv;
        tp.img = Img("Icon", t, -80, 60);
        tp.itemName = Txt("Name", t, 40, 80);
        tp.itemType = Txt("Type", t, 40, 50);
        tp.level = Txt("Level", t, -80, 20);
        tp.itemSpec = Txt("Spec", t, 0, -20);
        tp.enchantBar = Img("Bar", t, 0, -70);
        tp.coverBar = Img("Cover", t, 0, -70);
        var act = Btn("Action", t, 0, -120, tp.DecompositionItem);
        tp.decompoBtn = act.GetComponent<Image>();
        tp.decompoTxt = Label(act);
        return tp;
    }
}
