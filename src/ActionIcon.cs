/*
 * Shows a sprite above a character, either as a two-second pop-up or as a persistent icon.
 * ShowActionIcon picks a named action sprite, the parameterless overload picks a random numbered
 * one and ShowStartChase uses a fixed one, all loaded through DataManager. The once field, set by
 * the last ShowActionIcon call, chooses between OnceIcon, which hides itself after the delay, and
 * ContinuedIcon, which stays until StopActionIcon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionIcon : MonoBehaviour
{
    public enum ActionList
    {
        Avoid,
        Sleep,
        Charm,
        Silence
    }

    public ActionList actionList;
    private SpriteRenderer action;
    private bool isRun = false;
    private bool once = false;
    private WaitForSeconds onceDelay = new WaitForSeconds(2.0f);

    private void Start()
    {
        action = GetComponent<SpriteRenderer>();
        action.enabled = false;
    }

    public void ShowActionIcon(ActionList acList, bool once)
    {
        string file = null;
        switch (acList)
        {
            case ActionList.Avoid:
                file = "avoid";
                break;
            case ActionList.Charm:
                file = "charm"; 
                break;
            case ActionList.Sleep:
                file = "sleep";
                break;
            case ActionList.Silence:
                file = "silence";
                break;
        }

        action.sprite = DataManager.instance.LoadActionIcon(file);
        if (file == null)
        {
            return;
        }

        this.once = once;
        if (once)
        {
            StartCoroutine("OnceIcon");
        }
        else
        {
            // A persistent request first stops any pending OnceIcon, so its delayed hide cannot
            // switch the new icon off.
            StopCoroutine("OnceIcon");
            ContinuedIcon();
        }
    }

    public void ShowActionIcon()
    {
        once = true;
        // The integer Range excludes its upper bound, so num is 1 to 19 and the zero padding gives
        // names f01 through f19.
        int num = Random.Range(1, 20);
        string file;
        if (num < 10)
        {
            file = "f0" + num.ToString();
        }
        else
        {
            file = "f" + num.ToString();
        }

        action.sprite = DataManager.instance.LoadActionIcon(file);
        if (action.sprite == null)
        {
            return;
        }

        if (once)
        {
            StartCoroutine("OnceIcon");
        }
    }

    public void ShowStartChase()
    {
        action.sprite = DataManager.instance.LoadActionIcon("chase");
        if (action.sprite == null)
        {
            return;
        }

        // This reads the field left by the previous call; if the last ShowActionIcon was
        // persistent, only the sprite changes and visibility stays as it was.
        if (once)
        {
            StartCoroutine("OnceIcon");
        }
    }

    private IEnumerator OnceIcon()
    {
        isRun = true;
        action.enabled = true;
        action.transform.localScale = Vector3.one;
        yield return onceDelay;
        isRun = false;
        action.enabled = false;
    }

    private void ContinuedIcon()
    {
        isRun = true;
        action.enabled = true;
        action.transform.localScale = Vector3.one;
    }

    public void StopActionIcon()
    {
        isRun = false;
        action.enabled = false;
    }
}
