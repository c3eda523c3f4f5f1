// The jobs in the lobby and their error paths, as the example builds it, with the rules they rest on:
// a confirm box answering its asker, the auto-play pass's 12 hours, array defaults.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobyTests : GameTest
{
    /// <summary>
    /// World x of the object at a scene path. The tests compare it with 640 to tell a panel in view
    /// from one moved aside.
    /// </summary>
    static float X(string path) => Commands.Find(path).transform.position.x;

    [Fact]
    public void ButtonsSwitchPanelsASwipePansTheMapAndTheBackKeyClosesTheMessageBox()
    {
        EnterLoby(("gold", 5000));
        Assert.Equal(640, X("Canvas/HomePanel"));
        // Each button brings its own panel to 640 and moves the home panel away. The shop panel,
        // shown first, is off again after the loop, so a newly shown panel replaces the previous
        // one.
        foreach (var (button, panel) in new[] { ("Trade", "ShopPanel"), ("Crew", "CrewPanel"), ("Mission", "MissionPanel") })
        {
            Play("tap Canvas/" + button, "wait 2");
            Assert.Equal(640, X("Canvas/" + panel));
            Assert.NotEqual(640, X("Canvas/HomePanel"));
        }
        Assert.NotEqual(640, X("Canvas/ShopPanel"));
        // Save returns to the home panel, where the zone popup for Green Meadow is open.
        Play("tap Canvas/Save", "wait 2");
        Assert.Equal(640, X("Canvas/HomePanel"));
        Assert.Equal("Green Meadow", TextOf("PortalPanel/Frame/Name"));
        Play("tap Canvas/Trade", "wait 2");   // a tap on the lobby's buttons puts the zone's popup away
        // Play returns the command's report. With the popup put away, its Play button can no
        // longer be tapped and reports being off the screen.
        Assert.StartsWith("off the screen", Play("tap PortalPanel/Frame/Play"));
        Play("tap Canvas/Save", "wait 2");

        float before = X("CameraTarget");
        // A drag from x 900 to x 300 moves the camera target more than 3 units toward larger x, so
        // the map pans opposite to the finger.
        Play("swipe 900 360 300 360", "wait 1");
        Assert.True(X("CameraTarget") > before + 3);

        Play("tap Canvas/Trade", "wait 2", "tap Products/Potion");
        Assert.StartsWith("Small potion x 100", Box);
        // Escape closes the confirm box as No would. The gold stays at 5000 because nothing was
        // bought.
        Play("key Escape");
        Assert.Null(Box);
        Assert.Equal(5000, Wallet("Gold"));
    }

    [Fact]
    public void CrewPicksLeaderAndPartyUpgradesAndChoosesSkillsAndEnhancesAWeapon()
    {
        // One crew member, 1001, at level 40, with 100 skill stones and 5 red gems, so every step
        // below can be paid for.
        EnterLoby(("selectedJob", new[] { 1001 }), ("level1001", 40), ("skillStone", 100), ("redZem", 5));
        Play("tap Canvas/Crew", "wait 2", "tap List/Crew1001/Expand", "wait 2", "tap Spec/SkillTab");
        Assert.StartsWith("1 Lv. ", TextOf("Skill/Skill1/Name"));
        // One skill level up costs 5 stones: 100 becomes 95.
        Play("tap Skill1/Up", "wait 1");
        Assert.StartsWith("2 Lv. ", TextOf("Skill/Skill1/Name"));
        Assert.Equal(95, Wallet("Stone"));
        Play("tap Skill/Skill4");
        // Only the tapped slot shows its selection frame; the frame of slot 3 is off.
        Assert.True(Commands.Find("Skill4/Frame").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.False(Commands.Find("Skill3/Frame").GetComponent<UnityEngine.UI.Image>().enabled);

        Play("tap Spec/MainTab", "tap Equip/Weapon1", "wait 1");
        // Enhancing costs one red gem: 5 becomes 4.
        Assert.Equal("Red gems: 1", TextOf("Main/Cost"));
        Play("tap Main/Enhance", "wait 1");
        Assert.Contains(TextOf("Tip/Level"), new[] { "+2", "+3" });   // 4 exp reach +2; the bonus roll jumps a tier
        Assert.Equal("Remaining: 9", TextOf("Main/Remain"));
        Assert.Equal(4, Wallet("RedGem"));

        // Crew 1002 joins, then leads (the old leader stays in the party); crew 1003 joins. The list has scrolled 1001 off the screen.
        Play("tap Spec/Close", "wait 1", "tap List/Crew1002", "tap List/Crew1002/Expand", "wait 2", "tap Main/Lead", "wait 1", "tap Spec/Close", "wait 1",
            "tap List/Crew1003");
        // The leader comes first in the party. 1002 takes the lead, the old leader 1001 moves to
        // second, and 1003 is added at the end.
        Assert.Equal(new[] { 1002, 1001, 1003 }, DataManager.instance.selectedJob);
        Assert.True(Shown("Crew1002/Leader") && Shown("Crew1003/Member") && !Shown("Crew1001/Leader"));
    }

    // A skill slot locked for one crew (slot 2 opens at level 30) and open for the next one shown can be chosen there.
    [Fact]
    public void ASkillSlotLockedForOneCrewCanBeChosenForTheNextWhereItIsOpen()
    {
        // Only crew 1002 is saved at level 30. Opening the skill tab for 1001 first leaves slot 2
        // locked there, and the test checks that this lock does not stop slot 2 being chosen for
        // 1002.
        EnterLoby(("level1002", 30));
        Play("tap Canvas/Crew", "wait 2", "tap List/Crew1001/Expand", "wait 2", "tap Spec/SkillTab", "tap Spec/Close", "wait 1",
            "tap List/Crew1002/Expand", "wait 2", "tap Spec/SkillTab", "tap Skill/Skill2");
        Assert.True(Commands.Find("Skill2/Frame").GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.False(Commands.Find("Skill1/Frame").GetComponent<UnityEngine.UI.Image>().enabled);
    }

    [Fact]
    public void AConfirmBoxAnswersItsAskerNoBuysNothingYesPaysInGoldOrStones()
    {
        EnterLoby(("gold", 5000), ("skillStone", 100));
        Play("tap Canvas/Trade", "wait 2", "tap Products/Potion");
        // The box text carries the product, its price and the question on separate lines.
        Assert.Equal("Small potion x 100\n200 Gold\nBuy it?", Box);
        Play("tap MsgBox/Box/No");
        Assert.Null(Box);
        // No leaves gold and potions as they were. 100 potions is the count the lobby shows with
        // no saved value.
        Assert.Equal((5000, 100), (Wallet("Gold"), Wallet("Potion")));

        Play("tap Products/Potion", "tap MsgBox/Box/Yes");
        Assert.Equal("Got 100 Small potion", Box);
        // 200 gold for 100 potions: gold 5000 goes to 4800, potions 100 go to 200.
        Assert.Equal((4800, 200), (Wallet("Gold"), Wallet("Potion")));
        // The first Yes dismisses the "Got" box. Gold is then bought with stones: 4800 + 10000 =
        // 14800 gold, and 100 - 5 = 95 stones.
        Play("tap MsgBox/Box/Yes", "tap Products/Gold", "tap MsgBox/Box/Yes");
        Assert.Equal("Got 10000 Gold", Box);
        Assert.Equal((14800, 95), (Wallet("Gold"), Wallet("Stone")));
    }

    [Fact]
    public void ShopRefusalsGiveTheirMessageAndTakeNothing()
    {
        // 1000 gold, no stones, potions at the cap and ten slots (the first upgrade) each holding an item.
        PlayerPrefsX.SetIntArray("inventorySlots", new[] { 19, 19, 19, 19, 19, 19, 19, 19, 19, 19 });
        PlayerPrefsX.SetIntArray("inventoryNums", new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
        EnterLoby(("gold", 1000), ("skillStone", 0), ("healPortion", 950));
        Play("tap Canvas/Trade", "wait 2");
        // Each product fails on its own rule. Potion3 costs more than 1000 gold, Potion is refused
        // at the 950 cap, Gold needs stones, and Boost needs a free slot.
        foreach (var (product, message) in new[] { ("Potion3", "Not enough gold."), ("Potion", "You cannot carry more potions."),
            ("Gold", "Not enough skill stones."), ("Boost", "Inventory is full.") })
        {
            Play("tap Products/" + product, "tap MsgBox/Box/Yes");
            Assert.Equal(message, Box);
            // A refusal leaves gold, stones and potions all unchanged.
            Assert.Equal((1000, 0, 950), (Wallet("Gold"), Wallet("Stone"), Wallet("Potion")));
            // Dismisses the refusal before the next product is tapped.
            Play("tap MsgBox/Box/Yes");
        }
        // The refused purchases put no item 31 into the inventory.
        Assert.DoesNotContain(31, ItemManager.instance.inventorySlots);
    }

    [Fact]
    public void TheStoresButtonsAnswerUnpaidAndOnlyAPaidPurchaseGivesItsStones()
    {
        EnterLoby(("skillStone", 3));
        Play("tap Canvas/Trade", "wait 2", "tap Products/NoAds");
        Assert.Equal("This product is not available.", Box);
        // Index 1 of buyOptions stays false while that product cannot be had.
        Assert.False(ItemDataManager.instance.buyOptions[1]);
        Assert.Equal(3, Wallet("Stone"));
        Play("tap MsgBox/Box/Yes");
        // Marks the Stones product as paid in the test store. Only then does the tap add 20
        // stones: 3 becomes 23.
        UnityEngine.Purchasing.Store.SetPaid("Stones");
        Play("tap Products/Stones");
        Assert.Equal(23, Wallet("Stone"));
    }

    [Fact]
    public void TheAutoPlayPassRunsTwelveHoursFromItsPurchase()
    {
        EnterLoby(("gold", 5000));
        Play("tap Canvas/Trade", "wait 2");
        Assert.Equal("+ 12 hours", TextOf("Products/AutoPlay/Amount"));
        Play("tap Products/AutoPlay", "tap MsgBox/Box/Yes");
        // 12 hours is shown as 720 minutes left.
        Assert.Equal("720min left", TextOf("Products/AutoPlay/Amount"));

        // Back 11 hours (and half a minute) later, then one hour after that: the saved purchase time is what moves.
        PlayerPrefs.SetInt("buyAutoTime", PlayerPrefs.GetInt("buyAutoTime") - (11 * 3600 + 30));
        // Re-entering the lobby makes it read the changed purchase time.
        EnterLoby();
        Play("tap Canvas/Trade", "wait 2");
        Assert.Equal("59min left", TextOf("Products/AutoPlay/Amount"));
        // One more hour back puts the purchase 12 h 0 m 30 s ago, past its end.
        PlayerPrefs.SetInt("buyAutoTime", PlayerPrefs.GetInt("buyAutoTime") - 3600);
        EnterLoby();
        Play("tap Canvas/Trade", "wait 2");
        Assert.Equal("+ 12 hours", TextOf("Products/AutoPlay/Amount"));
        // Once the pass has run out, buyOptions index 0 is false again and the product offers a
        // fresh 12 hours.
        Assert.False(ItemDataManager.instance.buyOptions[0]);
    }

    [Fact]
    public void CraftRollsCostsFor100GoldThenMakesAnItemIntoTheInventory()
    {
        EnterLoby(("gold", 5000), ("windElement", 50), ("fireElement", 50), ("waterElement", 50), ("landElement", 50));
        // Rolling the costs takes 100 gold: 5000 becomes 4900.
        Play("tap Canvas/Trade", "wait 2", "tap Craft/Roll");
        Assert.Equal(4900, Wallet("Gold"));
        string[] elements = { "Wind", "Fire", "Water", "Land" };
        // The rolled element costs and gold fee are read from the panel, so the later checks hold
        // for any roll.
        var cost = Array.ConvertAll(elements, e => int.Parse(TextOf("Craft/" + e)));
        int fee = int.Parse(TextOf("Craft/Fee"));

        Play("tap Craft/Make", "wait 1");
        Assert.Contains(TextOf("Result/Title"), new[] { "Craft success", "Great success!" });
        // Making takes the fee, and each element drops from 50 by its shown cost.
        Assert.Equal(4900 - fee, Wallet("Gold"));
        for (int i = 0; i < 4; i++) Assert.Equal(50 - cost[i], Wallet(elements[i]));
        // The made item's id is read from the result icon's sprite name, which is "iconItem_"
        // followed by the id.
        int made = int.Parse(Commands.Find("Result/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name.Substring("iconItem_".Length));
        Assert.Contains(made, ItemManager.instance.inventorySlots);
        Assert.StartsWith(ItemName(made), TextOf("Result/ItemName"));
    }

    // An item's English name by the item and text tables as shipped; a craftable one (type ending in 1) with its tier's word.
    static string ItemName(int id)
    {
        // Finds the first row of a shipped CSV table whose first field is the key, and splits it
        // into fields. First throws if no row matches.
        string[] Row(string table, int key) => Resources.Load<TextAsset>("tables/" + table).text.Split('\n').First(l => l.StartsWith(key + ",")).Split(',');
        var item = Row("item_table", id);
        // Field 1 of an item row is the key of its name in the text table.
        string name = Row("localText_table", int.Parse(item[1]))[1];
        // Field 3 is the item's type. Where it ends in 1, the tier word is text 128 plus field 16,
        // put before the name.
        return item[3].EndsWith("1") ? Row("localText_table", 128 + int.Parse(item[16]))[1] + " " + name : name;
    }

    [Fact]
    public void CraftWithTooFewElementsSaysSoAndTakesOnlyTheRoll()
    {
        EnterLoby(("gold", 5000));
        var inventory = ItemManager.instance.inventorySlots;
        // No elements are saved, so Make fails after the roll has already been paid.
        Play("tap Canvas/Trade", "wait 2", "tap Craft/Roll", "tap Craft/Make");
        Assert.Equal("Not enough elements.", TextOf("Result/Message"));
        Assert.Equal(4900, Wallet("Gold"));
        // The inventory is unchanged, and only the 100 gold for the roll is gone.
        Assert.Equal(inventory, ItemManager.instance.inventorySlots);
    }

    [Fact]
    public void AClientRowWithABlankRegionOrFaceShowsNoneAndNotThePreviousRows()
    {
        // The mission table with the village chief's first row without its region, the blacksmith's without its face.
        string table = System.IO.File.ReadAllText(System.IO.Path.Combine(Host.ResourcesRoot, "tables/mission_table.csv"))
            .Replace("3001,9610,11001,10,1,300,251,9701,9801,npcCard_0,801", "3001,9610,11001,10,1,300,251,9701,9801,npcCard_0,")
            .Replace("3011,9613,11004,10,1,300,252,9702,9802,npcCard_1,", "3011,9613,11004,10,1,300,252,9702,9802,,");
        PlayerPrefs.SetInt("checkDay", Today);
        PlayerPrefsX.SetIntArray("crews", new[] { 1001, 1002, 1003 });
        // Sets up the game by hand instead of through EnterLoby, so the edited table can be
        // registered before the first scene loads and reads it.
        Boot.Setup();
        Host.RegisterAsset("tables/mission_table", new TextAsset(table));
        UnityEngine.SceneManagement.SceneManager.LoadScene(Boot.FirstScene);
        Host.Frame();
        Assert.True(WaitUntil(() => TextOf("Canvas/TouchText") == "Touch to Start."));
        Play("tap Canvas/TouchText", "wait 2", "tap Canvas/Mission", "wait 2", "tap Clients/Client1");
        Assert.Equal("Village Chief", TextOf("Request/Name"));
        Assert.Equal("", TextOf("Request/Region"));
        // The chief keeps his own face; only his region is blank.
        Assert.Equal("npcCard_0", Commands.Find("Request/Face").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Play("tap Clients/Client2");
        Assert.Equal("Blacksmith", TextOf("Request/Name"));
        // A blank face gives no sprite at all rather than the chief's face left over from the
        // previous row.
        Assert.Null(Commands.Find("Request/Face").GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void ClientsCanBeAcceptedCancelledAndAFinishedOneClaimedForItsReward()
    {
        // The village chief's two missions were done in a zone: the client waits for the claim.
        PlayerPrefsX.SetIntArray("rClients", new[] { 251 });
        PlayerPrefsX.SetIntArray("rClients2", new[] { 3002 });
        PlayerPrefsX.SetIntArray("clrMission", new[] { 3001, 3002 });
        EnterLoby(("gold", 100));
        // The request page's starting local position, kept to check that Cancel puts the page back
        // there.
        var home = Commands.Find("Request").transform.localPosition;
        Play("tap Canvas/Mission", "wait 2", "tap Clients/Client1");
        Assert.Equal("Village Chief", TextOf("Request/Name"));
        Assert.Equal("x 3000", TextOf("Reward/Count"));
        Play("tap Request/Claim");
        Assert.Equal("Got 3000 Gold", Box);
        // The reward adds to the saved gold: 100 + 3000 = 3100.
        Assert.Equal(3100, Wallet("Gold"));

        Play("tap MsgBox/Box/Yes", "tap Clients/Client1");
        // After the claim, the first client slot shows the next client, the blacksmith.
        Assert.Equal("Blacksmith", TextOf("Request/Name"));
        Play("tap Request/Accept");
        Assert.True(Shown("Request/Running") && Shown("Request/Cancel") && !Shown("Request/Accept"));
        // Accepting adds the client's mission 3011 to the running missions; Cancel removes it
        // again.
        Assert.Contains(3011, MissionManager.instance.curMission);
        Play("tap Request/Cancel");
        Assert.Equal(home, Commands.Find("Request").transform.localPosition);   // the client's page goes back below the screen
        Play("tap Clients/Client1");
        Assert.True(Shown("Request/Accept"));
        Assert.DoesNotContain(3011, MissionManager.instance.curMission);
    }

    [Fact]
    public void AnOpenZoneEntersMainWithItsSceneWhileAClosedZoneGoesNowhere()
    {
        EnterLoby();
        // A zone next to an open one can be seen, but its play button refuses it.
        Play("tap Zone1004/Portal", "wait 1");
        Assert.Equal(("Whispering Forest", "Open"), (TextOf("PortalPanel/Frame/Name"), TextOf("Play/Text")));
        Play("tap PortalPanel/Frame/Play", "wait 2");
        // The refusal is only logged. The scene stays the lobby and the fade's alpha stays 0, so
        // no scene change began.
        Assert.True(Logged("reject zone move"));
        Assert.Equal("Loby", Scene);
        Assert.Equal(0, Commands.Find("Canvas/Fade").GetComponent<UnityEngine.UI.Image>().color.a);
        Play("tap Zone2002/Portal", "wait 1");
        Assert.Equal("Not found yet", TextOf("PortalPanel/Frame/Unknown"));

        Play("tap Zone801/Portal", "wait 1");
        Assert.Equal(("Green Meadow", "Lv. 1~5", "Enter"), (TextOf("PortalPanel/Frame/Name"), TextOf("PortalPanel/Frame/Level"), TextOf("Play/Text")));
        Play("tap PortalPanel/Frame/Play");
        // An open zone's Enter loads its zone, waited for up to 15 s.
        Assert.True(WaitUntil(() => InZone(801), 15));
    }

    [Fact]
    public void AFirstVisitWalksTheTutorialStepsOnTheDefaultsOfNeverSavedKeys()
    {
        Start();
        PlayThroughPrologue();

        // Never-saved arrays read as the game's defaults: no buy options yet, no party chosen, only zone 801 open.
        Assert.True(WaitUntil(() => Shown("Focus/TextBox/Text"), 15));
        // Before anything is saved, both store products show their unbought labels and 1001 leads,
        // which these defaults imply.
        Assert.Equal("+ 12 hours", TextOf("Products/AutoPlay/Amount"));
        Assert.Equal("Remove ads", TextOf("Products/NoAds/Amount"));
        Assert.True(Shown("Crew1001/Leader"));
        Assert.Equal("Let me show you around. Follow the pointer.", Box);
        Assert.Equal("Tap Mission to see the requests.", TextOf("Focus/TextBox/Text"));

        // Off the pointer nothing reacts; on it, each step leads to the next.
        Play("tap Canvas/Trade", "wait 2");
        // A tap on Trade while the pointer is elsewhere does not bring the shop in.
        Assert.NotEqual(640, X("Canvas/ShopPanel"));
        foreach (var (input, next) in new[] {
            ("tap Canvas/Mission", "Tap the first client."), ("tap Clients/Client1", "Accept the request."),
            ("tap Request/Accept", "Now tap the second client."), ("tap Clients/Client2", "Accept this one too."),
            ("tap Request/Accept", "Open the Crew panel."), ("tap Canvas/Crew", "Choose the Archer."),
            ("tap List/Crew1002", "Now choose the Mage."), ("tap List/Crew1003", "Tap the portal to head out."),
            ("tap Zone801/Portal", "Pick a zone and enter. Good luck!") })
        {
            // Each tapped target moves the guide on to its next line of text.
            Play(input, "wait 3");
            Assert.Equal(next, TextOf("Focus/TextBox/Text"));
        }
        Assert.Equal("Enter", TextOf("Play/Text"));
        // The guided taps chose 1002 and then 1003, after the leader 1001.
        Assert.Equal(new[] { 1001, 1002, 1003 }, DataManager.instance.selectedJob);
        Play("tap PortalPanel/Frame/Play");
        Assert.True(WaitUntil(() => Scene == "main", 15));
        // Entering a zone after the tutorial clears the first-lobby flag.
        Assert.False(ConfigManager.instance.isFirstLoby);
    }
}
