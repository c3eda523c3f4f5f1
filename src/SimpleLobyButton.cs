/*
 * Lobby button whose buttonType picks one action on mouse down. Start caches the target each type
 * needs: the parent's CrewSlot for CrewExpand, and the CraftItem on the second child of
 * ItemManager's tradeTask for CraftInfoCancle. Every other type caches the inventory's
 * CrewControl. PortalPlay instead looks up the PortalPanel two parents up at click time. While a
 * lobby tutorial runs, only PortalPlay reacts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleLobyButton : MonoBehaviour {

    public enum ButtonType
    {
        None,
        CrewExpand,
        CrewSpecCancle,
        SelectLeader,
        SkillUpgrade,
        Enhance,
        CraftInfoCancle,
        SpecTabMain,
        SpecTabSkill,
        SkillSelect,
        PortalPlay
    }
    public ButtonType buttonType;

    CrewSlot crewSlot;
    CrewControl crewControl;
    CraftItem craftItem;
    
    WaitForSeconds buttonDelay = new WaitForSeconds(0.1f);

    private void Start()
    {
        if (buttonType == ButtonType.CrewExpand)
        {
            crewSlot = transform.parent.GetComponent<CrewSlot>();
        }
        else if (buttonType == ButtonType.CraftInfoCancle)
        {
            craftItem = ItemManager.instance.tradeTask.transform.GetChild(1).GetComponent<CraftItem>();
        }
        else
        {
            crewControl = ItemManager.instance.inventory.crewControl.GetComponent<CrewControl>();
        }
    }

    private void OnMouseDown()
    {
        // TutorialLoby.CheckTutorial returns false while its tutorial is in progress, which blocks
        // every other type.
        if (TutorialLoby.instance.CheckTutorial() == false)
        {
            if (buttonType != ButtonType.PortalPlay)
            {
                return;
            }
        }
        // The None type matches no case and does nothing.
        switch(buttonType)
        {
            case ButtonType.CrewExpand:
                crewSlot.SetEquipLoby();
                crewSlot.SetCrewSpecPosition();
                crewSlot.SetExpandCrew(true);
                crewSlot.UpdateSpecInfo();
                // CrewExpand passes false here and the cancel coroutine passes true, so the two
                // reactions mirror each other.
                LobyPanel.instance.ReactionCrewExpand(false);
                break;
            case ButtonType.CrewSpecCancle:
                StartCoroutine(CrewSpecCancleButton());
                break;
            case ButtonType.SelectLeader:
                crewControl.SelectLeader();
                break;
            case ButtonType.SkillUpgrade:
                crewControl.UpgradeSkill(transform.parent.gameObject);
                break;
            case ButtonType.Enhance:
                crewControl.EnhanceItem();
                break;
            case ButtonType.CraftInfoCancle:
                craftItem.UseCraftResult(false);
                break;
            case ButtonType.SpecTabMain:
                crewControl.UpdateSpecInfo(true);
                break;
            case ButtonType.SpecTabSkill:
                crewControl.UpdateSpecInfo(false);
                break;
            case ButtonType.SkillSelect:
                crewControl.SelectSkill(gameObject);
                break;
            case ButtonType.PortalPlay:
                transform.parent.parent.GetComponent<PortalPanel>().PlayPortal();
                break;
        }
    }

    IEnumerator CrewSpecCancleButton()
    {
        // Waits 0.1 s before resetting the crew spec view and reporting the collapse.
        yield return buttonDelay;
        crewControl.InitCrewSpec();
        LobyPanel.instance.ReactionCrewExpand(true);
    }
}
