/*
 * Singleton that lets the joystick switch ClickManager's joystick-running flag, on the same
 * GameObject, on and off, and read it back.
 */
using UnityEngine;

public class GamePad : MonoBehaviour {

    public static GamePad instance;
    public Joystick joystick;

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    public void SetGamePad(bool run)
    {
        GetComponent<ClickManager>().isRunJoystick = run;
    }

    public bool GetGamePad()
    {
        return GetComponent<ClickManager>().isRunJoystick;
    }
}
