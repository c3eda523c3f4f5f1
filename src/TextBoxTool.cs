/*
 * Shows a tutorial text box next to a target, with one of four pointer arrows, and makes it bob
 * until AnimateEnd is called. SetTextBox picks the arrow and offset from a direction code, and
 * SetTextBoxEx uses a fixed upward-arrow layout. Both start a coroutine that moves the box back
 * and forth on each fixed step while run stays true.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBoxTool : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject upArrow;
    public GameObject DownArrow;

    /// <summary>
    /// Base distance of the box from its parent's origin, scaled per direction.
    /// </summary>
    public int magRate;

    bool run;

    public float speed;

    public Text comment;

    WaitForFixedUpdate fDelay = new WaitForFixedUpdate();

    public void SetTextBox(int gDir, float fSize, int comId)
    {
        string text = string.Empty;

        // Id 0 leaves the box empty instead of looking up text.
        if (comId != 0)
        {
            text = TextManager.instance.GetLocalTutoText(comId);
        }

        comment.text = text;

        Vector3 magPos = Vector3.zero;

        // Direction codes: 1 shows the left arrow with the box to the right, 3 shows the right
        // arrow with the box to the left, 2 shows the up arrow with the box below, and 4 shows the
        // down arrow with the box above. Any other code leaves the arrows unchanged and the offset
        // at zero.
        if (gDir == 1)
        {
            rightArrow.SetActive(false);
            leftArrow.SetActive(true);
            upArrow.SetActive(false);
            DownArrow.SetActive(false);

            magPos = Vector3.right * magRate;
        }

        else if (gDir == 3) 
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(true);
            upArrow.SetActive(false);
            DownArrow.SetActive(false);

            magPos = Vector3.left * magRate;
        }

        else if(gDir == 2)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            upArrow.SetActive(true);
            DownArrow.SetActive(false);

            magPos = Vector3.down * magRate * 0.66f;
        }

        else if (gDir == 4)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
            upArrow.SetActive(false);
            DownArrow.SetActive(true);

            magPos = Vector3.up * magRate * 0.66f;
        }

        // For example, magRate 100, fSize 1.5 and gDir 2 give (0, -99, 0).
        transform.localPosition = magPos * fSize;

        run = true;

        if (gDir == 1 || gDir == 3)
        {
            StartCoroutine("MoveHorizoneAnimate");
        }

        else
        {
            StartCoroutine("MoveVerticalAnimate");
        }
    }

    public void SetTextBoxEx(int comId)
    {
        string text = string.Empty;

        if (comId != 0)
        {
            text = TextManager.instance.GetLocalTutoText(comId);
        }

        comment.text = text;

        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        upArrow.SetActive(true);
        DownArrow.SetActive(false);

        // No size factor is applied here. For example, magRate 100 places the box at (-10, -66,
        // 0).
        transform.localPosition = Vector3.down * magRate * 0.66f;
        transform.localPosition += Vector3.left * magRate * 0.1f;

        run = true;

        StartCoroutine("MoveVerticalAnimate");
    }

    System.Collections.IEnumerator MoveHorizoneAnimate()
    {
        int i = 0;

        while (run)
        {
            transform.position += Vector3.right * speed;
            i++;

            // The box moves 21 steps in one direction and then 21 back. The sign of speed is kept
            // when the loop stops, so the next animation may start in the opposite direction.
            if (i > 20)
            {
                speed *= -1;
                i = 0;
            }

            yield return fDelay;
        }
    }

    System.Collections.IEnumerator MoveVerticalAnimate()
    {
        int i = 0;

        while (run)
        {
            transform.position += Vector3.up * speed;
            i++;

            if (i > 20)
            {
                speed *= -1;
                i = 0;
            }

            yield return fDelay;
        }
    }

    /// <summary>
    /// Each loop exits at its next check after the current fixed-step wait.
    /// </summary>
    public void AnimateEnd()
    {
        run = false;
    }
}
