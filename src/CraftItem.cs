/*
 * Runs a two-step crafting panel. RecombineElement checks resources and draws four random seed
 * amounts summing to maxNum. It assigns them in shuffled order to elements 1 to 4, scales each by
 * a rank-based rate into a cost, and shows the costs and a gold fee. RunCraftItem then needs that
 * draw, a free item slot and enough resources before ItemDataManager builds the item from the
 * element with the largest seed. SuccessCraft and FailCraftItem fill the result panel with the
 * outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CraftItem : MonoBehaviour
{
    /// <summary>
    /// Number of elements. Start fills elements with the indices 0..3, and each draw makes one seed
    /// per index.
    /// </summary>
    int elementCount = 4;

    public GameObject craftResult;
    ItemParams craftParam;
    public Text resultTxt;
    public Text itemNameTxt;
    public Text resultMsgTxt;
    public Image resultImg;

    public Text recombFee;
    public Text windel;
    public Text fireel;
    public Text waterel;
    public Text landel;
    public Image rcBtnImg;
    public Text rcBtnTxt;
    public Text feeText;
    public Image mBtnImg;
    public Text mBtnTxt;
    public Text subjTxt;

    int craftRank;

    /// <summary>
    /// Cost and raw seed per element from the last draw. RunCraftItem spends the value fields and
    /// feeGold.
    /// </summary>
    int feeGold = 0;
    int valueWind = 0;
    int valueFire = 0;
    int valueWater = 0;
    int valueLand= 0;
    int seedWind = 0;
    int seedFire = 0;
    int seedWater = 0;
    int seedLand = 0;

    /// <summary>
    /// Element id, 1 to 4, that holds the largest seed. It is passed to the seed CSV loader.
    /// </summary>
    int firstElement;

    // 조합 개수
    int maxNum = 100;

    /// <summary>
    /// Keeps its previous value unless the rank is 1 to 5.
    /// </summary>
    float craftRate = 0.2f;

    public List<Seed> seeds = new List<Seed>();
    public List<int> elements = new List<int>();

    void Start()
    {
        for (int i = 0; i < elementCount; i++)
        {
            elements.Add(i);
        }

        craftParam = craftResult.GetComponent<ItemParams>();
        UseCraftResult(false);

        RecombineReset();

        rcBtnImg.color = Color.red;
        rcBtnTxt.text = TextManager.instance.GetLocalText(136);
        mBtnImg.color = Color.white;
        mBtnTxt.text = TextManager.instance.GetLocalText(137);
        subjTxt.text = TextManager.instance.GetLocalText(194);
    }

    public void UseCraftResult(bool use)
    {
        craftResult.SetActive(use);
    }

    // 정수 생성 ------------------------------------
    public void RecombineElement()
    {
        LobyPanel.instance.msgBox.GetComponent<MessageTool>().InitLobyTrade();

        // Checks zero elements plus maxNum in the argument that RunCraftItem fills with feeGold.
        // Only result 1 stops the draw.
        int check = ItemManager.instance.CheckCraftResource(0,0,0,0,maxNum);
        if (check == 1)
        {
            FailCraftItem(1);
            return;
        }

        // Clears the old draw first, because RandomSeedValue sizes each draw from the seeds
        // already listed.
        RecombineReset();
        UseCraftResult(false);

        // Shuffling sets which element gets which draw, so the element that takes the final
        // remainder varies.
        Utility.ShuffleList<int>(elements);

        craftRank = ItemManager.instance.GetCraftRank();

        // At rank 3, for example, a seed of 40 costs (int)(40 * 2.83) = 113.
        switch (craftRank)
        {
            case 1:
                craftRate = 0.23f;
                break;
            case 2:
                craftRate = 1.37f;
                break;
            case 3:
                craftRate = 2.83f;
                break;
            case 4:
                craftRate = 5.71f;
                break;
            case 5:
                craftRate = 10.83f;
                break;
        }

        foreach (int i in elements)
        {
            Seed newSeed = new Seed();
            // RandomSeedValue returns units of 5, so every seed is a multiple of 5.
            newSeed.seed = RandomSeedValue() * 5;
            newSeed.value = (int)(newSeed.seed * craftRate);
            newSeed.element = i + 1;

            seeds.Add(newSeed);
        }

        // Ascending order puts the largest seed at index 3. List.Sort is unstable, so ties land in
        // no fixed order.
        seeds.Sort(delegate (Seed a, Seed b) {
            return a.seed.CompareTo(b.seed);
        });

        // Looks elements up by id, so the sort order does not affect these fields.
        Seed wind = seeds.Find(a => a.element == 1);
        seedWind = wind.seed;
        valueWind = wind.value;
        windel.text = valueWind.ToString();

        Seed fire = seeds.Find(a => a.element == 2);
        seedFire = fire.seed;
        valueFire = fire.value;
        fireel.text = valueFire.ToString();

        Seed water = seeds.Find(a => a.element == 3);
        seedWater = water.seed;
        valueWater = water.value;
        waterel.text = valueWater.ToString();

        Seed land = seeds.Find(a => a.element == 4);
        seedLand = land.seed;
        valueLand = land.value;
        landel.text = valueLand.ToString();

        // The fee grows with the square of the rank: rank 3 gives 9 * 1000 = 9000.
        feeGold = (int)(Mathf.Pow(craftRank, 2) * 1000);
        feeText.text = feeGold.ToString();

        firstElement = seeds[3].element;

        mBtnImg.color = Color.red;
    }

    /// <summary>
    /// Emptying seeds makes RunCraftItem treat the panel as having no draw. The shown values are
    /// blanked as well.
    /// </summary>
    void RecombineReset()
    {
        seeds = new List<Seed>();

        windel.text = "--";
        fireel.text = "--";
        waterel.text = "--";
        landel.text = "--";
        feeText.text = "---"; ;

        mBtnImg.color = Color.white;
    }

    // 제작 시작 -----------------------------------
    public void RunCraftItem()
    {
        LobyPanel.instance.msgBox.GetComponent<MessageTool>().InitLobyTrade();

        if (seeds.Count == 0)
        {
            FailCraftItem(4);
            return;
        }

        // -1 means no free slot, which is shown as message 3032.
        int emptyPos = ItemManager.instance.CheckItemPosition(-100, 1);

        if (emptyPos == -1)
        {
            FailCraftItem(3);
            return;
        }
        int check = ItemManager.instance.CheckCraftResource(valueWind, valueFire, valueWater, valueLand, feeGold);
        // 0 means the resources suffice. Any other code goes to FailCraftItem, which has texts for
        // codes 1 to 4 and leaves the message as it was otherwise.
        if (check == 0)
            ItemDataManager.instance.LoadCraftSeedFromCSV(firstElement, craftRank, emptyPos);
        else
            FailCraftItem(check);
    }

    void FailCraftItem(int num)
    {
        UseCraftResult(true);
        resultTxt.color = Color.white;
        resultTxt.text = TextManager.instance.GetLocalText(138);
        itemNameTxt.text = string.Empty;
        resultImg.enabled = false;
        switch (num)
        {
            case 1:
                resultMsgTxt.text = TextManager.instance.GetLocalText(3030);
                break;
            case 2:
                resultMsgTxt.text = TextManager.instance.GetLocalText(3031);
                break;
            case 3:
                resultMsgTxt.text = TextManager.instance.GetLocalText(3032);
                break;
            case 4:
                resultMsgTxt.text = TextManager.instance.GetLocalText(3033);
                break;
            default:
                break;
        }
    }

    public void SuccessCraft(ItemParams param, int tStat, bool isGreat)
    {
        // Clears the draw, so crafting again needs a new RecombineElement.
        RecombineReset();

        // Ids 3001 to 4500 load as costumes and 101 to 3000 as weapons, both into craftParam. Any
        // other id leaves craftParam holding the previous item.
        if (param.id >3000 && param.id <= 4500)
            ItemDataManager.instance.LoadCostumeFromCSV(param.id, craftParam);
        else if(param.id > 100 && param.id <= 3000)
            ItemDataManager.instance.LoadWeaponFromCSV(param.id, craftParam);

        UseCraftResult(true);

        if(isGreat)
        {
            Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.3f, 0.3f);
            resultTxt.color = Color.yellow;
            resultTxt.text = TextManager.instance.GetLocalText(140);
            StartCoroutine("CraftImgBoom");
        }
        else
        {
            Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
            resultTxt.color = Color.white;
            resultTxt.text = TextManager.instance.GetLocalText(139);
        }

        resultImg.enabled = true;
        resultImg.sprite = craftParam.iconImage;
        itemNameTxt.text = TextManager.instance.GetLocalItemName(craftParam) + TextManager.instance.GetLocalItemType(craftParam.itemType);
        itemNameTxt.color = ItemManager.instance.GetTierColor(craftParam.tier);

        // Ids 4301 to 4400 show no spec text.
        if (param.id > 4300 && param.id < 4401)
        {
            resultMsgTxt.text = string.Empty;
        }
        else
        {
            resultMsgTxt.text = param.ReturnSpecTxt(1f, tStat);
        }
    }

    /// <summary>
    /// Shrinks the result icon from 2.5 to 1.2 at 3 per second, about 0.43 s, then holds it at 1.2.
    /// </summary>
    IEnumerator CraftImgBoom()
    {
        bool isRun = true;
        float scale = 2.5f;

        while (isRun)
        {
            if (scale > 1.2f)
            {
                scale -= Time.deltaTime * 3f;
            }
            else
            {
                scale = 1.2f;
                isRun = false;
            }

            resultImg.transform.localScale = Vector3.one * scale;
            yield return null;
        }
    }

    /// <summary>
    /// Splits maxNum / 5 = 20 units among the elements. The first draw is 1 to 17, the next two are
    /// 1 up to one less than what is left, and the last takes the rest. Draws of 6, 5 and 4 leave
    /// 5, giving seeds 30, 25, 20 and 25, which sum to 100.
    /// </summary>
    int RandomSeedValue()
    {
        int remaining = maxNum / 5;

        if (seeds.Count == 0)
        {
            return UnityEngine.Random.Range(1, remaining - 2);
        }
        else if(seeds.Count < elementCount-1)
        {
            for (int i=0;i<seeds.Count;i++)
            {
                // Dividing by 5 turns each stored seed back into the units it was drawn in.
                remaining -= (seeds[i].seed / 5);
            }

            // If earlier draws leave remaining at 1 or less, Random.Range returns 1, so the final
            // remainder can be zero or negative.
            return UnityEngine.Random.Range(1, remaining);
        }
        else
        {
            for (int i = 0; i < seeds.Count; i++)
            {
                remaining -= (seeds[i].seed / 5);
            }

            return remaining;
        }
    }
}
