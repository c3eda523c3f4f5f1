/*
 * On Start, hands this object's AudioSource to SoundManager as its ambient sound source.
 */
using UnityEngine;

using UnityEngine.Rendering;


public class ReloadShaderToEditor : MonoBehaviour {

    public ReloadShaderToEditor()
    {

    }

    void Awake()
    {
    }

    void Start()
    {
        SoundManager.instance.sndAmbient = gameObject.GetComponent<AudioSource>();
    }
}
