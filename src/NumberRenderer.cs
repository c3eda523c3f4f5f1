using UnityEngine;

// use this class when update needed
public class NumberRenderer : MonoBehaviour
{
    [Range(0, 9)]
    private int _value;

    [SerializeField]
    private SpriteRenderer _image;

    [SerializeField]
    private Sprite[] _sprites = new Sprite[10];


    public int Value
    {
        set
        {
            _value = value;
            Render();
        }
        get { return _value; }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void Render()
    {
        // Values outside the sprite table keep the previous sprite.
        if (0 <= _value && _value < _sprites.Length)
        {
            _image.sprite = _sprites[_value];
        }
    }
}
