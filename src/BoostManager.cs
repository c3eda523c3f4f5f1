/*
 * Shows and drives four timed boosts in the fixed order Exp, Speed, Lucky, Power, which is also
 * the index order of allBoost, of ConfigManager.boostTimer and of item ids 31 to 34. InitBoost
 * restores boosts from saved timers and registers each active one with GameManager, and SetBoost
 * adds time through ConfigManager. CheckAllBoost does nothing until InitBoost has run; after that
 * it recomputes timers, turns expired boosts off and starts blinking icons whose time is nearly
 * out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoostManager : MonoBehaviour
{
    public enum BoostType
    {
        Exp,
        Speed,
        Lucky,
        Power
    }

    [System.NonSerialized]
    public BoostType bType;
    public Image boostExp;
    public Image boostSpeed;
    public Image boostLucky;
    public Image boostPower;

    private bool isLoaded = false;
    /// <summary>
    /// Filled in Start; the order must match BoostType and the timer list.
    /// </summary>
    private List<Image> allBoost = new List<Image>();
    private List<int> bTime = new List<int>();
    private ItemParams bParam;

    private void Start()
    {
        allBoost.Add(boostExp);
        allBoost.Add(boostSpeed);
        allBoost.Add(boostLucky);
        allBoost.Add(boostPower);
        bParam = GetComponent<ItemParams>();
        for(int i = 0; i < allBoost.Count; ++i)
        {
            allBoost[i].enabled = false;
        }
    }

    public void InitBoost()
    {
        isLoaded = true;
        bTime.Clear();
        // The loop indexes bTime by allBoost position, so the timer list needs at least four
        // entries.
        bTime.AddRange(ConfigManager.instance.boostTimer);
        for (int i = 0; i < allBoost.Count; ++i)
        {
            if(bTime[i] > 0)
            {
                allBoost[i].enabled = true;
                switch (i)
                {
                    case 0:
                        // The shared ItemParams gets the boost's item id before Init, so value is
                        // read for that item; every case reuses the same component.
                        bParam.id = 31;
                        bParam.Init();
                        GameManager.instance.SetBoostItem(bParam.id, bTime[i], bParam.value, false);
                        break;

                    case 1:
                        bParam.id = 32;
                        bParam.Init();
                        GameManager.instance.SetBoostItem(bParam.id, bTime[i], bParam.value, false);
                        break;

                    case 2:
                        bParam.id = 33;
                        bParam.Init();
                        GameManager.instance.SetBoostItem(bParam.id, bTime[i], bParam.value, false);
                        break;

                    case 3:
                        bParam.id = 34;
                        bParam.Init();
                        GameManager.instance.SetBoostItem(bParam.id, bTime[i], bParam.value, false);
                        break;
                }
                
                // Icons with less than 60 left start blinking to flag nearly used-up boosts.
                if (bTime[i] < 60)
                {
                    allBoost[i].transform.GetComponent<SimpleBlink>().BlinkStart(true);
                }
            }
        }
    }

    public void SetBoost(BoostType type, int t)
    {
        // t is multiplied by 60 before being added, so t = 5 adds 300 to that boost's timer.
        ConfigManager.instance.AddBoostTime(type, t * 60);

        switch (type)
        {
            case BoostType.Exp:
                allBoost[0].enabled = true;
                // Adding time ends any warning blink left over from a nearly expired boost.
                allBoost[0].transform.GetComponent<SimpleBlink>().EndBlink(true);
                break;

            case BoostType.Speed:
                allBoost[1].enabled = true;
                allBoost[1].transform.GetComponent<SimpleBlink>().EndBlink(true);
                break;

            case BoostType.Lucky:
                allBoost[2].enabled = true;
                allBoost[2].transform.GetComponent<SimpleBlink>().EndBlink(true);
                break;

            case BoostType.Power:
                allBoost[3].enabled = true;
                allBoost[3].transform.GetComponent<SimpleBlink>().EndBlink(true);
                break;
        }
    }

    // 부스트 확인.
    public void CheckAllBoost()
    {
        // Before InitBoost, bTime is empty and every allBoost icon is off, so there is nothing to
        // check.
        if(!isLoaded)
        {
            return;
        }

        ConfigManager.instance.CalAllBoostTime();
        bTime.Clear();
        bTime.AddRange(ConfigManager.instance.boostTimer);
        for (int i = 0; i < bTime.Count; ++i)
        {
            if (bTime[i] <= 0)
            {
                // Only icons still enabled are switched off, so each expired boost is reported to
                // GameManager once, with time and value 0.
                if (allBoost[i].enabled)
                {
                    allBoost[i].transform.GetComponent<SimpleBlink>().EndBlink(true);
                    allBoost[i].enabled = false;

                    switch (i)
                    {
                        case 0:
                            GameManager.instance.SetBoostItem(31, 0, 0, false);
                            break;

                        case 1:
                            GameManager.instance.SetBoostItem(32, 0, 0, false);
                            break;

                        case 2:
                            GameManager.instance.SetBoostItem(33, 0, 0, false);
                            break;

                        case 3:
                            GameManager.instance.SetBoostItem(34, 0, 0, false);
                            break;
                    }
                }
            }
            else
            {
                if(bTime[i] <= 60)
                {
                    allBoost[i].transform.GetComponent<SimpleBlink>().BlinkStart(true);
                }
            }
        }
    }
}
