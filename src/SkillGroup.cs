/*
 * Drives the skill slots: it keeps the saved auto-skill switch, tracks which slot is chosen for a
 * manual cast, and fires automatic skills. Slots at indices 0, 3, 6 and so on are treated as the
 * player's and get the saved auto state; the others always get false. A manual cast takes two
 * calls: SetSelectSkill picks a 1-based slot and arms the ClickManager, then SelectTarget casts it
 * and clears the selection. While the player's FSM is in auto mode, Update fires auto skills about
 * once a second.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillGroup : MonoBehaviour
{
    public List<GameObject> skills;
    public GameObject click;
    private GameObject player;

    private float timer = 0f;
    private int selected = 0; // 0 is not selected
    private bool isTuto;

    /// <summary>
    /// Stored through PlayerPrefsX under a fixed key, so the switch persists in saved preferences
    /// and each read goes back to storage.
    /// </summary>
    private bool autoSkillToggle
    {
        set { PlayerPrefsX.SetBool("autoSkillToggle", value); }
        get { return PlayerPrefsX.GetBool("autoSkillToggle", false); }
    }

    // Start is called before the first frame update
    void Start()
    {
        if(TutorialMain.instance.CheckTutorial())
        {
            isTuto = true;
        }

        // The controlled player is taken from the first slot, so skills must hold at least one
        // slot when Start runs.
        player = skills[0].GetComponent<SkillSlot>().player;
        SetToggleAutoState();
    }

    public void TutorialEnd()
    {
        isTuto = false;
    }

    void SetToggleAutoState()
    {
        for (int i = 0; i < skills.Count; i++)
        {
            if (i % 3 == 0) // only player
                skills[i].GetComponent<SkillSlot>().ToggleAutoState(autoSkillToggle);
            else // set nothing to companion
                skills[i].GetComponent<SkillSlot>().ToggleAutoState(false);
        }
    }
    public void AutoSkillOnOff()
    {
        // save key
        if (autoSkillToggle)
            autoSkillToggle = false;
        else
            autoSkillToggle = true;
        // View state toggle
        SetToggleAutoState();        
    }

    public void SetSelectSkill(int num, int type)
    {
        // Pressing the selected skill again unhighlights it, clears skillReady and clears
        // selected, so the next press selects it again.
        if (selected == num) // block when def select
        {
            skills[num - 1].GetComponent<SkillSlot>().SetSelect(false);
            click.GetComponent<ClickManager>().skillReady = false;
            selected = 0;
            return;
        }

        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].GetComponent<SkillSlot>().SetSelect(false);
        }

        skills[num - 1].GetComponent<SkillSlot>().SetSelect(true);
        selected = num;
        click.GetComponent<ClickManager>().skillReady = true;
        if (type == SkillParams.SkillType.Buff)
            click.GetComponent<ClickManager>().isSelf = true;
    }

    public void InitSelectSkill()
    {
        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].GetComponent<SkillSlot>().SetSelect(false);
        }
        selected = 0;
    }

    public void SelectTarget(GameObject target)
    {
        // Must follow a SetSelectSkill that left selected above zero, since selected is 1-based
        // and 0 means none.
        skills[selected - 1].GetComponent<SkillSlot>().ActiveSelectSkill(target);
        InitSelectSkill();
    }

    private void CheckAuto()
    {
        if (timer < 1.0f)
        {
            timer += Time.deltaTime;
        }
        else
        {
            // The timer restarts at zero once it passes a second, so auto skills fire about once
            // per second while auto mode is on.
            timer = 0;

            for (int i = 0; i < skills.Count; i++)
            {
                if (i % 3 == 0) // only player
                {
                    if (!skills[i].GetComponent<SkillSlot>().player.GetComponent<PlayerParams>().spawned)
                        continue;
                    if (autoSkillToggle)
                        skills[i].GetComponent<SkillSlot>().ActiveAutoSkill();
                }
            }
        }
    }

    private void ActionAuto()
    {
        for (int i = 0; i < skills.Count; i++)
        {
            if (i % 3 == 0) // only player
            {
                if (!skills[i].GetComponent<SkillSlot>().player.GetComponent<PlayerParams>().spawned)
                    continue;
                // Unlike CheckAuto this ignores the saved switch, so the action button fires auto
                // skills for every spawned player slot.
                skills[i].GetComponent<SkillSlot>().ActiveAutoSkill();
            }
        }
    }

    // button event
    public void ActiveActionButton()
    {
        if (isTuto) return;
        if (player.GetComponent<PlayerParams>().isDead)
        {
            return;
        }

        PlayerFSM playerFsm = player.GetComponent<PlayerFSM>();
        ActionAuto();

        // Auto skills are still fired while the player waits to attack or is casting; only the new
        // attack order is skipped.
        if (playerFsm.currentState == PlayerFSM.State.AttackWait ||
            playerFsm.currentState == PlayerFSM.State.Casting)
        {
            return;
        }

        GameObject target = GameManager.instance.SelectActionTarget(player);

        if (target == null)
            return;
        // action               
        click.GetComponent<ClickManager>().RunAction(target.transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (player.GetComponent<PlayerFSM>().isAuto)
            CheckAuto();
    }
}
