/*
 * Holds one item's data and builds its localized tooltip text. Init must run before ReturnSpecTxt.
 * It picks a CSV loader by id range, fills the data fields through ItemDataManager, and caches
 * TextManager label strings in the private spec and stat fields. ReturnSpecTxt combines those
 * labels with numbers scaled by an upgrade multiplier add and a stat code sType. It chooses the
 * layout by the same id ranges and, for equipment, by itemType.
 */
using UnityEngine;

public class ItemParams : MonoBehaviour
{
	public enum Breakable { Unbreak, Breakable }

	public enum ItemType
	{
		Gold,
		Element,
		Use,
		Material,
		Quest,
		Sword,
		TwoSword,
		Dagger,
		DualSword,
		Axe,
		TwoAxe,
		DualAxe,
		Mace,
		TwoMace,
		Shield,
		Spear,
		Claw,
		Wand,
		Staff,
		Book,
		Bow,
		Rifle,
		Handgun,
		Crossbow,
		Shuriken,
		Helm,
		Hat,
		HeavyArmor,
		LightArmor,
		Robe,
		Glove,
		Boots,
		Necklace,
		Ring,
		NotEquip,
		Legacy,
		Ticket
	}

	public enum ElementType { None, Wind, Fire, Water, Land, Light, Dark }

	public int id;
	public ItemType itemType;
	public Breakable breakable;
	public ElementType elementType;
	public int nameIndex;
	public int cmtIndex;
	public int value;
	public int mon;
	public bool meleeType;
	public int minAttack;
	public int maxAttack;
	int tmpMinAtk;
	int tmpMaxAtk;
	public int speed;
	public int differ;
	public int defense;
	public int addHp;
	public int addRegen;
	public int maxCap;
	public int maxCount;
	public int statType;
	public int statSeed;

	public Sprite iconImage;

	public int tier;
	public int price;
	public bool isCompo;

	string spec1 = string.Empty;
	string spec2 = string.Empty;
	string spec3 = string.Empty;
	string specCmt = string.Empty;

	string stat1 = string.Empty;
	string stat2 = string.Empty;
	string stat3 = string.Empty;
	string stat4 = string.Empty;
	string stat5 = string.Empty;
	string stat6 = string.Empty;

	public void Init()
	{
		// Ids up to 100 load as use items and get one label plus the comment; the return skips the
		// itemType switch.
		if (id < 101)
		{
			ItemDataManager.instance.LoadUseItemFromCSV(id, this);
			spec1 = TextManager.instance.GetLocalText(147) + ": ";
			specCmt = TextManager.instance.GetLocalText(cmtIndex);
			return;
		}
		else if (id > 100 && id < 3001)
		{
			// Ids 101 to 3000 load as weapons; the third label is set only when differ is
			// positive, which ReturnSpecTxt checks again.
			ItemDataManager.instance.LoadWeaponFromCSV(id, this);

			spec1 = TextManager.instance.GetLocalText(145) + ": ";
			spec2 = TextManager.instance.GetLocalText(146) + ": ";
			if (differ > 0) spec3 = TextManager.instance.GetLocalText(2088) + ": ";
			specCmt = TextManager.instance.GetLocalText(cmtIndex);
			return;
		}
		else if (id > 3000 && id < 4501)
		{
			// Ids 3001 to 4500 load as costumes and cache six stat labels ending in ": +", picked
			// later by sType; they fall through to the switch below.
			ItemDataManager.instance.LoadCostumeFromCSV(id, this);
			specCmt = TextManager.instance.GetLocalText(cmtIndex);

			stat1 = TextManager.instance.GetLocalText(115) + ": +";
			stat2 = TextManager.instance.GetLocalText(116) + ": +";
			stat3 = TextManager.instance.GetLocalText(117) + ": +";
			stat4 = TextManager.instance.GetLocalText(118) + ": +";
			stat5 = TextManager.instance.GetLocalText(119) + ": +";
			stat6 = TextManager.instance.GetLocalText(120) + ": +";
		}
		else
		{
			// Ids above 4500 also fall through, so their labels depend on the itemType the CSV
			// set.
			ItemDataManager.instance.LoadETCItemFromCSV(id, this);
			specCmt = TextManager.instance.GetLocalText(cmtIndex);
		}

		// Sets labels by equipment type; types not listed keep whatever labels the range branch
		// set, or none.
		switch (itemType)
		{
			case ItemType.Shield:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(143) + ": ";
				break;
			case ItemType.Book:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(144) + ": ";
				break;
			case ItemType.Helm:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				break;
			case ItemType.Hat:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				break;
			case ItemType.HeavyArmor:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(143) + ": ";
				spec3 = TextManager.instance.GetLocalText(174) + ": +";
				break;
			case ItemType.LightArmor:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(143) + ": ";
				spec3 = TextManager.instance.GetLocalText(174) + ": +";
				break;
			case ItemType.Robe:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(143) + ": ";
				spec3 = TextManager.instance.GetLocalText(174) + ": +";
				break;
			case ItemType.Glove:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(2626) + ": ";
				break;
			case ItemType.Boots:
				spec1 = TextManager.instance.GetLocalText(142) + ": ";
				spec2 = TextManager.instance.GetLocalText(2627) + ": ";
				break;
			case ItemType.Necklace:
				// Necklace and Ring replace the first label when differ is positive, matching the
				// differ branch in ReturnSpecTxt.
				spec1 = TextManager.instance.GetLocalText(144) + ": ";
				if (differ > 0)
					spec1 = TextManager.instance.GetLocalText(2091) + ": ";
				break;
			case ItemType.Ring:
				spec1 = TextManager.instance.GetLocalText(144) + ": ";
				if (differ > 0)
					spec1 = TextManager.instance.GetLocalText(2091) + ": ";
				break;
		}
	}

