/*
 * Adds each animation-event tick to a running sum and sends AttackCalculate to the parent
 * (SendAttackEnemy) or grandparent (SendAttackPlayer) only on calls where that sum is exactly 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class AniEventControl : MonoBehaviour
{
    public int sumP;
    public int sumM;
    public int sumMD;

    public float yOffset;

    public void SendAttackEnemy(int tic)
    {
        sumP = sumP + tic;
        
        if(sumP == 1)
            transform.parent.gameObject.SendMessage("AttackCalculate");
    }

    public void SendAttackPlayer(int tic)
    {
        sumM = sumM + tic;
        if (sumM == 1)
            transform.parent.parent.gameObject.SendMessage("AttackCalculate");
    }

}
