/*
 * Runs the lobby crew screen: which crew slots are shown, who leads, who joins the party, and the
 * spec panel with the chosen crew's stats, skills and equipment. The party lives in selectJob,
 * with the leader at index 0 and members after it. ApplySelectedJob copies it into
 * DataManager.selectedJob, and CrewSlot instances edit the same list directly when tapped.
 * UpdateParam must receive a crew's PlayerParams before the spec panel shows anything, since
 * curParam stays null until then. Skill upgrades and item enhancement share the isWait flag, which
 * WaitRelax clears half a second later so repeated taps are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
public class CrewControl : MonoBehaviour {

	/// <summary>
	/// Party crew indices: index 0 is the leader, later entries are members. SetStartCrew fills it,
	/// and it is edited here and by CrewSlot.OnMouseUp, which refuses to add once the list holds
	/// three entries.
	/// </summary>
	public List<int> selectJob = new List<int>();
	public List<GameObject> crewSlots = new List<GameObject>();
	/// <summary>
	/// The slot last expanded through HideUnselectCrew. SelectLeader and the lead button colour act
	/// on it, so it must be set before SelectLeader runs.
	/// </summary>
	private GameObject curSelectCrew;

	/// <summary>
	/// PlayerParams of the crew shown in the spec panel, set by UpdateParam. While it is null,
	/// UpdateSpecInfo does nothing.
	/// </summary>
	private PlayerParams curParam;

	/// <summary>
	/// Equipment slot whose enhancement is shown and performed. Null means no slot is selected, and
	/// the panel then shows no cost.
	/// </summary>
	public Slot curEquipSlot { get; set; }

	public GameObject crewSpec;
	/// <summary>
	/// Resting local position of crewSpec, captured in Start so that ShowSpec(false) can move the
	/// panel back.
	/// </summary>
	private Vector3 specOriginPos;
	public Transform specActivePos;

	/// <summary>
	/// Set by CrewSlot.SetLeader when a party member is promoted, telling SelectLeader to move the
	/// old leader into the party. It is reset at the end of SelectLeader.
	/// </summary>
	[System.NonSerialized]
	public bool addCrew = false;
	/// <summary>
	/// Set by CrewSlot.UpdateSpecInfo when a spec opens and cleared by InitCrewSpec.
	/// </summary>
	public bool isSpec = false;

	//Equip-UI
	public List<GameObject> AllSlot = new List<GameObject>();
	public Image temLock;

	public Image selectLeadBtn;
	public Text selectLeadTxt;

	public Text leadTxt;
	public Text leadAdvantage;

	public Text equipInfo;
	public Text tAttack;
	public Text tAtkSpeed;
	public Text tDefense;
	public Text tMaxHp;
	public Text elementInfo;
	public Text aliasBuff;
	public Text criRate;
	public Text fleeRate;
	public Text tStr;
	public Text tCon;
	public Text tAgi;
	public Text tInt;
	public Text tDex;
	public Text tLuc;

	public Image enhanceBtn;
	public Text enhanceTxt;
	public Text requireTxt;
	public Text requireRes;
	public Text remainTxt;
	/// <summary>
	/// Localized labels for the red and blue gem costs, loaded once in Start.
	/// </summary>
	private string requireRedS;
	private string requireBlueS;

	//Skill-UI
	public List<GameObject> AllSkill = new List<GameObject>();

	//Spec-View Change
	public GameObject specMainInfo;
	public GameObject specSkillInfo;
	public Image specMainTab;
	public Sprite mainT;
	public Sprite mainF;
	public Image specSkillTab;
	public Sprite skillT;
	public Sprite skillF;

	//Slow-Show
	private WaitForSeconds wDelay = new WaitForSeconds(0.5f);
	private Sprite unknownIcon;

	/// <summary>
	/// Shared tap lock for UpgradeSkill and EnhanceItem, released by WaitRelax.
	/// </summary>
	private bool isWait = false;
	void Start(){
		curEquipSlot = null;
		curSelectCrew = null;
		requireRedS = TextManager.instance.GetLocalText(2002);
		requireBlueS = TextManager.instance.GetLocalText(2003);

		unknownIcon = SkillManager.instance.LoadUnknownIcon();
		leadTxt.text = TextManager.instance.GetLocalText(195);
		specOriginPos = crewSpec.transform.localPosition;
		// SetStartCrew runs one second later through Invoke, after the slots' Start has reset
		// their tags and frame colours, so the restored leader and member marks are not cleared by
		// it.
		Invoke("SetStartCrew",1f);
	}


	//Crew Init
	//------------------------------------------------------------------
	public void HideUnselectCrew(GameObject select){
		// Remembers the chosen slot and deactivates every other slot, leaving only that one
		// visible.
		curSelectCrew = select;
		for(int i=0;i<crewSlots.Count;i++){
			if(crewSlots[i] == curSelectCrew){
				continue;
			}
			crewSlots[i].SetActive(false);
		}

	}

	public void ShowAllCrew(){
		// No slot has been expanded yet, so there is no expand button to restore.
		if(curSelectCrew == null){
			return;
		}
		curSelectCrew.GetComponent<CrewSlot>().ShowExpandButton(true);
		for(int i=0;i<crewSlots.Count;i++){		//Show All Crew
			crewSlots[i].SetActive(true);
		}
	}

	public void ShowSpec(bool show){
		if(show){
			crewSpec.transform.localPosition = specActivePos.localPosition;
		}
		else{
			crewSpec.transform.localPosition = specOriginPos;
			// Closing the spec also drops any inventory equipment selection.
			ItemManager.instance.inventory.DeselectEquipSlot();
		}
	}

	public void SelectLeader(){
		// SetLeader(false) only changes the current leader. It flags that slot readyCrew so the
		// loop below can move it into the party.
		for(int i=0;i<crewSlots.Count;i++){
			if(crewSlots[i] == curSelectCrew){
				continue;
			}
			crewSlots[i].GetComponent<CrewSlot>().SetLeader(false);
		}
		// If the new leader was a member, SetLeader(true) removes it from selectJob and sets
		// addCrew. Example: selectJob is [3,5] and slot 5 is promoted. 5 is removed, giving [3];
		// index 0 then becomes 5; the loop re-adds 3, giving [5,3].
		curSelectCrew.GetComponent<CrewSlot>().SetLeader(true);

		// Assumes selectJob already has an entry at index 0, which SetStartCrew provides.
		selectJob[0] = curSelectCrew.GetComponent<CrewSlot>().crewIndex;

		for(int i=0;i<crewSlots.Count;i++){
			// With addCrew false, every pending readyCrew flag is cleared. Promoting a non-member
			// therefore drops the old leader from the party.
			if(crewSlots[i].GetComponent<CrewSlot>().CheckReadyCrew(addCrew)){
				selectJob.Add(crewSlots[i].GetComponent<CrewSlot>().crewIndex);
			}
		}
		addCrew = false;

		ApplySelectedJob();
		UpdateSpecInfo(true);
	}

	public void RemoveSelectCrew(int cIndex){
		// Starts at 1 so the leader entry is never removed. Only the first match is removed.
		for(int i=1;i<selectJob.Count;i++){
			if(selectJob[i] == cIndex){
				selectJob.RemoveAt(i);
				break;
			}
		}
	}


	public void ApplySelectedJob(){
		DataManager.instance.selectedJob = selectJob.ToArray();
	}

	private void SetStartCrew(){
		// No saved party: the first slot becomes leader and the only entry.
		if(DataManager.instance.selectedJob.Length == 0){
			crewSlots[0].GetComponent<CrewSlot>().SetLeader(true);
			selectJob.Add(crewSlots[0].GetComponent<CrewSlot>().crewIndex);
			ApplySelectedJob();
		}
		else{
			// Rebuilds selectJob from the saved array in order. selectJob[i] is the entry just
			// added, which holds only because the list starts empty. Entry 0 is marked leader and
			// the rest get the member frame.
			for(int i=0;i<DataManager.instance.selectedJob.Length;i++){
				selectJob.Add(DataManager.instance.selectedJob[i]);
				for(int j=0;j<crewSlots.Count;j++){
					if(selectJob[i] == crewSlots[j].GetComponent<CrewSlot>().crewIndex){
						if(i==0){
							crewSlots[j].GetComponent<CrewSlot>().SetLeader(true);
						}
						else{
							crewSlots[j].GetComponent<CrewSlot>().SetFirstFrameColor();
						}
					}
				}
			}
		}
	}
	//Skill Init
	//-----------------------------------------------------------------
	public void SelectSkill(GameObject targetSlot){
		SkillParams param = targetSlot.GetComponent<SkillParams>();
		// Empty skill slots, and slots locked by UpdateSkillSpec, cannot be picked.
		if(param.id == 0){
			return;
		}
		LobySkillSlot tSlot = targetSlot.GetComponent<LobySkillSlot>();
		if(tSlot.isLock){
			return;
		}
		// Slots 0 and 1 form the skillA pair and slots 2 and 3 form the skillB pair. Picking one
		// deselects its partner, and a slot that is already selected is left as it is.
		if(tSlot.buttonType == LobySkillSlot.ButtonType.First){
			if(!tSlot.GetSelected()){
				for(int i=0;i<2;i++){
					if(AllSkill[i] ==targetSlot){
						curParam.skillA = param.id;
						curParam.skillALev = curParam.SkillLevs[i];
						tSlot.SetSelect(true);
					}
					else{
						AllSkill[i].GetComponent<LobySkillSlot>().SetSelect(false);
					}
				}

			}
		}
		else if(tSlot.buttonType == LobySkillSlot.ButtonType.Second){
			if(!tSlot.GetSelected()){
				curParam.skillB = param.id;
				for(int i=2;i<4;i++){
					if(AllSkill[i] ==targetSlot){
						curParam.skillB = param.id;
						curParam.skillBLev = curParam.SkillLevs[i];
						tSlot.SetSelect(true);
					}
					else{
						AllSkill[i].GetComponent<LobySkillSlot>().SetSelect(false);
					}
				}

			}
		}
	}

	public void UpgradeSkill(GameObject targetSlot){
		// The lock is taken before any check, so even a refused upgrade blocks taps for the next
		// half second.
		if(isWait){
			return;
		}
		isWait = true;
		StartCoroutine("WaitRelax");

		// Works on a copy of the levels, so a refused upgrade returns before anything is written
		// back to curParam.
		List<int> lev = new List<int>();
		for(int i=0;i<AllSkill.Count;i++){
			lev.Add(curParam.SkillLevs[i]);
			if(AllSkill[i] == targetSlot){
				if(curParam.SkillLevs[i] < 10){
					//First Limit : curLev / 10
					if(curParam.SkillLevs[i] > curParam.level / 10){
						return;
					}
					// Stone cost is L*L - L + 5 for current level L, so L = 3 costs 11. If stones
					// are lacking, message -3 is shown and the old levels are kept.
					if(ItemManager.instance.CheckStoneResource(curParam.SkillLevs[i]*curParam.SkillLevs[i]-curParam.SkillLevs[i]+5)){
						lev[i]++;
						int id = AllSkill[i].GetComponent<SkillParams>().id;
						AllSkill[i].GetComponent<SkillParams>().InitLobyParam(id, lev[i]);
					}
					else{
						LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetMessageBox(-3,0,0);
						return;
					}
				}
			}
		}
		curParam.SkillLevs = lev.ToArray();
		// Matches the first five skill ids against skillA, skillB and skillC, so the chosen skills
		// carry the new level.
		for(int i=0;i<5;i++){
			if(curParam.Skills[i] == curParam.skillA){
				curParam.skillALev = lev[i];
			}
			if(curParam.Skills[i] == curParam.skillB){
				curParam.skillBLev = lev[i];
			}
			if(curParam.Skills[i] == curParam.skillC){
				curParam.skillCLev = lev[i];
			}
		}
		UpdateSpecInfo(false);
	}
	//--------------------------------------------------------------------------------

	public void UpdateParam(PlayerParams param, bool main){	//main = Main spec, other = Skill
		curParam = param;
		// Assumes Skills and SkillLevs have at least as many entries as AllSkill. Slots matching
		// skillA or skillB are marked selected.
		for(int i=0;i<AllSkill.Count;i++){
			SkillParams sParam = AllSkill[i].GetComponent<SkillParams>();
			sParam.InitLobyParam(curParam.Skills[i], curParam.SkillLevs[i]);
			if(curParam.skillA == sParam.id || curParam.skillB == sParam.id){
				AllSkill[i].GetComponent<LobySkillSlot>().SetSelect(true);
			}
			else{
				AllSkill[i].GetComponent<LobySkillSlot>().SetSelect(false);
			}
		}
		// The last skill slot is always shown as selected, whatever the loop above set.
		AllSkill[AllSkill.Count-1].GetComponent<LobySkillSlot>().SetSelect(true);
		UpdateSpecInfo(main);
	}

	public void UpdateSpecInfo(bool main){
		if(curParam == null){
			return;
		}
		if(main){
			SpecTabSelect(1);
			UpdateMainSpec();

		}
		else{
			SpecTabSelect(2);
			UpdateSkillSpec();
		}
	}
	//--------------------------------------------------------------------------------

	private void UpdateMainSpec(){

		string lead = string.Empty;
		// Each leader buff is listed as its localized name and percent, with a line break inserted
		// before the second entry.
		for(int i=0;i<curParam.leaderBuffs.Count;i++){
			if(i == 1){
				lead+= "\n";

			}
			lead+= TextManager.instance.GetLocalText(curParam.leaderBuffs[i].type) + " (" + curParam.leaderBuffs[i].power + "%)";
		}
		leadAdvantage.text = lead;

		equipInfo.text = TextManager.instance.GetEquipInfo(curParam.weaponFirst, curParam.weaponSecond, curParam.head, curParam.costume);
		// For atkType 1 without sPrefab, the damage range is halved and speed uses 200 instead of
		// 100. Example: atkPower 20, weapon 10..30 and atkSpeed 2 give 15~25 and speed 100. With
		// sPrefab the same values give 30~50 and speed 50.
		if(curParam.atkType == 1){
			if(curParam.sPrefab != string.Empty){
				string wString = (curParam.atkPower + curParam.weaponMinAtk).ToString() + "~" + (curParam.atkPower + curParam.weaponMaxAtk).ToString();
				tAttack.text =  TextManager.instance.GetLocalText(109) + ": " + wString;
				tAtkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)(100f / curParam.atkSpeed)).ToString();
			}
			else{
				string wString = ((curParam.atkPower + curParam.weaponMinAtk) / 2).ToString() + "~" + ((curParam.atkPower + curParam.weaponMaxAtk) / 2).ToString();
				tAttack.text =  TextManager.instance.GetLocalText(109) + ": " + wString;
				tAtkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)(200f / curParam.atkSpeed)).ToString();
			}
		}
		else{
			string wString = (curParam.atkPower + curParam.weaponMinAtk).ToString() + "~" + (curParam.atkPower + curParam.weaponMaxAtk).ToString();
			tAttack.text =  TextManager.instance.GetLocalText(110) + ": " + wString;
			tAtkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)(100f / curParam.atkSpeed)).ToString();
		}

		elementInfo.text = TextManager.instance.GetLocalText(190) + ": " + curParam.GetElementBuffTxt();
		aliasBuff.text = TextManager.instance.GetLocalText(189) +": " + curParam.GetAliasBuffTxt();
		criRate.text = TextManager.instance.GetLocalText(187) + ": " + ((int)curParam.atkCriRate).ToString();

		// Shown defense is armor performance plus ten times the base defense.
		string curDefense = (curParam.GetArmorPerformance() + (curParam.defense*10)).ToString();
		if(curParam.atkType == 1){
			tDefense.text = TextManager.instance.GetLocalText(112) + ": " + curDefense;
		}
		else{
			tDefense.text = TextManager.instance.GetLocalText(113) + ": " + curDefense;
		}

		tMaxHp.text = TextManager.instance.GetLocalText(114) + ": " + curParam.maxHp.ToString();
		fleeRate.text = TextManager.instance.GetLocalText(188) + ": " + curParam.fleeRate.ToString();
		tStr.text = TextManager.instance.GetLocalText(115) + ": " + curParam.sttSTR.ToString();
		tCon.text = TextManager.instance.GetLocalText(116) + ": " + curParam.sttCON.ToString();
		tAgi.text = TextManager.instance.GetLocalText(117) + ": " + curParam.sttAGI.ToString();
		tInt.text = TextManager.instance.GetLocalText(118) + ": " + curParam.sttINT.ToString();
		tDex.text = TextManager.instance.GetLocalText(119) + ": " + curParam.sttDex.ToString();
		tLuc.text = TextManager.instance.GetLocalText(120) + ": " + curParam.sttLUC.ToString();

		selectLeadTxt.text = TextManager.instance.GetLocalText(125);	//Lead PT
		if(curSelectCrew != null){
			if(curSelectCrew.GetComponent<CrewSlot>().CheckLeader()){
				selectLeadBtn.color = Color.white;
			}
			else{
				selectLeadBtn.color = Color.red;
			}
		}

		// Red marks an item that can be enhanced: one is selected, it is below level 10, and it
		// has capacity left.
		if(curEquipSlot == null || curEquipSlot.itemLev == 10 || curEquipSlot.equipCap == 0){
			enhanceBtn.color = Color.white;
		}
		else{
			enhanceBtn.color = Color.red;
		}
		requireTxt.text = TextManager.instance.GetLocalText(127);		//Capacity
		if(curEquipSlot == null){
			enhanceTxt.text = TextManager.instance.GetLocalText(126);
			remainTxt.text = string.Empty;
			requireRes.text = string.Empty;
		}
		else if(curEquipSlot.itemLev == 10){
			enhanceTxt.text = TextManager.instance.GetLocalText(124);
			remainTxt.text = string.Empty;
			requireRes.text = string.Empty;
		}
		else if(curEquipSlot.equipCap == 0){
			enhanceTxt.text = TextManager.instance.GetLocalText(126);
			remainTxt.text = TextManager.instance.GetLocalText(171) + ": " + curEquipSlot.equipCap;
			requireRes.text = string.Empty;
		}
		else{
			// Gem cost is item level times tier, the same amount EnhanceItem checks; level 3 at
			// tier 2 shows 6. The gem colour comes from SelectEnhanceZem.
			bool isRedZem = SelectEnhanceZem(curEquipSlot.equipType);
			int tier = curEquipSlot.ItemReturn().tier;
			enhanceTxt.text = TextManager.instance.GetLocalText(126);
			remainTxt.text = TextManager.instance.GetLocalText(171) + ": " + curEquipSlot.equipCap;
			if(isRedZem){
				requireRes.text = requireRedS +": " + (curEquipSlot.itemLev * tier).ToString();
			}
			else{
				requireRes.text = requireBlueS +": " + (curEquipSlot.itemLev * tier).ToString();
			}

		}
	}

	private void UpdateSkillSpec(){

		for(int i=0;i<AllSkill.Count;i++){
			LobySkillSlot lSlot = AllSkill[i].GetComponent<LobySkillSlot>();
			SkillParams param = AllSkill[i].GetComponent<SkillParams>();
			bool isOpen = false;
			// Unlock levels per slot: slot 0 always, slot 2 at level 10, slot 4 at 20, slot 1 at
			// 30 and slot 3 at 40.
			switch(i){
			case 0:
				isOpen = true;
				break;
			case 1:
				if(curParam.level >= 30){
					isOpen = true;
				}
				break;
			case 2:
				if(curParam.level >= 10){
					isOpen = true;
				}
				break;
			case 3:
				if(curParam.level >= 40){
					isOpen = true;
				}
				break;
			case 4:
				if(curParam.level >= 20){
					isOpen = true;
				}
				break;
			}
			// Empty or not-yet-unlocked slots show the unknown icon and set isLock, which
			// SelectSkill checks.
			if(param.id == 0 || !isOpen){
				lSlot.skillImg.sprite = unknownIcon;
				lSlot.isLock = true;
				lSlot.skillName.text = TextManager.instance.GetLocalText(101) + ".";
				lSlot.skillComment.text = TextManager.instance.GetLocalText(3038);
				lSlot.selectFrame.enabled = false;
				lSlot.skillUpBtn.gameObject.SetActive(false);
			}
			else{
				string str = string.Empty;
				if(i<2){
					str = TextManager.instance.GetLocalText(121);
				}
				else{
					str = TextManager.instance.GetLocalText(122);
				}

				lSlot.skillImg.sprite = param.icon;
				lSlot.isLock = false;
				lSlot.skillName.text = curParam.SkillLevs[i].ToString()+ " Lv. " + TextManager.instance.GetLocalText(param.nameIndex) + " (" + str + ")";
				// Skills with zero power show their duration scaled by 0.01; others show their
				// power percent.
				if(param.power == 0){
					lSlot.skillComment.text = TextManager.instance.GetLocalText(param.cmtIndex) + " ("+ param.duration *0.01f + "')";
				}
				else{
					lSlot.skillComment.text = TextManager.instance.GetLocalText(param.cmtIndex) + " ("+ param.power + "%)";
				}
				lSlot.skillUpBtn.gameObject.SetActive(true);
				// Same limits as UpgradeSkill: maxed at 10, or capped by crew level divided by
				// ten. Only when neither applies is the button red and the stone cost shown.
				if(curParam.SkillLevs[i] >= 10){
					lSlot.skillUpBtn.color = Color.white;
					lSlot.skillUpTxt.text = TextManager.instance.GetLocalText(124);
					lSlot.skillGold.text = "x 0";
				}
				else if(curParam.SkillLevs[i] > curParam.level / 10){
					lSlot.skillUpBtn.color = Color.white;
					lSlot.skillUpTxt.text = TextManager.instance.GetLocalText(175);
					lSlot.skillGold.text = "x 0";
				}
				else{
					lSlot.skillUpBtn.color = Color.red;
					lSlot.skillUpTxt.text = TextManager.instance.GetLocalText(123);
					lSlot.skillGold.text = "x " +(param.skillLev * param.skillLev - param.skillLev + 5).ToString();
				}
			}
		}
	}
	//--------------------------------------------------------------------------------------

	public void SetEquipment(PlayerParams param){
		int[] equipIds = param.EquipmentID;
		int[] equipExps = param.EquipmentExps;
		int[] equipCaps = param.EquipmentCaps;
		int[] equipStats = param.EquipmentStats;
		// No stored equipment: slots 0, 1 and 3 get the default items for the crew's weapon and
		// costume types, and the other slots are left as they are.
		if(equipIds.Length == 0){
			for(int i=0;i<AllSlot.Count;i++){
				Slot cSlot = AllSlot[i].GetComponent<Slot>();
				switch(i){
				case 0:
					cSlot.InitEquipItem(false,ItemManager.instance.FindDefaultEquip(param.weaponFirst),0,10,0);
					break;
				case 1:
					// A crew with no second weapon has slot 1 hidden and the lock image shown.
					if(param.weaponSecond == ItemParams.ItemType.NotEquip){
						AllSlot[1].SetActive(false);
						temLock.enabled = true;
					}
					else{
						AllSlot[1].SetActive(true);
						temLock.enabled = false;
						cSlot.InitEquipItem(false,ItemManager.instance.FindDefaultEquip(param.weaponSecond),0,10,0);
					}
					break;
				case 2:
					break;
				case 3:
					cSlot.InitEquipItem(false,ItemManager.instance.FindDefaultEquip(param.costume),0,10,0);
					break;
				case 4:
					break;
				case 5:
					break;
				case 6:
					break;
				case 7:
					break;
				}

			}
		}
		else{
			// Stored equipment uses parallel arrays indexed by slot, so AllSlot needs at least
			// equipIds.Length entries.
			for(int i=0;i<equipIds.Length;i++){
				if(i==1){
					if(param.weaponSecond == ItemParams.ItemType.NotEquip){
						AllSlot[1].SetActive(false);
						temLock.enabled = true;
						continue;
					}
					else{
						AllSlot[1].SetActive(true);
						temLock.enabled = false;
					}
				}
				Slot cSlot = AllSlot[i].GetComponent<Slot>();

				// Only slot 7 passes true as the first InitEquipItem argument.
				if(i==7){
					cSlot.InitEquipItem(true, equipIds[i], equipExps[i], equipCaps[i], equipStats[i]);
				}
				else{
					cSlot.InitEquipItem(false, equipIds[i], equipExps[i], equipCaps[i], equipStats[i]);
				}
			}
		}
	}

	public void ClearAllSelectedSlot(){
		for(int i=0;i<AllSlot.Count;i++){
			AllSlot[i].GetComponent<Slot>().ItemSelected(false);
		}
	}
	//-----------------------------------------------------------------------------------------

	public void InitCrewSpec(){
		// Returns the screen to the crew list: spec hidden, all slots visible, inventory moved
		// back.
		isSpec = false;
		ShowSpec(false);
		ShowAllCrew();
		ItemManager.instance.inventory.SetLobyInvenPosition(false);
	}

	//----------------------------------------------------------------------------------------
	private bool SelectEnhanceZem(Slot.EquipType type){	//true = RedZem, false = BlueZem
		// Weapons, necklaces and rings use red gems; head, costume, glove and boots use blue.
		bool isRedZem = false;
		switch(type){
		case Slot.EquipType.WeaponFirst:
			isRedZem = true;
			break;
		case Slot.EquipType.WeaponSecond:
			isRedZem = true;
			break;
		case Slot.EquipType.Head:
			break;
		case Slot.EquipType.Costume:
			break;
		case Slot.EquipType.Glove:
			break;
		case Slot.EquipType.Boots:
			break;
		case Slot.EquipType.Necklace:
			isRedZem = true;
			break;
		case Slot.EquipType.Ring:
			isRedZem = true;
			break;
		}
		return isRedZem;
	}

	public void EnhanceItem(){
		// Nothing happens when there is no slot, the item is at max level, or the tap lock is
		// held. Capacity 0 shows message -5 before the lock is taken.
		if(curEquipSlot == null || curEquipSlot.itemLev == 10 || isWait){
			return;
		}
		if(curEquipSlot.equipCap == 0){
			LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetMessageBox(-5,0,0);
			return;
		}

		isWait = true;
		StartCoroutine("WaitRelax");

		int tier = curEquipSlot.ItemReturn().tier;
		bool isRedZem = SelectEnhanceZem(curEquipSlot.equipType);
		// Cost is tier times item level. A result of 1 from CheckEnhanceResource shows message -3
		// and stops before AddExpCal.
		int lack = ItemManager.instance.CheckEnhanceResource(isRedZem, tier * curEquipSlot.itemLev);
		if(lack == 1){
			LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetMessageBox(-3,0,0);
			return;
		}
		curEquipSlot.AddExpCal();
	}

	//--------------------------------------SpecTap-Change---------------------------------
	public void SpecTabSelect(int num){
		// 1 shows main stats; 2 shows skills and clears the equipment selection. Any other value
		// changes nothing.
		switch(num){
		case 1:
			specMainInfo.SetActive(true);
			specSkillInfo.SetActive(false);
			specMainTab.sprite = mainT;
			specSkillTab.sprite = skillF;
			break;
		case 2:
			ItemManager.instance.inventory.DeselectEquipSlot();
			specMainInfo.SetActive(false);
			specSkillInfo.SetActive(true);
			specMainTab.sprite = mainF;
			specSkillTab.sprite = skillT;
			break;
		}
	}

	//---------------------------------QuestAdaptor----------------------------------------
	public void AddCrew(int crewId){
		// Unlocks every slot whose crewIndex matches.
		for(int i=0;i<crewSlots.Count;i++){
			CrewSlot cSlot = crewSlots[i].GetComponent<CrewSlot>();
			if(cSlot.crewIndex == crewId){
				cSlot.AddCrew();
			}
		}
	}

	public int GetCrewName(int crewId){
		for(int i=0;i<crewSlots.Count;i++){
			// Matches on PlayerParams.index, not crewIndex, and returns 0 when no slot matches.
			PlayerParams param = crewSlots[i].GetComponent<PlayerParams>();
			if(param.index == crewId){
				return param.nameIndex;
			}
		}
		return 0;
	}
	//---------------------------------SlowShow-------------------------------------

	private IEnumerator WaitRelax(){
		// Taps are accepted again after the half-second delay.
		yield return wDelay;
		isWait = false;
	}
}
