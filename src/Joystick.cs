/*
 * On-screen joystick that jumps to where the pointer is pressed, turns drags into a direction
 * vector no longer than one, and moves its knob image to match. Releasing sends it back to its
 * start position and zeroes the input, which other code reads through GetHorizontalValue and
 * GetVerticalValue. A 0.1-second timer in Update limits how often drags are handled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

    private RawImage bgImg;
    private Image joystickImg;
    private Vector3 inputVector;

    Vector3 originPos;

    float timer;
    float delay = 0.1f;
    bool isDragOpen = true;

    void Start()
    {
        originPos = transform.position;
        if(TutorialMain.instance.CheckTutorial())
        {
            // During the tutorial the stick is moved 500 units to the left; originPos keeps the
            // real spot so that TutorialEnd can put it back.
            transform.position = originPos + Vector3.left * 500;
        }
        bgImg = GetComponent<RawImage>();
        joystickImg = transform.GetChild(0).GetComponent<Image>();
    }

    public void TutorialEnd()
    {
        transform.position = originPos;
    }

    public virtual void OnDrag(PointerEventData ped)
    {

        if (!isDragOpen)
            return;

        // Closing the gate here means at most one drag is handled per delay until Update reopens
        // it; the OnDrag call made from OnPointerDown is also skipped while the gate is shut.
        isDragOpen = false;

        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImg.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            pos.x = pos.x / bgImg.rectTransform.sizeDelta.x;
            pos.y = pos.y / bgImg.rectTransform.sizeDelta.y;

            // Dividing by the size and doubling maps half the rect to 1 when the pivot is centred;
            // with width 300, local x 75 gives 0.5 and the knob moves 0.5*100 = 50.
            inputVector = new Vector3(pos.x * 2, pos.y * 2, 0);
            inputVector = (inputVector.magnitude > 1) ? inputVector.normalized : inputVector;

            joystickImg.rectTransform.anchoredPosition =
                new Vector3(inputVector.x * (bgImg.rectTransform.sizeDelta.x / 3),
                inputVector.y * (bgImg.rectTransform.sizeDelta.y / 3));
        }

    }

    public virtual void OnPointerDown(PointerEventData ped)
    {

        transform.position = ped.position;
        GamePad.instance.SetGamePad(true);
        OnDrag(ped);
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        GamePad.instance.SetGamePad(false);
        transform.position = originPos;
        inputVector = Vector3.zero;
        joystickImg.rectTransform.anchoredPosition = Vector3.zero;
    }

    public float GetHorizontalValue()
    {
        return inputVector.x;
    }

    public float GetVerticalValue()
    {
        return inputVector.y;
    }

    void Update()
    {
        if(timer < delay)
        {
            timer += Time.deltaTime;
        }
        else
        {
            isDragOpen = true;
            timer = 0;
        }
    }

}
