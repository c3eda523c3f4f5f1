// The inventory with its item tip and equipment panel, and the zone missions, played by typed
// input in "main" and the lobby as the example builds them; then the rules they rest on (stacks and the full inventory,
// enhance tiers, a mission's count and its payout) and their refusals.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : GameTest
{
    // Inventory slot k of the 2 x 5 grid (one upgrade) and what the screen shows.
    static string S(int k) => "Inventory/slot_" + k / 2 + "_" + k % 2;
    static string Icon(string path) => Commands.Find(path + "/Icon").GetComponent<Image>().sprite?.name;
    static int[] Saved(string key) => PlayerPrefsX.GetIntArray(key);
    static GameObject Player => GameObject.FindWithTag("Player");

    // The mission button's alpha over a second: it blinks while a reward waits.
    static bool Blinking()
    {
        var img = Commands.Find("MissionButton").GetComponent<Image>();
        bool faded = false;
        for (int i = 0; i < 30; i++) { Host.Frame(); faded |= img.color.a < 0.9f; }
        return faded;
    }

    [Fact]
    public void TheInventoryShowsItsStacksAndADragEquipsSwapsUnequipsMergesOrIsRefused()
    {
        // A level 5 leader saved at 1 HP comes back at a quarter and drinks from the potion counter.
        SaveInventory((19, 1), (1402, 8), (41, 90), (0, 0), (802, 8), (41, 20), (1401, 6));
        EnterZone(801, ("level1001", 5), ("curExp1001", 1), ("playerCurHp1001", 1));
        var leader = Player.GetComponent<PlayerParams>();
        Assert.True(WaitUntil(() => leader.curHp > leader.maxHp / 2, 5));
        Assert.True(Wallet("Potion") < 100);

        var inventory = Commands.Find("Canvas/BottomBar/Inventory").transform;
        float shut = inventory.position.x;
        Play("tap InvenButton", "wait 1");
        Assert.True(inventory.position.x < shut - 300);
        Assert.Equal(10, inventory.childCount);
        Assert.Equal(("iconItem_41", "90", "20"), (Icon(S(2)), TextOf(S(2) + "/Count"), TextOf(S(5) + "/Count")));

        // The leader (a guardian) takes the tier 2 mace for his tier 1, whose stats the panel shows.
        Play("tap PartyPanel/Leader", "wait 1");
        string attack = TextOf("EquipPanel/Attack");
        Play("drag " + S(4) + " to EquipPanel/Weapon1", "wait 1");
        Assert.Equal(("iconItem_802", "iconItem_801"), (Icon("EquipPanel/Weapon1"), Icon(S(4))));
        Assert.NotEqual(attack, TextOf("EquipPanel/Attack"));
        Assert.Equal((802, 801), (Saved("EquipmentID1001")[0], Saved("inventorySlots")[4]));

        // A bow is no guardian's weapon: refused with its message, nothing moves.
        Play("drag " + S(6) + " to EquipPanel/Weapon1", "wait 1");
        Assert.Equal("This crew member cannot equip that.", Message);
        Assert.Equal(("iconItem_802", "iconItem_1401"), (Icon("EquipPanel/Weapon1"), Icon(S(6))));

        // Unequip the armour into an empty slot; 20 fangs onto 90 fill that stack to 99 and keep 11.
        Play("drag EquipPanel/Costume to " + S(3), "wait 1", "drag " + S(5) + " to " + S(2), "wait 1");
        Assert.Equal(("slot_default", "iconItem_3401"), (Icon("EquipPanel/Costume"), Icon(S(3))));
        Assert.Equal(("99", "11"), (TextOf(S(2) + "/Count"), TextOf(S(5) + "/Count")));

        // The archer (companion A) swaps her bow for the tier 2 one.
        Play("tap PartyPanel/TabA", "wait 1", "drag " + S(1) + " to EquipPanel/Weapon1", "wait 1");
        Assert.Equal("iconItem_1402", Icon("EquipPanel/Weapon1"));

        // All of it is saved.
        Assert.Equal(new[] { 802, 3001, 0, 0, 0, 0, 0, 0 }, Saved("EquipmentID1001"));
        Assert.Equal(1402, Saved("EquipmentID1002")[0]);
        Assert.Equal(new[] { 19, 1401, 41, 3401, 801, 41, 1401, 0, 0, 0 }, Saved("inventorySlots"));
        Assert.Equal(new[] { 99, 11 }, new[] { Saved("inventoryNums")[2], Saved("inventoryNums")[5] });
        Assert.Empty(Host.Errors);
    }

    // A leader arriving with no saved equipment (emptied after the lobby saved it): the equipment panel gives each slot
    // the default of its own kind.
    [Fact]
    public void AMemberWithNoSavedEquipmentGetsEachDefaultInItsOwnSlot()
    {
        EnterLoby();
        PlayerPrefsX.SetIntArray("EquipmentID1001", new int[0]);
        ToZone(801);
        Play("tap PartyPanel/Leader", "wait 1");
        Assert.Equal(("iconItem_4001", "iconItem_3701"), (Icon("EquipPanel/Boots"), Icon("EquipPanel/Glove")));
    }

    [Fact]
    public void GearTakenOffInTheFieldTakesItsBonusesAndLeavesAWoundedLeadersHp()
    {
        // The guardian in plate with a CON roll (19: CON + 3), gloves (slot 4: hit +5) and boots (slot 5: speed +2), no potions.
        SaveInventory();
        EnterZone(801, ("level1001", 5), ("curExp1001", 1), ("healPortion", 0),
            ("EquipmentID1001", new[] { 801, 3001, 0, 3401, 3701, 4001, 0, 0 }), ("EquipmentExps1001", new int[8]),
            ("EquipmentCaps1001", new[] { 10, 10, 0, 10, 10, 10, 0, 0 }), ("EquipmentStats1001", new[] { 0, 0, 0, 19, 0, 0, 0, 0 }));
        var leader = Player.GetComponent<PlayerParams>();
        Play("tap InvenButton", "wait 1", "tap PartyPanel/Leader", "wait 1");
        int con = leader.sttCON;
        float speed = leader.moveSpeed;
        Assert.Equal(0.01, B.Get<float>(leader, "itemHit"), 4);
        // Down to 5 HP from a fight, the leader takes off all three.
        leader.playerCurHp = leader.curHp = 5;
        Play("drag EquipPanel/Costume to " + S(0), "drag EquipPanel/Boots to " + S(1), "drag EquipPanel/Glove to " + S(2), "wait 0.5");
        Assert.Equal(new[] { 3401, 4001, 3701 }, Saved("inventorySlots").Take(3));
        Assert.Equal(con - 3, leader.sttCON);
        Assert.Equal(0f, B.Get<float>(leader, "itemHit"));
        Assert.Equal(speed / 1.02f, leader.moveSpeed, 3);
        Assert.Equal(5, leader.curHp);
    }

    [Fact]
    public void AnItemTipShowsItsStatsAndItsActionScrapsSellsUsesOrOpensThenTheStoneTakesThePartyHome()
    {
        SaveInventory((41, 3), (3402, 8), (31, 2), (91, 1), (19, 1));
        EnterZone(801, ("gold", 1000));
        Play("tap InvenButton", "wait 1", "tap " + S(1));
        Assert.Equal(("Common Plate armor", "(Heavy armor)", "Scrap"), (TextOf("Tip/Name"), TextOf("Tip/Type"), TextOf("Tip/Action/Text")));
        Assert.StartsWith("Defense: 12\nHP: 80\n", TextOf("Tip/Spec"));

        // Scrap asks first and pays the item's tier (2) in red or blue gems, half more on a lucky roll.
        Play("tap Tip/Action");
        Assert.Equal("Scrap it for gems?", Box);
        Play("tap MsgBox/Box/Yes", "wait 1");
        Assert.Contains(Wallet("RedGem") + Wallet("BlueGem"), new[] { 2, 3 });
        Assert.Equal("slotEmpty", Icon(S(1)));

        // Selling asks too: no keeps the fangs, yes pays price (5) times the stack.
        Play("tap " + S(0), "tap Tip/Action");
        Assert.Equal("Sell it for gold?", Box);
        Play("tap MsgBox/Box/No");
        Assert.Equal((1000, 41), (Wallet("Gold"), Saved("inventorySlots")[0]));
        Play("tap " + S(0), "tap Tip/Action", "tap MsgBox/Box/Yes", "wait 1");
        Assert.Equal(("Got 15 Gold", 1015, 0), (Message, Wallet("Gold"), Saved("inventorySlots")[0]));

        // A boost starts at once: its icon, 30 minutes on the clock, one of the two used.
        Play("tap " + S(2), "tap Tip/Action", "wait 1");
        Assert.Null(Box);
        Assert.True(Commands.Find("Boosts/Exp").GetComponent<Image>().enabled);
        Assert.Equal((1800, 1, 1.5f), (Saved("boostTimer")[0], Saved("inventoryNums")[2], Player.GetComponent<PlayerParams>().boostExp));

        // The random box opens into something else.
        Play("tap " + S(3), "tap Tip/Action", "wait 1");
        Assert.StartsWith("Got ", Message);
        Assert.DoesNotContain(91, Saved("inventorySlots"));

        // The return stone: the leader casts, then the lobby, where the saved inventory is read back.
        var saved = Saved("inventorySlots");
        int boosts = Saved("inventoryNums")[2];
        Play("tap " + S(4));
        Assert.Equal(("Return stone", "Return"), (TextOf("Tip/Name"), TextOf("Tip/Action/Text")));
        Play("tap Tip/Action", "wait 1");
        Assert.True(Commands.Find("Player/center/CastBar").GetComponent<Image>().enabled);
        Assert.True(WaitUntil(() => Scene == "Loby", 15));
        Assert.Equal(saved, ItemManager.instance.inventorySlots);
        Assert.Equal((1015, boosts, 19), (ItemManager.instance.gold, ItemManager.instance.inventoryNums[2], saved[4]));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ALostCrewMemberComesBackOnceAsABoxWhoseCardAwakensHim()
    {
        // The lancer's client (255) was claimed long ago, yet the lancer is not in the crew.
        SaveInventory((19, 1));
        EnterZone(801, ("clrMission", new[] { 3031, 3032, 255 }));
        Play("wait 2", "tap InvenButton", "wait 1");
        Assert.Equal(new[] { 19, 4505 }, Saved("inventorySlots").Take(2));
        Assert.Equal("1005", Icon(S(1)));
        Play("tap " + S(1));
        Assert.Equal(("Lancer Crew card", "Use"), (TextOf("Tip/Name"), TextOf("Tip/Action/Text")));
        Play("tap Tip/Action", "wait 1");
        Assert.Null(Box);
        Assert.Equal("Lancer joined the crew!", Message);
        Assert.Contains(1005, Saved("crews"));
        Assert.Equal(0, Saved("inventorySlots")[1]);

        // Back in the zone no second box comes.
        Play("tap OptionButton", "wait 1", "tap OptionPanel/Lobby");
        Assert.True(WaitUntil(() => Scene == "Loby", 15));
        Play("wait 2");   // the lobby's panels settle
        ToZone(801);
        Play("wait 3");
        Assert.DoesNotContain(4505, Saved("inventorySlots"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void KillsAndGottenItemsAdvanceMissionsTheButtonBlinksWhileOneIsDoneAndClaimsPay()
    {
        // One rabbit left for the village chief's last work (3002 is done); the Burning Canyon was opened
        // (1202, a random box); one random box was got before (2001 wants two).
        SaveInventory((19, 1));
        EnterZone(801, ("level1001", 25), ("level1002", 25), ("level1003", 25),
            ("curMission", new[] { 3001, 1202 }), ("mAmount", new[] { 1, 0 }), ("mContent", new[] { 11001, 1006 }),
            ("mReady", new[] { 3001, 1202 }), ("clrMission", new[] { 3002 }), ("getItems", new[] { 91 }), ("getItemNums", new[] { 1 }));
        Play("tap MissionButton", "wait 1");
        Assert.Equal(("Hunt 10 rabbits (9/10)", "Open the Burning Canyon (Complete)"), (TextOf("Missions/Mission1/Text"), TextOf("Missions/Mission2/Text")));
        Assert.True(Blinking());

        // Claiming the box counts it for 2001, whose reward is claimed next: 30 land elements.
        Play("tap Missions/Mission2", "wait 1");
        Assert.Equal("Got 1 Random box", Message);
        Assert.Equal(91, Saved("inventorySlots")[1]);
        Assert.Equal("Get 2 random boxes (Complete)", TextOf("Missions/Mission2/Text"));
        Play("tap Missions/Mission2", "wait 1");
        Assert.Equal(("Got 30 Land element", 30), (Message, Wallet("Land")));
        Assert.False(Blinking());

        // Out of the gate's peace the party plays by itself (the auto button) until it has killed two rabbits: the first
        // finishes the work (the button blinks), the second counts no further.
        Play("tap MissionButton", "wait 1", "touch 24 0 136", "wait 3", "tap AutoButton");
        var alive = new Dictionary<MonsterParams, bool>();
        int rabbits = 0;
        Assert.True(WaitUntil(() =>
        {
            foreach (var m in UnityEngine.Object.FindObjectsOfType<MonsterParams>().Where(m => m.index == 11001))
            {
                if (alive.TryGetValue(m, out bool was) && was && m.isDead) rabbits++;
                alive[m] = !m.isDead;
            }
            return rabbits >= 2;
        }, 120), rabbits + " rabbits killed");
        Play("tap AutoButton");
        Play("wait 4");
        Assert.True(Blinking());
        Assert.Equal(0, Saved("mAmount")[0]);
        Play("tap MissionButton", "wait 1");
        Assert.Equal("Hunt 10 rabbits (Complete)", TextOf("Missions/Mission1/Text"));

        // Its gold is paid (beside what the kills dropped), the chief's request is complete (the banner shows once
        // the list closes).
        int gold = Wallet("Gold");
        Play("tap Missions/Mission1");
        Assert.Equal(("Got 300 Gold", gold + 300), (Message, Wallet("Gold")));
        Assert.Equal("No missions yet.", TextOf("Missions/Mission2/Text"));
        Assert.False(Blinking());
        Play("tap MissionButton", "wait 1");
        Assert.Equal(560, Commands.Find("ClientDone").transform.position.y, 1);
        Assert.Equal(new[] { 251 }, Saved("rClients"));
        Assert.Equal(new[] { 3002, 1202, 2001, 3001 }, Saved("clrMission"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StacksTakeOnlyWhatFitsAndAFullInventoryRefusesAPickUpAndAMissionItem()
    {
        // Ten slots: fangs at 98 of 99, then nine pieces of gear; a box is waiting for the Burning Canyon.
        SaveInventory((41, 98), (801, 6), (801, 6), (801, 6), (801, 6), (801, 6), (801, 6), (801, 6), (801, 6), (801, 6));
        EnterZone(801, ("curMission", new[] { 1202 }), ("mAmount", new[] { 0 }), ("mContent", new[] { 1006 }), ("mReady", new[] { 1202 }));
        ItemManager.instance.AddBoxItem(41);
        Assert.Equal(("Got 1 Monster fang", 99), (Message, Saved("inventoryNums")[0]));
        foreach (int id in new[] { 41, 801 })
        {
            ItemManager.instance.AddBoxItem(id);
            Assert.Equal("Inventory is full.", Message);
        }
        Assert.Equal((41, 99), (Saved("inventorySlots")[0], Saved("inventoryNums")[0]));

        Play("tap MissionButton", "wait 1", "tap Missions/Mission1", "wait 1");
        Assert.Equal("Inventory is full.", Message);
        Assert.Equal("Open the Burning Canyon (Complete)", TextOf("Missions/Mission1/Text"));
        Assert.Contains(1202, MissionManager.instance.mReady);
        Assert.Empty(Host.Errors);
    }

    // The guardian's mace saved at the given exp with one point of capacity left and 10 red gems, its tip open in the
    // crew panel.
    void OpenTheGuardiansMace(int exp)
    {
        SaveInventory();
        EnterLoby(("redZem", 10),
            ("EquipmentID1001", new[] { 801, 3001, 0, 3401, 0, 0, 0, 0 }), ("EquipmentExps1001", new[] { exp, 0, 0, 0, 0, 0, 0, 0 }),
            ("EquipmentCaps1001", new[] { 1, 10, 0, 10, 0, 0, 0, 0 }), ("EquipmentStats1001", new int[8]));
        Play("tap Canvas/Crew", "wait 2", "tap List/Crew1001/Expand", "wait 2", "tap Spec/MainTab", "tap Equip/Weapon1", "wait 1");
    }

    [Fact]
    public void EnhanceAddsFourExpAPointOfCapacityAndTheTierRisesAtItsThresholdThenNoCapacityStopsIt()
    {
        // The guardian's mace at 12 exp (tier 2 runs from 4 to 16) with one point of capacity left.
        OpenTheGuardiansMace(12);
        Assert.Equal(("+2", "Red gems: 2", "Remaining: 1"), (TextOf("Tip/Level"), TextOf("Main/Cost"), TextOf("Main/Remain")));

        // Tier 1 x level 2 red gems; 16 exp reaches tier 3, or the lucky roll jumps to the next threshold (40, tier 4).
        Play("tap Main/Enhance", "wait 1");
        int exp = Saved("EquipmentExps1001")[0];
        Assert.Equal(exp == 16 ? "+3" : "+4", TextOf("Tip/Level"));
        Assert.Contains(exp, new[] { 16, 40 });
        Assert.Equal((8, 0), (Wallet("RedGem"), Saved("EquipmentCaps1001")[0]));

        Play("wait 2", "tap Main/Enhance", "wait 1");
        Assert.Equal("This item cannot be enhanced.", Box);
        Assert.Equal((8, exp), (Wallet("RedGem"), Saved("EquipmentExps1001")[0]));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnItemSavedPastTheLastThresholdLoadsAtMaxAndTakesNoMoreEnhance()
    {
        // Tier 10 runs from 660 exp; its lucky roll jumps to the next threshold, 880, and that is saved.
        OpenTheGuardiansMace(880);
        Assert.Equal(("Max", "Max"), (TextOf("Tip/Level"), TextOf("Equip/Weapon1/Level")));
        Play("tap Main/Enhance", "wait 1");
        Assert.Equal((880, 1), (Saved("EquipmentExps1001")[0], Saved("EquipmentCaps1001")[0]));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ACrewRewardAddsTheCrewOrTenStonesWhenAlreadyThere()
    {
        // The priestess's and the lancer's works are done; the lancer is already in the crew.
        SaveInventory();
        EnterLoby(("crews", new[] { 1001, 1002, 1003, 1005 }),
            ("rClients", new[] { 253, 255 }), ("rClients2", new[] { 3022, 3032 }), ("clrMission", new[] { 3021, 3022, 3031, 3032 }));

        Play("tap Canvas/Mission", "wait 2", "tap Clients/Client1");
        Assert.Equal("Priestess", TextOf("Request/Name"));
        Play("tap Request/Claim");
        Assert.Equal("Priest joined the crew!", Box);
        Assert.Equal(new[] { 1001, 1002, 1003, 1005, 1004 }, Saved("crews"));
        Assert.Equal("Priest", TextOf("List/Crew1004/Name"));

        Play("tap MsgBox/Box/Yes", "tap Clients/Client1");
        Assert.Equal("Wandering Lancer", TextOf("Request/Name"));
        Play("tap Request/Claim");
        Assert.Equal(("Got 10 Skill stone", 10), (Box, Wallet("Stone")));
        Assert.Equal(5, Saved("crews").Length);
        Assert.Empty(Host.Errors);
    }
}
