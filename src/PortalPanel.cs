/*
 * Fills a zone info panel for the portal given by SetPortal. Init loads the zone's name, level
 * range and element into PortalPanelInfo, then shows a play button and details for an opened or
 * ready portal, or hides them and shows the unknown text otherwise. Start must run first to create
 * pInfo, and SetPortal before Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortalPanelInfo
{
	public int nameIndex;
	public int minLev;
	public int maxLev;
	public int element;
}

public class PortalPanel : MonoBehaviour
{
	private Vector3 originPos;
	private PortalButton portal;

	public Image upGuide;
	public Image downGuide;
	public Image eleImg;
	public Text zName;
	public Text monLev;
	public Text eleTxt;

	public Text playBtnTxt;
	public Image playBtn;

	public Text unknown;

	private PortalPanelInfo pInfo;

	void Start()
	{
		originPos = transform.position;

		pInfo = new PortalPanelInfo();
	}

	public void Init(int zId)
	{
		ZoneManager.instance.LoadPortalPanelFromCSV(zId, pInfo);
		zName.text = TextManager.instance.GetLocalText(pInfo.nameIndex);

		// Opened portals get a red button and ready ones a white button; a portal that is neither
		// keeps only the name and the unknown text.
		if (portal.GetOpened())
		{
			playBtn.enabled = true;
			playBtnTxt.enabled = true;
			playBtn.color = Color.red;
			playBtnTxt.text = TextManager.instance.GetLocalText(150);
		}
		else if (portal.GetReady())
		{
			playBtn.enabled = true;
			playBtnTxt.enabled = true;
			playBtn.color = Color.white;
			playBtnTxt.text = TextManager.instance.GetLocalText(151);
		}
		else
		{
			playBtn.enabled = false;
			playBtnTxt.enabled = false;
			unknown.enabled = true;
			unknown.text = TextManager.instance.GetLocalText(152);
			monLev.enabled = false;
			eleTxt.enabled = false;
			eleImg.enabled = false;
			return;
		}

		unknown.enabled = false;
		monLev.enabled = true;
		eleTxt.enabled = true;
		eleImg.enabled = true;

		monLev.text = TextManager.instance.GetLocalText(149) + ". " + pInfo.minLev.ToString() + "~" + pInfo.maxLev.ToString();
		eleTxt.text = TextManager.instance.GetLocalText(148) + " :";
		// element holds the kind in its tens and the level in its ones: 23 becomes fire3, and an
		// unlisted kind falls back to land0.
		eleImg.sprite = DataManager.instance.LoadElementIcon(GetElementString(pInfo.element / 10, pInfo.element % 10));
	}

	public void InitPosition()
	{
		transform.position = originPos;
	}

	public void SetPortal(GameObject _portal)
	{
		portal = _portal.GetComponent<PortalButton>();
	}

	public void PlayPortal()
	{
		portal.MoveScene();
	}

	string GetElementString(int el, int lev)
	{
		switch (el)
		{
			case 1:
				return "wind" + lev.ToString();
			case 2:
				return "fire" + lev.ToString();
			case 3:
				return "water" + lev.ToString();
			case 4:
				return "land" + lev.ToString();
			default:
				return "land0";
		}
	}
}
