using UnityEngine;

/// <summary>
/// Logs 1 once when the object starts.
/// </summary>
public class test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log(1);
    }
}
