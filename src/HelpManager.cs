/*
 * Runs a level-gated tutorial. A saved array of level thresholds is checked against the player's
 * top level, and the first pending entry starts a blinking help button. Opening the panel slides
 * it into view, fills its text from an ID range derived from the step index, shows that step's
 * highlight objects and calls PauseTime. Closing hides the highlights, grants rewards for some
 * steps, marks the step done by negating its stored value, and calls PauseTime again. waitHelp and
 * waitStep carry the pending step between these calls, and zero in waitHelp means nothing is
 * pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpManager : MonoBehaviour {

	public static HelpManager instance;

	/// <summary>
	/// The index is the tutorial step and the value is the top level at which it is offered. A
	/// value is stored negated once that step is closed.
	/// </summary>
	int[] curHelpLev = { 2, 3, 5, 7, 9, 10, 11, 13, 16, 18, 20, 30, 40 };

	int waitHelp;
	int waitStep;

	public List<GameObject> pointers = new List<GameObject>();
	public List<GameObject> refers = new List<GameObject>();

	public OptionPanel autoBtn;

	public GameObject helpPanel;
	Image helpBtn;

	public Text subjTxt;
	public Text contTxt;
	public Text closeBtnTxt;

	Vector3 oriPos;
	Vector3 actPos;

	bool isBlink;
	bool onPanel;

	WaitForSeconds blinkDelay = new WaitForSeconds(0.05f);

	/// <summary>
	/// Every get and set goes through PlayerPrefsX under one key. Element edits are therefore made
	/// on a local array that is then assigned back.
	/// </summary>
	public int[] curHelp {
		get { return PlayerPrefsX.GetIntArray("curHelp"); }
		set { PlayerPrefsX.SetIntArray("curHelp", value); }
	}

	void Awake(){
		// Only the first instance becomes the shared one; later instances leave it untouched.
		if(instance == null){
			instance = this;
		}
	}

	void Start () {

		oriPos = helpPanel.transform.localPosition;
		// Keeps the panel's y and z and moves x to zero. The panel is hidden by offsetting it, not
		// by deactivating it.
		actPos = new Vector3(0f, oriPos.y, oriPos.z);

		helpBtn = GetComponent<Image>();
		helpBtn.enabled = false;

		closeBtnTxt.text = TextManager.instance.GetLocalText(167);

		for(int i=0; i<pointers.Count; i++){
			pointers[i].SetActive(false);
		}

		for(int i=0; i<refers.Count; i++){
			refers[i].SetActive(false);
		}

		InitHelpArray();

	}


	void InitHelpArray(){

		if(curHelp.Length == 0){
			curHelp = curHelpLev;
		} else {
			
			// Keeps saved entries, including negated ones for finished steps, and appends the
			// missing defaults. For example, 11 saved entries gain 30 and 40.
			if(curHelp.Length < curHelpLev.Length){ 	//following additional ver. update

				int[] grown = new int[curHelpLev.Length];

				for(int i=0; i<curHelpLev.Length; i++){
					if(i < curHelp.Length){
						grown[i] = curHelp[i];
					} else {
						grown[i] = curHelpLev[i];
					}
				}

				curHelp = grown;

			}

		}
	}

	public void CheckHelpArray(){

		// While a step is pending, no rescan happens until CloseHelpPanel clears it.
		if(waitHelp != 0)
			return;
			
		int myTopLev = ItemManager.instance.topLev;
		
		for(int i=0; i<curHelp.Length; i++){

			if(curHelp[i] < 0)
				continue;

			// Takes the first qualifying entry in array order. The defaults are ascending, so this
			// is also the lowest level reached.
			if(curHelp[i] <= myTopLev){
				waitHelp = curHelp[i];
				waitStep = i;
				break;
			}

		}

		if(waitHelp != 0){
			SetHelpBtn(true);
		}

	}

	public void ShowHelpButton(){
		SetHelpBtn(true);
	}

	public void ShowHelpPanel(){

		if(onPanel)
			return;

		onPanel = true;

		// Each step owns a block of ten text IDs. For example, step 3 gives root 1030, title 1031
		// and body 1032.
		int tutoRoot = 1000 + (waitStep*10);

		subjTxt.text = TextManager.instance.GetLocalTutoText(tutoRoot+1);
		contTxt.text = TextManager.instance.GetLocalTutoText(tutoRoot+2);

		// Values with no case, such as 10 or 20, show text only.
		switch(waitHelp){
		case 2:
			refers[0].SetActive(true);
			break;
		case 3:
			refers[1].SetActive(true);
			pointers[0].SetActive(true);
			break;
		case 5:
			pointers[1].SetActive(true);
			break;
		case 7:
 			refers[3].SetActive(true);
			break;
		case 9:
			refers[8].SetActive(true);
			contTxt.text += "\n\n" + TextManager.instance.GetLocalTutoText(202);
			break;
		case 11:
			refers[4].SetActive(true);
			break;
		case 13:
			refers[5].SetActive(true);
 			contTxt.text += "\n\n" + TextManager.instance.GetLocalTutoText(203) + "\n" + TextManager.instance.GetLocalTutoText(204);
			break;
		case 16:
			refers[6].SetActive(true);
			pointers[2].SetActive(true);
 			contTxt.text += "\n\n" + TextManager.instance.GetLocalTutoText(205);
			break;
		case 18:
			refers[7].SetActive(true);
 			contTxt.text += "\n\n" + TextManager.instance.GetLocalTutoText(206) + "\n" + TextManager.instance.GetLocalTutoText(207) + "\n" + TextManager.instance.GetLocalTutoText(208) + "\n" + TextManager.instance.GetLocalTutoText(209) + "\n" + TextManager.instance.GetLocalTutoText(210);
			break;
		}

		helpPanel.transform.localPosition = actPos;
		GameManager.instance.PauseTime();
	}

	public void CloseHelpPanel(){
		
		onPanel = false;
		SetCurHelpInverse();
		helpPanel.transform.localPosition = oriPos;
		GameManager.instance.PauseTime();
		SetHelpBtn(false);
	}

	void SetCurHelpInverse(){

		switch(waitHelp){
		case 2:
			refers[0].SetActive(false);
			break;
		case 3:
			refers[1].SetActive(false);
			pointers[0].SetActive(false);
			break;
		case 5:
			pointers[1].SetActive(false);
			break;
		case 7:
			refers[3].SetActive(false);
			break;
		case 9:
			refers[8].SetActive(false);
			// CheckItemPosition returning -1 skips adding the three of item 31.
			int itemPos = ItemManager.instance.CheckItemPosition(31, 3);
			if(itemPos != -1){ 
				ItemManager.instance.AddBuyItem(itemPos, 31, 3);
			}
			UIManager.instance.ShowMessage(31, 3, UIManager.MsgType.Item);
			break;
		case 11:
			refers[4].SetActive(false);
			break;
		case 13:
			refers[5].SetActive(false);
			ItemManager.instance.AddResource(ItemManager.ResourceType.BlueZem, 10, 0);
			ItemManager.instance.AddResource(ItemManager.ResourceType.RedZem, 10, 0);
			UIManager.instance.ShowMessage(51, 10, UIManager.MsgType.Item);
			break;
		case 16:
			refers[6].SetActive(false);
			pointers[2].SetActive(false);
			ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, 5, 0);
			UIManager.instance.ShowMessage(61, 5, UIManager.MsgType.Item);
			break;
		case 18:
			refers[7].SetActive(false);
			ItemManager.instance.AddResource(ItemManager.ResourceType.EleWind, 100, 0);
			ItemManager.instance.AddResource(ItemManager.ResourceType.EleFire, 100, 0);
			ItemManager.instance.AddResource(ItemManager.ResourceType.EleWater, 100, 0);
			ItemManager.instance.AddResource(ItemManager.ResourceType.EleLand, 100, 0);
			ItemManager.instance.AddResource(ItemManager.ResourceType.Gold, 10000, 0);
			UIManager.instance.ShowMessage(1, 10000, UIManager.MsgType.Resoruce);
			break;
		}
	                                                                                                     	
		int[] helps = curHelp;
		// Negating the value, for example 16 to -16, makes CheckHelpArray skip this step from now
		// on.
		helps[waitStep] = curHelp[waitStep]*-1;
		curHelp = helps;

		// Resetting to zero lets the next CheckHelpArray call pick a new step.
		waitHelp = 0;
		waitStep = 0;
	}

	void SetHelpBtn(bool run){

		// Ignoring repeated requests stops a second blink coroutine from starting.
		if(run == isBlink)
			return;

		helpBtn.enabled = run;

		if(run){
			isBlink = true;
			StartCoroutine("HelpBtnBlink");
		} else {
			isBlink = false;
			StartCoroutine("StopBlink");
		}
	}


	/// <summary>
	/// Alpha moves by 0.1 every 0.05 s and reverses after passing below 0 or above 1. That takes
	/// about eleven steps, or roughly half a second, each way.
	/// </summary>
	IEnumerator HelpBtnBlink(){
		
		Color bColor = helpBtn.color;
		bool isDown = true;

		while(isBlink){

			if(isDown){
				bColor.a -= 0.1f;
			} else {
				bColor.a += 0.1f;
			}

			helpBtn.color = bColor;

			if(isDown){
				if(bColor.a < 0f){
					isDown = false;	
				}
			} else {
				if(bColor.a > 1f){
					isDown = true;
				}
			}

			yield return blinkDelay;
		}

		// Once isBlink is cleared, the loop ends after its current delay, and full opacity is
		// restored.
		bColor.a = 1f;
		helpBtn.color = bColor;

	}

	/// <summary>
	/// Only waits one delay. The blink actually stops because SetHelpBtn clears isBlink.
	/// </summary>
	IEnumerator StopBlink(){
		yield return blinkDelay;
	}

}
