/*
 * Draws a floating damage, heal, miss or experience number from up to five digit renderers, then
 * lets it rise and shrink for two seconds before hiding itself for reuse. SetBlock is the setup
 * that records the critical backdrop's resting spot and hides everything. Init places the number
 * with a small random offset, picks a color and extra markers from the status code, reactivates
 * the object and draws the digits. LateUpdate moves it up and decays its scale each frame, and
 * when life runs out InitInfo hides all parts and resets the color to white before the object is
 * switched off.
 */
using UnityEngine;

public class NumbersRenderer : MonoBehaviour
{
    [Range(0, 99999)]
    public int _value;

    public SpriteRenderer missBlock;
    public SpriteRenderer expBlock;
    public SpriteRenderer combo;
    public SpriteRenderer criBack;
    /// <summary>
    /// Set by the critical statuses 2, 3 and 5; Render shows criBack only while it is true.
    /// </summary>
    private bool isCri;
    private Vector3 blockPos;
    private Vector3 backOriginPos;

    public Transform bPos; // for position in scene

    [SerializeField]
    private NumberRenderer[] _numberRenderers = new NumberRenderer[5];


    public int Value
    {
        set
        {
            _value = value;
        }
        get { return _value; }
    }
    /// <summary>
    /// Seconds left before the number is hidden; Init restores it to 2.
    /// </summary>
    private float life = 2f;

    /// <summary>
    /// Color applied to every digit by Render; InitInfo sets it to white and only some statuses in
    /// Init change it, so statuses 1 and 3 draw white.
    /// </summary>
    Color blockC = Color.black;
    Color healC = new Color(0.3f, 1f, 0.1f);
    Color expC = new Color(0.1f, 0.8f, 1f);
    Vector3 originScale = Vector3.one;

    // for pool setup
    public void SetBlock()
    {
        backOriginPos = criBack.transform.localPosition;
        InitInfo();
    }

