/*
 * Drives one skill button for the main player or a companion. InitSlot reads the SkillParams on
 * the same object, loads its effect prefab, and registers the skill with the player's skill
 * controller and state machine under index 1, 2 or 3, taken from num % 3. Manual presses go
 * through ActiveButton and automatic use through ActiveAutoSkill; both route to PlayerFSM or
 * CompanionFSM by playerType and are blocked while skillCool is set. SetCoolTime starts the
 * countdown that Update runs each frame, which also blinks selectImg in auto mode. Start must run
 * before InitSlot, and InitSlot before UseSlot, since each uses references the earlier one caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillSlot : MonoBehaviour
{
    /// <summary>
    /// MainPlayer drives PlayerFSM; both companion values drive CompanionFSM.
    /// </summary>
    public enum PlayerType
    {
        MainPlayer = 0,
        CompanionA = 1,
        CompanionB = 2,
    }

    public PlayerType playerType = PlayerType.MainPlayer;

    /// <summary>
    /// The remainder of num mod 3 picks the skill position: 1 is First (index 1), 2 is Second
    /// (index 2) and 0 is Third (index 3), so num 4 is First and num 6 is Third.
    /// </summary>
    public int num;

    public GameObject player;
    private PlayerParams pParam;

    public Sprite emptyIcon;

    public Text levText;

    public Image coolImage;
    public Image selectImg;

    private bool selected = false;

    private bool isAuto = false;
    private float autoTimer = 0f;
    private Color autoFrame = Color.white;

    private bool buttonLock;

    /// <summary>
    /// skillCool blocks manual and auto use until skillTimer, started from coolTime, drops below
    /// zero.
    /// </summary>
    private bool skillCool;
    private bool isTuto;
    /// <summary>
    /// While isTuto is set, isHold makes ActiveButton ignore presses until SetHold(false) or
    /// TutorialEnd releases it.
    /// </summary>
    private bool isHold;
    private float coolTime;
    private float skillTimer;

    private Vector3 originPos;
    public Vector3 activePos;

    private SkillParams myparam;

    private GameObject effContainer;

    // Use this for initialization
    void Start()
    {
        if(TutorialMain.instance.CheckTutorial())
        {
            isHold = true;
            isTuto = true;
        }
        effContainer = GameObject.Find("EffectContainer");
        coolImage.enabled = false;
        originPos = transform.localPosition;
        myparam = GetComponent<SkillParams>();
    }

    public void SetHold(bool hold)
    {
        isHold = hold;
    }

    public void TutorialEnd()
    {
        isTuto = false;
        isHold = false;
    }

    public void InitSlot()
    {
        UpdateInfo(myparam.icon);

        pParam = player.GetComponent<PlayerParams>();

        coolTime = myparam.coolTime;

        // The prefab comes from Resources under Effect/skill/ and is parented to EffectContainer,
        // then registered with the matching SkillControl on the player and with its own
        // SkillAction, using the same num % 3 mapping as below.
        if (myparam.prefab != string.Empty)
        {
            var effector = Instantiate(Resources.Load("Effect/skill/" + myparam.prefab) as GameObject, effContainer.transform);
            if (num % 3 == 2)
            {
                player.GetComponent<SkillControlSecond>().InitEffector(effector);
                effector.GetComponent<SkillAction>().InitController(SkillAction.SlotType.Second, player);
            }
            else if (num % 3 == 1)
            {
                player.GetComponent<SkillControlFirst>().InitEffector(effector);
                effector.GetComponent<SkillAction>().InitController(SkillAction.SlotType.First, player);
            }
            else
            {
                player.GetComponent<SkillControlThird>().InitEffector(effector);
                effector.GetComponent<SkillAction>().InitController(SkillAction.SlotType.Third, player);
            }
        }


        // Any remainder other than 2 or 0 falls to index 1.
        if (num % 3 == 2)
        {
            player.GetComponent<SkillControlSecond>().InitStatus(2);
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().InitSkill(2, myparam);
            else
                player.GetComponent<CompanionFSM>().InitSkill(2, myparam);
        }
        else if (num % 3 == 0)
        {
            player.GetComponent<SkillControlThird>().InitStatus(3);
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().InitSkill(3, myparam);
            else
                player.GetComponent<CompanionFSM>().InitSkill(3, myparam);
        }
        else
        {
            player.GetComponent<SkillControlFirst>().InitStatus(1);
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().InitSkill(1, myparam);
            else
                player.GetComponent<CompanionFSM>().InitSkill(1, myparam);
        }

        UseSlot(true);
    }

    /// <summary>
    /// A dead player always sends the button back to originPos; a slot whose level gate fails
    /// returns without moving.
    /// </summary>
    public void UseSlot(bool open)
    {
        if (pParam.isDead)
        {
            transform.localPosition = originPos;
            return;
        }

        // The third skill unlocks at level 20 and the second at level 10, so at level 15 a num of
        // 5 moves while a num of 6 stays put.
        if (num%3 == 0 && pParam.level < 20)
        {
            return;
        }

        if (num%3 == 2 && pParam.level < 10)
        {
            return;
        }

        if (open)
        {
            transform.localPosition = activePos;
        }
        else
        {
            transform.localPosition = originPos;
        }
    }

    public void ActiveButton()
    {
        if (isTuto && isHold)
        {
            return;
        }

        // SetRunSkill is reported before the cooldown and death checks, so it runs even when the
        // skill then does not fire.
        if (isTuto)
        {
            TutorialMain.instance.SetRunSkill();
        }

        if (skillCool || player.GetComponent<PlayerParams>().isDead)
        {
            return;
        }

        // Buff skills target the player itself; other skills use the focused enemy, else
        // SelectSkillTarget(4f), and call ShowMessage(1) when neither gives a target.
        if (myparam.type == SkillParams.SkillType.Buff)
        {
            ActiveSelectSkill(player);
        }
        else
        {
            var target = GameManager.instance.focusEnemy;

            if (target == null)
            {
                target = GameManager.instance.SelectSkillTarget(4f);
            }

            if (playerType == PlayerType.MainPlayer)
            {
                if (target == null)
                    UIManager.instance.ShowMessage(1);
                else
                    player.GetComponent<PlayerFSM>().SelectSkillAttack(myparam, num, target);
            }
            else
            {
                if (target == null)
                {
                    UIManager.instance.ShowMessage(1);
                }
                else
                    player.GetComponent<CompanionFSM>().SelectSkillAttack(myparam, num, target);
            }
        }
    }

    public void ActiveSelectSkill(GameObject target)
    {
        if (myparam.type == SkillParams.SkillType.Buff)
        {
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().SelectSkillBuff(myparam, num, target);
            else
                player.GetComponent<CompanionFSM>().SelectSkillBuff(myparam, num, target);
        }
        else
        {
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().SelectSkillAttack(myparam, num, target);
            else
                player.GetComponent<CompanionFSM>().SelectSkillAttack(myparam, num, target);
        }
    }

    public void ActiveAutoSkill()
    {
        if (skillCool || myparam.autoLock)
        {
            return;
        }

        if (player.GetComponent<PlayerParams>().isDead)
        {
            return;
        }

        if (playerType == PlayerType.MainPlayer)
        {
            if (!player.GetComponent<PlayerFSM>().GetAutoSkillReady())
            {
                return;
            }
        }
        else
        {
            if (!player.GetComponent<CompanionFSM>().GetAutoSkillReady())
            {
                return;
            }
        }

        // autoLock is set before dispatch so later calls return early until SetCoolTime or the end
        // of the countdown clears it.
        myparam.autoLock = true;
        if (myparam.type == SkillParams.SkillType.Buff)
        {
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().AutoSkillBuff(myparam, num);
            else
                player.GetComponent<CompanionFSM>().AutoSkillBuff(myparam, num);
        }
        else
        {
            if (playerType == PlayerType.MainPlayer)
                player.GetComponent<PlayerFSM>().AutoSkillAttack(myparam, num);
            else
                player.GetComponent<CompanionFSM>().AutoSkillAttack(myparam, num);
        }
    }

    public void SetSelect(bool set)
    {
    }

    /// <summary>
    /// autoLock can be released here because skillCool now blocks reuse.
    /// </summary>
    public void SetCoolTime()
    {
        skillCool = true;
        myparam.autoLock = false;
        skillTimer = coolTime;
        coolImage.enabled = true;
    }

    /// <summary>
    /// The icon sits on the second child; skill level 10 reads Max, other positive levels read +n,
    /// and 0 or less shows nothing.
    /// </summary>
    private void UpdateInfo(Sprite img)
    {
        transform.GetChild(1).GetComponent<Image>().sprite = img;

        var skillLev = myparam.skillLev;

        if (skillLev == 10)
        {
            levText.text = "Max";
        }
        else if (skillLev > 0)
        {
            levText.text = "+" + skillLev;
        }
        else
        {
            levText.text = string.Empty;
        }
    }

    private void SkillCooltime()
    {
        if (!skillCool)
        {
            return;
        }

        skillTimer -= Time.deltaTime;
        // The fill runs from 1 to 0: with coolTime 5, two seconds in skillTimer is 3 and the fill
        // is 0.6. The cooldown ends once the timer goes below zero.
        coolImage.fillAmount = skillTimer / coolTime;

        if (skillTimer < 0)
        {
            coolImage.enabled = false;
            skillCool = false;
            myparam.autoLock = false;
        }
    }

    public void ToggleAutoState(bool auto)
    {
        if(myparam == null)
        {
            isAuto = auto;
        }
        else
        {
            isAuto = auto;
        }

        // With autoTimer at 0 the next SetAutoSelect frame shows full alpha and then restarts the
        // blink from 1.
        autoTimer = 0f;

        if(auto)
        {
            autoFrame.a = 1f;
        }
        else
        {
            autoFrame.a = 0f;
        }
        selectImg.color = autoFrame;
    }

    /// <summary>
    /// Blinks the frame once per second: alpha is |2·autoTimer − 1|, so a timer of 1 gives 1, 0.75
    /// gives 0.5, 0.5 gives 0 and 0 gives 1 again; a negative timer resets to 1 without drawing
    /// that frame.
    /// </summary>
    private void SetAutoSelect()
    {
        if(!isAuto)
        {
            return;
        }

        if(autoTimer < 0f)
        {
            autoTimer = 1f;
        }
        else
        {
            var alpha = autoTimer * 2f;
            if(alpha > 1f)
            {
                autoFrame.a = alpha - 1f;
            }
            else
            {
                autoFrame.a = 1f - alpha;
            }
            selectImg.color = autoFrame;
            autoTimer -= Time.deltaTime;
        }
    }

    // Update is called once per frame
    void Update()
    {
        SkillCooltime();
        SetAutoSelect();
    }
}