	public string ReturnSpecTxt(float add, int sType)
	{
		// sType's last digit divided by 3, in integer math, adds 0 to 3 to statSeed: sType 25
		// gives 5 / 3 = 1, so itemStat = statSeed + 1.
		int itemStat = statSeed + (sType % 10 / 3);
		// statBonus scales itemStat by half of add's excess over 1; with add = 2 and itemStat = 7
		// it is (int)(7 * 1.5) = 10.
		int statBonus = (int)(itemStat * (1 + (add - 1) * 0.5f));
		float halfAdd = 1 + (add - 1) * 0.5f;
		// fifthAdd keeps a fifth of the excess, so add = 2 gives 1.2.
		float fifthAdd = 1 + (add - 1) * 0.2f;

		if (id < 101)
		{
			// Ids 19 and 91 show only the comment text, with no value line.
			if (id == 19 || id == 91)
			{
				return specCmt;
			}
			else
			{
				return spec1 + value + "\n" + specCmt;
			}
		}
		else if (id > 100 && id < 3001)
		{
			// Weapon lines show the attack range raised by sType percent and by add, halved for
			// melee: minAttack 10, sType 20, add 1 gives 10 * 1.2 = 12, halved to 6. Speed is
			// shown unscaled, and differ, when positive, is scaled by halfAdd.
			if (differ > 0)
			{
				if (meleeType)
				{
					return spec1 + (int)((minAttack * (1 + sType * 0.01f) * add) / 2) + " ~ " + (int)((maxAttack * (1 + sType * 0.01f) * add) / 2) +
									"\n" + spec2 + speed + "\n" + spec3 + (int)(differ * halfAdd) + "\n" + specCmt;
				}
				else
				{
					return spec1 + (int)((minAttack * (1 + sType * 0.01f) * add)) + " ~ " + (int)((maxAttack * (1 + sType * 0.01f) * add)) + 
									"\n" + spec2 + speed + "\n" + spec3 + (int)(differ * halfAdd) + "\n" + specCmt;
				}
			}
			else
			{
				if (meleeType)
				{
					return spec1 + (int)((minAttack * (1 + sType * 0.01f) * add) / 2) + " ~ " + (int)((maxAttack * (1 + sType * 0.01f) * add) / 2) +
									"\n" + spec2 + speed + "\n" + specCmt;
				}
				else
				{
					return spec1 + (int)((minAttack * (1 + sType * 0.01f) * add)) + " ~ " + (int)((maxAttack * (1 + sType * 0.01f) * add)) +
									"\n" + spec2 + speed + "\n" + specCmt;
				}
			}
		}
		else if (id > 4300)
		{
			// Ids above 4300, including costume-range ids 4301 to 4500, show only the comment.
			return specCmt;
		}
		else
		{
			string statString = string.Empty;
			// The tens digit of sType picks the stat label: 0 to 9 gives stat1, 50 to 59 gives
			// stat6; any other value leaves statString empty.
			switch (sType / 10 + 1)
			{
				case 1: statString = stat1; break;
				case 2: statString = stat2; break;
				case 3: statString = stat3; break;
				case 4: statString = stat4; break;
				case 5: statString = stat5; break;
				case 6: statString = stat6; break;
			}

			switch (itemType)
			{
				case ItemType.Shield:
					return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + specCmt;
				case ItemType.Book:
					return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addRegen * add) + "\n" + specCmt;
				case ItemType.Helm:
					// statType 0 drops the stat line; otherwise it shows the label chosen from
					// sType with statBonus.
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + statString + statBonus + "\n" + specCmt;
				case ItemType.Hat:
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + statString + statBonus + "\n" + specCmt;
				case ItemType.HeavyArmor:
					// Body armor types show the bonus after spec3 instead of the sType label.
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + spec3 + statBonus + "\n" + specCmt;
				case ItemType.LightArmor:
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + spec3 + statBonus + "\n" + specCmt;
				case ItemType.Robe:
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * add) + "\n" + spec3 + statBonus + "\n" + specCmt;
				case ItemType.Glove:
					// Glove and Boots scale addHp by halfAdd rather than add.
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * halfAdd) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * halfAdd) + "\n" + statString + statBonus + "\n" + specCmt;
				case ItemType.Boots:
					if (statType == 0) return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * halfAdd) + "\n" + specCmt;
					else return spec1 + (int)(defense * add) + "\n" + spec2 + (int)(addHp * halfAdd) + "\n" + statString + statBonus + "\n" + specCmt;
				case ItemType.Necklace:
					// With differ positive the first value is differ scaled by fifthAdd, otherwise
					// addRegen scaled by add; the stat line is shown even when statType is 0.
					if (differ > 0) return spec1 + (int)(differ * fifthAdd) + "\n" + statString + statBonus + "\n" + specCmt;
					else return spec1 + (int)(addRegen * add) + "\n" + statString + statBonus + "\n" + specCmt;
				case ItemType.Ring:
					if (differ > 0) return spec1 + (int)(differ * fifthAdd) + "\n" + statString + statBonus + "\n" + specCmt;
					else return spec1 + (int)(addRegen * add) + "\n" + statString + statBonus + "\n" + specCmt;
				default:
					return specCmt;
			}
		}
	}
}