    private void InitInfo()
    {
        for (int i = 0; i < 5; i++)
        {
            _numberRenderers[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        blockC = Color.white;
        missBlock.enabled = false;
        expBlock.enabled = false;
        combo.enabled = false;
        criBack.enabled = false;
        isCri = false;
        criBack.transform.localPosition = backOriginPos;
    }

    // when initiate
    public void Init(Vector3 pos, int dam, int status)
    {
        blockPos = pos;
        life = 2f;

        Value = dam;

        // Shifts x and z by up to 0.1 either way, so numbers spawned at the same point do not
        // overlap exactly.
        blockPos.x = blockPos.x + Random.Range(0.1f, -0.1f);
        blockPos.z = blockPos.z + Random.Range(0.1f, -0.1f);
        transform.position = blockPos;
        // Starts at three times normal size, or six for status 5; Moving then shrinks it back each
        // frame.
        transform.localScale = originScale * 3f;

        switch (status)
        {
            case -1: // miss
                // A miss tints the miss block with the current blockC, which is white after
                // InitInfo; Render shows the block only when the value is -1.
                missBlock.color = blockC;
                break;
            case 0: // damage to me
                blockC = Color.red;
                break;
            case 1: // damage
                break;
            case 2: // critical damage to me
                blockC = Color.red;
                isCri = true;
                break;
            case 3: // critical damage
                isCri = true;
                break;
            case 4:
                combo.enabled = true;
                blockC = Color.yellow;
                combo.color = blockC;
                break;
            case 5:
                transform.localScale = originScale * 6f;
                combo.enabled = true;
                blockC = Color.yellow;
                combo.color = blockC;
                isCri = true;
                break;
            case 10: // hp recover
                blockC = healC;
                break;
            case 11: // exp
                blockC = expC;
                expBlock.enabled = true;
                expBlock.color = expC;
                break;
            default:
                Debug.Log("color exception!!!");
                blockC = Color.black;
                break;
        }

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        Render();
    }

    void LateUpdate()
    {
        Moving();

        life -= Time.deltaTime;

        // Hiding and resetting every part here leaves the pooled object ready for its next Init.
        if (life < 0)
        {
            InitInfo();
            gameObject.SetActive(false);
        }
    }

    private void Moving()
    {
        transform.position += Vector3.up * Time.deltaTime * 2f;
        // size reset
        if (transform.localScale.x > originScale.x)
        {
            // Scale falls by 10 percent each frame and snaps to normal once it reaches it; from 3
            // that takes about eleven frames.
            transform.localScale *= 0.9f;
        }
        else
        {
            transform.localScale = originScale;
        }
    }
    private void Render()
    {
        for (int i = 0; i < 5; i++)
        {
            _numberRenderers[i].GetComponent<SpriteRenderer>().color = blockC;
        }

        int numberLength;

        if(_value == -1) // miss
        {
            numberLength = -1;
        }
        else if(_value == 0)
        {
            numberLength = 0;
        }
        else // normal
        {
            // Digit count from the base-10 log: 47 gives (int)1.67 + 1 = 2 and 305 gives 3. Values
            // above 99999 give 6 or more and match no case, so no digit shows.
            numberLength = (int)Mathf.Log10(_value) + 1; // ex) length 2, first idx 0, last idx 1
        }

        switch (numberLength)
        {
            case -1: // miss
                missBlock.enabled = true;
                break;
            case 0: // empty
                // Zero shows a single 0 in the middle slot, index 2, the same slot a one-digit
                // value uses.
                _numberRenderers[2].GetComponent<SpriteRenderer>().enabled = true;
                _numberRenderers[2].Value = 0;
                break;
            case 1:
                if (isCri)
                    criBack.enabled = true;
                _numberRenderers[2].GetComponent<SpriteRenderer>().enabled = true;
                _numberRenderers[2].Value = _value % 10;
                break;
            case 2:
                if (isCri)
                {
                    criBack.enabled = true;
                    criBack.transform.position = bPos.position;
                }
                _numberRenderers[2].GetComponent<SpriteRenderer>().enabled = true;
                // Two digits fill slots 2 and 3: 47 puts FloorToInt(4.7) = 4 in slot 2 and 47 % 10
                // = 7 in slot 3. For two and four digits a critical backdrop is also moved to
                // bPos.
                _numberRenderers[2].Value = Mathf.FloorToInt(_value * 0.1f);
                _numberRenderers[3].GetComponent<SpriteRenderer>().enabled = true;
                _numberRenderers[3].Value = _value % 10;
                break;
            case 3:
                if (isCri)
                    criBack.enabled = true;
                for (int i = 1; i < 4; i++)
                    _numberRenderers[i].GetComponent<SpriteRenderer>().enabled = true;
                // Three digits fill slots 1 to 3: 305 gives FloorToInt(3.05) = 3, FloorToInt(30.5)
                // % 10 = 0 and 5.
                _numberRenderers[1].Value = Mathf.FloorToInt(_value * 0.01f);
                _numberRenderers[2].Value = Mathf.FloorToInt(_value * 0.1f) % 10;
                _numberRenderers[3].Value = _value % 10;
                break;
            case 4:
                if (isCri)
                {
                    criBack.enabled = true;
                    criBack.transform.position = bPos.position;
                }
                for (int i = 1; i < 5; i++)
                    _numberRenderers[i].GetComponent<SpriteRenderer>().enabled = true;
                _numberRenderers[1].Value = Mathf.FloorToInt(_value * 0.001f);
                _numberRenderers[2].Value = Mathf.FloorToInt(_value * 0.01f) % 10;
                _numberRenderers[3].Value = Mathf.FloorToInt(_value * 0.1f) % 10;
                _numberRenderers[4].Value = _value % 10;
                break;
            case 5:
                if (isCri)
                    criBack.enabled = true;
                for (int i = 0; i < 5; i++)
                    _numberRenderers[i].GetComponent<SpriteRenderer>().enabled = true;
                // Five digits use every slot, from the ten-thousands in slot 0 to the ones in slot
                // 4.
                _numberRenderers[0].Value = Mathf.FloorToInt(_value * 0.0001f);
                _numberRenderers[1].Value = Mathf.FloorToInt(_value * 0.001f) % 10;
                _numberRenderers[2].Value = Mathf.FloorToInt(_value * 0.01f) % 10;
                _numberRenderers[3].Value = Mathf.FloorToInt(_value * 0.1f) % 10;
                _numberRenderers[4].Value = _value % 10;
                break;
        }
    }
}
