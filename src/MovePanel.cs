/*
 * Moves a panel between fixed spots by setting its local position directly on each order. On Start
 * the resting spot (originPos) is fixed after a 35-unit shift left and, on notched screens, 20 up.
 * An inventory-type panel then derives two open spots from it, while a player panel derives a
 * 'dead' spot from activePos and hides its revive button. OrderMove picks an open or closed spot,
 * InitMove returns to rest unless a tutorial hold is on, and closing moves also re-enable the
 * ButtonPanel buttons on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovePanel : MonoBehaviour
{
    public PanelType panelType;
    public enum PanelType { Inventory, PlayerPanel}

    private Vector3 originPos;
    private Vector3 pDiePos;

    [System.NonSerialized]
    public float invenWidth;
    public Vector3 activePos;

    private float moveSpeed = 3f;
    private Vector3 targetPos;

    private Vector3 invenActPos;
    private Vector3 missionActPos;

    private bool isTuto;
    private bool isHold;

    public GameObject skillSlotA;
    public GameObject skillSlotB;
    public GameObject skillSlotC;
    WaitForSeconds rDelay = new WaitForSeconds(1.5f);
    

    public GameObject reliveBtn;

    // Start is called before the first frame update
    void Start()
    {
        transform.localPosition += Vector3.left * 35f;
        if (UIManager.instance.isNotch)
        {
            transform.localPosition += Vector3.up * 20f;
        }

        targetPos = originPos = transform.localPosition;

        if (panelType == PanelType.Inventory)
        {
            // Open spots lie left of rest: with origin x 0 and invenWidth 300, the inventory spot
            // is x -300 and the mission spot x -400.
            invenActPos = new Vector3(originPos.x - invenWidth, originPos.y, 0f);
            missionActPos = new Vector3(originPos.x - 400f, originPos.y, 0f); // key value

            if (TutorialMain.instance.CheckTutorial())
            {
                // During a tutorial the panel starts 200 units right of its rest spot, and isHold
                // keeps InitMove from pulling it back.
                targetPos += Vector3.right * 200f; // hide mission panel option
                isTuto = true;
                isHold = true;
            }
        }
        else
        {
            // Computed once from activePos as it stands at Start, so a later change to activePos
            // does not move this spot.
            pDiePos = activePos + Vector3.left * 100f;
            reliveBtn.SetActive(false);
        }

        transform.localPosition = targetPos;
    }

    public void SetHold(bool hold)
    {
        isHold = hold;
    }
    public void TutorialEnd()
    {
        isHold = false;
        isTuto = false;
    }

    public void OrderMove(bool open, int pType, bool isPlayerD)
    {
        // pType 1 and 2 choose which open spot activePos holds; any other value keeps the current
        // activePos.
        if(pType == 1)
            activePos = invenActPos;
        else if(pType == 2)
            activePos = missionActPos;

        if (open)
        {
            targetPos = activePos;
        }
        else
        {
            if (panelType == PanelType.Inventory) // if inventory
                targetPos = originPos;
            else
            {
                if (isPlayerD) // even I click 'resurrection' btn
                {
                    targetPos = originPos;
                    reliveBtn.SetActive(false);
                }
                else // pPanel nothing to do if I can resu
                {
                    // A player panel closed without isPlayerD goes to the dead spot, 100 units
                    // left of activePos, and the revive button appears 1.5 seconds later through
                    // the coroutine.
                    targetPos = pDiePos;
                    StartCoroutine("SetResurrectionButton");
                }
            }
        }

        transform.localPosition = targetPos;
        if (pType > 0 && !open)
        {
            ResetInvenButton();
        }            
    }

    public void InitMove()
    {
        // Only the pair of tutorial and hold blocks the reset; once TutorialEnd or SetHold(false)
        // runs, the panel returns to rest.
        if (isTuto && isHold) return;

        targetPos = originPos;
        transform.localPosition = originPos;
        ResetInvenButton();
    }

    public void InitSkillSlot(PlayerParams _param)
    {
        skillSlotA.GetComponent<SkillParams>().InitParam(_param.skillA, _param.skillALev);
        skillSlotB.GetComponent<SkillParams>().InitParam(_param.skillB, _param.skillBLev);
        skillSlotC.GetComponent<SkillParams>().InitParam(_param.skillC, _param.skillCLev);
    }

    public void OrderSkillSlot(bool open)
    {
        skillSlotA.GetComponent<SkillSlot>().UseSlot(open);
        skillSlotB.GetComponent<SkillSlot>().UseSlot(open);
        skillSlotC.GetComponent<SkillSlot>().UseSlot(open);
    }

    IEnumerator SetResurrectionButton()
    {
        yield return rDelay;
        reliveBtn.SetActive(true);
    }

    private void ResetInvenButton() // by start, move back
    {
        transform.GetComponent<ButtonPanel>().AllButtonActive();
    }
}
