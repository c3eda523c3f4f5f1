/*
 * Pops up short text labels over a fighter: a localized skill name for one second, or a random hit
 * word or drain sound for half a second. All of these share one isHit flag, so only one pop-up
 * runs at a time. Skill names must first be registered by InitSkillActionIcon into five slots that
 * pair a skill id with its text. Timed buff sprites go to the first free image in buffImgs, whose
 * BuffIconAction component runs the countdown and hides the image again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionSkillIcon : MonoBehaviour
{

    private string skillA;
    private string skillB;
    private string skillC;
    private string skillD;
    private string skillE;
    private string hit1;
    private string hit2;
    private string hit3;
    private string hit4;
    private bool isHit = false;

    public GameObject actSkillFrame;
    public GameObject actHitFrame;
    private Text skillTxt;
    private Text hitTxt;
    public List<Image> buffImgs;
    private WaitForSeconds onceDelay = new WaitForSeconds(1.0f);
    private WaitForSeconds hitDelay = new WaitForSeconds(0.5f);
    /// <summary>
    /// Slot i holds the skill id that matches text field i; unregistered slots stay 0.
    /// </summary>
    private int[] ids = new int[5];

    private void Start()
    {
        actSkillFrame.SetActive(false);
        skillTxt = actSkillFrame.transform.GetChild(0).GetComponent<Text>();
        // hitTxt and the hit words exist only when actHitFrame is assigned, so ShowHitAction and
        // ShowDrainAction rely on that frame being set.
        if (actHitFrame != null)
        {
            actHitFrame.SetActive(false);
            hitTxt = actHitFrame.transform.GetChild(0).GetComponent<Text>();
            hit1 = TextManager.instance.GetLocalText(336);
            hit2 = TextManager.instance.GetLocalText(337);
            hit3 = TextManager.instance.GetLocalText(338);
            hit4 = TextManager.instance.GetLocalText(339);
        }
    }

    public void InitSkillActionIcon(int num, int id, int nameIndex)
    {
        // Only num values 1 to 5 register anything; any other value is ignored.
        switch (num)
        {
            case 1:
                ids[0] = id;
                skillA = TextManager.instance.GetLocalText(nameIndex);
                break;
            case 2:
                ids[1] = id;
                skillB = TextManager.instance.GetLocalText(nameIndex);
                break;
            case 3:
                ids[2] = id;
                skillC = TextManager.instance.GetLocalText(nameIndex);
                break;
            case 4:
                ids[3] = id;
                skillD = TextManager.instance.GetLocalText(nameIndex);
                break;
            case 5:
                ids[4] = id;
                skillE = TextManager.instance.GetLocalText(nameIndex);
                break;
        }
    }

    /// <summary>
    /// A skill name takes priority: it cuts off a running hit, drain or earlier skill pop-up, while
    /// hit and drain calls are dropped while isHit is set.
    /// </summary>
    public void ShowSkillAction(int id)
    {
        if(isHit)
        {
            StopCoroutine("OnceHit");
            StopCoroutine("OnceDrain");
            // OnceIcon is stopped too, so a second skill restarts the one-second timer instead of
            // an earlier coroutine hiding the new name early.
            StopCoroutine("OnceIcon");
            if (actHitFrame != null)
            {
                actHitFrame.SetActive(false);
            }
        }
        isHit = true;
        StartCoroutine("OnceIcon", id);
    }

    public void ShowHitAction()
    {
        if (!isHit)
        {
            isHit = true;
            StartCoroutine("OnceHit");
        }
    }

    public void ShowDrainAction()
    {
        if (!isHit)
        {
            isHit = true;
            StartCoroutine("OnceDrain");
        }
    }

    private IEnumerator OnceIcon(int id)
    {
        // If id matches no slot, the label keeps whatever text it showed last; with duplicate ids
        // the first matching slot wins.
        for (int i = 0; i < ids.Length; ++i)
        {
            if (id == ids[i])
            {
                switch (i)
                {
                    case 0:
                        skillTxt.text = skillA;
                        break;
                    case 1:
                        skillTxt.text = skillB;
                        break;
                    case 2:
                        skillTxt.text = skillC;
                        break;
                    case 3:
                        skillTxt.text = skillD;
                        break;
                    case 4:
                        skillTxt.text = skillE;
                        break;
                }

                break;
            }
        }

        actSkillFrame.SetActive(true);
        yield return onceDelay;
        actSkillFrame.SetActive(false);
        // Clearing isHit here is what lets later hit and drain calls through again.
        isHit = false;
    }

    private IEnumerator OnceHit()
    {
        // Range(1, 5) yields 1 to 4, one value for each hit word.
        switch (Random.Range(1, 5))
        {
            case 1:
                hitTxt.text = hit1;
                break;
            case 2:
                hitTxt.text = hit2;
                break;
            case 3:
                hitTxt.text = hit3;
                break;
            case 4:
                hitTxt.text = hit4;
                break;
        }
        
        actHitFrame.SetActive(true);
        yield return hitDelay;
        actHitFrame.SetActive(false);
        isHit = false;
    }

    private IEnumerator OnceDrain()
    {
        // Range(1, 10) yields 1 to 9, so "..!" appears for 6 to 9, four times in nine.
        if(Random.Range(1, 10) > 5)
        {
            hitTxt.text = "..!";
        }
        else
        {
            hitTxt.text = "....";
        }

        actHitFrame.SetActive(true);
        yield return hitDelay;
        actHitFrame.SetActive(false);
        isHit = false;
    }

    public void SetBuffIcon(Sprite icon, float dTime)
    {
        for (int i = 0; i < buffImgs.Count; ++i)
        {
            // A disabled image marks a free slot; if every image is in use, the buff gets no icon.
            if (!buffImgs[i].enabled)
            {
                buffImgs[i].enabled = true;
                buffImgs[i].sprite = icon;
                buffImgs[i].gameObject.GetComponent<BuffIconAction>().SetIcon(dTime);
                break;
            }
        }
    }

    public void AllBuffStop()
    {
        for (int i = 0; i < buffImgs.Count; ++i)
        {
            // StopBuff returns at once for icons that are not showing, so idle slots are left
            // unchanged.
            buffImgs[i].gameObject.GetComponent<BuffIconAction>().StopBuff();
        }
    }
}
