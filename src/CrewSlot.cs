/*
 * Drives one crew portrait in the lobby list: its locked or unlocked look, its leader or
 * party-member marks, and taps that add it to or remove it from CrewControl.selectJob. The slot
 * moves between states through isLeader, isCrew and readyCrew. readyCrew marks a leader that has
 * just been replaced, which CrewControl.SelectLeader then turns into a member through
 * CheckReadyCrew. The slot's PlayerParams feeds the name, level, HP and element shown, and is
 * passed to CrewControl for the spec and equipment panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewSlot : MonoBehaviour {

	[System.NonSerialized]
	public float originPosY;
	public int crewIndex;		//Global

	private float gapY;
	private bool isLock = true;

	public ClickLobyManager cLobyManager;
	public CrewControl crewControl;
	public GameObject expandBtn;
	public Image crewFrame;
	public Image faceImage;
	public Image unknown;
	public Color selectColor;

	public GameObject leaderTag;
	public GameObject crewTag;
	private bool isCrew = false;
	private bool readyCrew = false;
	private bool isLeader = false;
	/// <summary>
	/// Set after the tutorial's allowed pick, so the slot ignores all later taps.
	/// </summary>
	private bool firstLock = false;

	public Text crewName;
	public Text jobName;
	public Text levText;
	public Text levTextAdd;
	public Image playerHpBar;
	public Image hpBarBack;
	public Image element;

	private PlayerParams param;
	//-------------------------------Init----------------------------------
	void Start(){
		param = GetComponent<PlayerParams>();
		leaderTag.transform.GetChild(0).GetComponent<Text>().text = TextManager.instance.GetLocalText(164);
		crewTag.transform.GetChild(0).GetComponent<Text>().text = TextManager.instance.GetLocalText(165);
		leaderTag.SetActive(false);
		crewTag.SetActive(false);
		crewFrame.enabled = false;
		unknown.gameObject.SetActive(true);
		crewFrame.color = Color.black;
		originPosY = transform.localPosition.y;
		// Vertical distance from this slot's resting height to y 310, used as the swipe target by
		// SetCrewSpecPosition.
		gapY = 310 - originPosY;

		// A slot stays locked unless MissionManager lists its crewIndex.
		int[] unLockCrews = MissionManager.instance.crews;
		for(int i=0;i<unLockCrews.Length;i++){
			if(unLockCrews[i] == crewIndex){
				isLock = false;
				break;
			}
		}
	}

	public void CheckLock(){
		if(isLock){
			UnknownSlot();
		}
		else{
			ShowFace();
		}
	}

	private void UnknownSlot(){
		unknown.enabled = true;
		crewFrame.enabled = false;
		faceImage.enabled = false;
		crewName.text = TextManager.instance.GetLocalText(101);
		levText.enabled = false;
		levTextAdd.enabled = false;
		jobName.enabled = false;
		playerHpBar.enabled = false;
		hpBarBack.enabled = false;
		element.enabled = false;
		expandBtn.SetActive(false);
	}

	private void ShowFace(){
		unknown.enabled = false;
		crewFrame.enabled = true;
		faceImage.enabled = true;
	}

	//-------------------------ForQuestAdaptor-------------------------------
	public void AddCrew(){
		isLock = false;
		ShowFace();
		levText.enabled = true;
		levTextAdd.enabled = true;
		jobName.enabled = true;
		playerHpBar.enabled = true;
		hpBarBack.enabled = true;
		element.enabled = true;
		expandBtn.SetActive(true);
		UpdateCrewInfo();
	}
	//-------------------------InputSlot-------------------------------------

	public void SetCrewSpecPosition(){
		// Clears selectMoveEnd before passing gapY as the swipe target.
		cLobyManager.selectMoveEnd = false;
		cLobyManager.SetCurSwipeTarget(gapY);
	}

	public void SetExpandCrew(bool select){
		if(select){
			crewControl.HideUnselectCrew(gameObject);
			ShowExpandButton(false);
		}
	}

	public void ShowExpandButton(bool show){
		expandBtn.SetActive(show);
	}
	//----------------------------ChangeCrew------------------------------------
	public void SetLeader(bool leader){
		if(leader){
			// A member promoted to leader leaves the party list and tells CrewControl, through
			// addCrew, to re-add the old leader.
			if(isCrew){
				isCrew = false;
				crewTag.SetActive(false);
				crewControl.RemoveSelectCrew(crewIndex);
				crewControl.addCrew = true;
			}
			isLeader = true;
			leaderTag.SetActive(true);
			crewFrame.color = Color.red;

		}
		else{
			// Only the current leader is demoted, and it is flagged readyCrew for CheckReadyCrew.
			if(!isLeader){
				return;
			}
			readyCrew = true;
			isLeader = false;
			leaderTag.SetActive(false);
			crewFrame.color = Color.black;
		}
	}

	public bool CheckReadyCrew(bool check){
		// Called with false, it clears any pending readyCrew so the old leader is not added later.
		if(!check){
			readyCrew = false;
			return false;
		}
		if(!readyCrew){
			return false;
		}
		isCrew = true;
		crewTag.SetActive(true);
		readyCrew = false;
		crewFrame.color = selectColor;
		return true;
	}

	public void SelectCrew(bool select){
		if(select){
			crewFrame.color = selectColor;
			crewTag.SetActive(true);
			isCrew = true;
		}
		else{
			crewFrame.color = Color.black;
			crewTag.SetActive(false);
			isCrew = false;
		}
		// Every membership change is pushed to DataManager straight away.
		crewControl.ApplySelectedJob();
	}

	public void SetFirstFrameColor(){
		crewFrame.color = selectColor;
		isCrew = true;
		crewTag.SetActive(true);
	}
	//-------------------------SlotInfo------------------------------------

	public void UpdateCrewInfo(){
		if(isLock){
			return;
		}
		crewName.text = param.playerName;
		jobName.text = param.aliasName;
		levText.text = param.level.ToString() + " Lv.";
		// Both values are ratios; HP 30 of 120 scales the bar to 0.25 of its width.
		levTextAdd.text = Utility.GetN2((float)param.curExp / (float)param.expToNextLevel) + "%";
		playerHpBar.rectTransform.localScale = new Vector3((float)param.playerCurHp / (float)param.maxHp, 1.0f, 1.0f);
		element.sprite = DataManager.instance.LoadElementIcon(GetElementString(param.element, param.elementLev));
	}

	public void UpdateSpecInfo(){
		crewControl.isSpec = true;
		crewControl.UpdateParam(param, true);
	}

	public void SetEquipLoby(){
		PlayerParams crewParam = gameObject.GetComponent<PlayerParams>();
		ItemManager.instance.curEquipParam = crewParam;
		crewControl.SetEquipment(crewParam);
	}
	//-------------------------Utility-------------------------------------
	public PlayerParams GetCurParam(){
		return param;
	}

	public bool CheckLeader(){
		return isLeader;
	}

	private string GetElementString(int el, int lev){
		// The icon name is the element word plus the level, so element 3 at level 2 gives water2.
		// Unknown elements fall back to fire1.
		switch(el){
		case 1:
			return "wind" + lev.ToString();
		case 2:
			return "fire" + lev.ToString();
		case 3:
			return "water" + lev.ToString();
		case 4:
			return "land" + lev.ToString();
		}
		return "fire1";
	}
	//---------------------------------Input------------------------------------
	void OnMouseUp(){
		// Taps are ignored on locked slots, on the leader, during swipes, and after the tutorial
		// pick.
		if(isLock){
			return;
		}
		if(isLeader){
			return;
		}
		if(cLobyManager.CheckIsSwipe()){
			return;
		}
		if(firstLock){
			return;
		}
		// During the tutorial, only the crew it allows can be picked.
		if(!TutorialLoby.instance.CheckTutorial()){
			if(!TutorialLoby.instance.SelectCrew(crewIndex)){
				return;
			}
			else{
				firstLock = true;
			}
		}

		// A tap on a member removes it. Index 0, the leader, is never checked.
		for(int i=1;i<crewControl.selectJob.Count;i++){
			if(crewControl.selectJob[i] == crewIndex){
				crewControl.selectJob.RemoveAt(i);
				SelectCrew(false);
				return;
			}
		}
		// Three entries, the leader plus two members, is the limit; message -4 refuses more.
		if(crewControl.selectJob.Count > 2){
			LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetMessageBox(-4,0,0);
			return;
		}
		crewControl.selectJob.Add(crewIndex);
		SelectCrew(true);
	}
}
