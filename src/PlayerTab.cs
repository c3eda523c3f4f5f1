/*
 * A tab for one player that opens that player's equipment panel in the parent PlayerPanel, unless
 * the player is dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTab : MonoBehaviour
{
    public Image portrait;
    public Text resurrect;
    public enum PlayerType { Leader, CompanionA, CompanionB }
    public PlayerType playerType;

    void Start()
    {
        // Only companion tabs get localized resurrect text.
        if (playerType != PlayerType.Leader)
            resurrect.text = TextManager.instance.GetLocalText(193);
    }

    public void Down()
    {
        switch (playerType)
        {
            case PlayerType.Leader:
                // Leader, CompanionA and CompanionB map to player indices 0, 1 and 2 for the death
                // check.
                if (GameManager.instance.CheckPlayerDead(0))
                {
                    return;
                }
                break;
            case PlayerType.CompanionA:
                if (GameManager.instance.CheckPlayerDead(1))
                {
                    return;
                }
                break;
            case PlayerType.CompanionB:
                if (GameManager.instance.CheckPlayerDead(2))
                {
                    return;
                }
                break;
        }
        GetComponentInParent<PlayerPanel>().UsePanel(playerType);
    }
}
