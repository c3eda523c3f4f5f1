/*
 * Keeps a rolling average of damage per CalDps call for the player and two companions, and shows
 * each average as a whole number in its Text. AddDps queues single hits for one source. Each
 * CalDps call folds every queue into one sample, keeps the last ten samples and averages them, so
 * the shown value is the average damage dealt between CalDps calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class DpsCalculator : MonoBehaviour {

    public static DpsCalculator instance;

    public float playerDPS;
    public UnityEngine.UI.Text pDps;
    public float compADPS;
    public UnityEngine.UI.Text cADps;
    public float compBDPS;
    public UnityEngine.UI.Text cBDps;

    List<float> pDams = new List<float>();
    List<float> playerDPSs = new List<float>();
    List<float> cADams = new List<float>();
    List<float> compADPSs = new List<float>();
    List<float> cBDams = new List<float>();
    List<float> compBDPSs = new List<float>();

    void Awake()
    {
        if (instance == null)
            instance = this;
    }


    /// <summary>
    /// 플레이어, 아군의 데미지입니다.
    /// </summary>
    /// <param name="playerType">0:플레이어, 1:아군A, 2:아군B</param>
    public void AddDps(int playerType, int dam)
    {

        // Any type other than 0, 1 or 2 is dropped without notice.
        switch (playerType)
        {
            // player
            case 0:
                pDams.Add(dam);
                break;

            // friend A
            case 1:
                cADams.Add(dam);
                break;

            // friend B
            case 2:
                cBDams.Add(dam);
                break;
        }
    }

    public void CalDps()
    {
        // If nobody dealt damage, the sample windows stay as they are; if only some sources dealt
        // damage, the others still receive a zero sample.
        if(pDams.Count == 0 && cADams.Count == 0 && cBDams.Count == 0)
        {
            return;
        }

        CalPlayerDps();
        CalCompADps();
        CalCompBDps();

    }

    void CalPlayerDps()
    {
        float sum = 0;

        for (int i = 0; i < pDams.Count; i++)
        {
            sum += pDams[i];
        }

        pDams.RemoveRange(0, pDams.Count);

        // Dropping the oldest sample keeps at most ten in the window; after the Add the count is
        // at least one, so the division below never divides by zero.
        if (playerDPSs.Count >= 10)
            playerDPSs.RemoveAt(0);

        playerDPSs.Add(sum);

        sum = 0;
        for (int i = 0; i < playerDPSs.Count; i++)
        {
            sum += playerDPSs[i];
        }

        // Example: samples 100, 200 and 0 give 300/3 = 100; the cast to int truncates, so 99.9
        // shows as 99.
        playerDPS = sum / playerDPSs.Count;

        pDps.text = ((int)playerDPS).ToString();
    }

    void CalCompADps()
    {
        float sum = 0;

        for (int i = 0; i < cADams.Count; i++)
        {
            sum += cADams[i];
        }

        cADams.RemoveRange(0, cADams.Count);

        if (compADPSs.Count >= 10)
            compADPSs.RemoveAt(0);

        compADPSs.Add(sum);

        sum = 0;
        for (int i = 0; i < compADPSs.Count; i++)
        {
            sum += compADPSs[i];
        }

        compADPS = sum / compADPSs.Count;

        cADps.text = ((int)compADPS).ToString();
    }

    void CalCompBDps()
    {
        float sum = 0;

        for (int i = 0; i < cBDams.Count; i++)
        {
            sum += cBDams[i];
        }

        cBDams.RemoveRange(0, cBDams.Count);

        if (compBDPSs.Count >= 10)
            compBDPSs.RemoveAt(0);

        compBDPSs.Add(sum);
        sum = 0;

        for (int i = 0; i < compBDPSs.Count; i++)
        {
            sum += compBDPSs[i];
        }

        compBDPS = sum / compBDPSs.Count;

        cBDps.text = ((int)compBDPS).ToString();
    }

}
