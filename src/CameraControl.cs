/*
 * Follows a target from a fixed offset above and behind it, easing toward that point each
 * LateUpdate once InitFollowCamera has run, and can shake. Lobby cameras start following at once
 * with the assigned target. Zone cameras find the Player-tagged object only when InitFollowCamera
 * is called, and they start held, which blocks shaking, while the tutorial is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour {

    public enum Type { Zone, Loby }
    public Type cameraType;
    bool isRun;

    bool isHold;

    public Transform target;        // 따라갈 대상

    public float CameraSpeed = 1f;

    Vector3 offset = Vector3.zero;        // 거리

    public float dist = 6f;             // 카메라 앞뒤 
    public float height = 6f;            // 카메라 상하 

    void Start()
    {
        if(cameraType == Type.Loby)
        {
            InitFollowCamera();
        }
        else if(cameraType == Type.Zone)
        {
            if(TutorialMain.instance.CheckTutorial())
            {
                isHold = true;
            }
        }

    }

    public void SetHold(bool hold)
    {
        this.isHold = hold;
    }

    public void InitFollowCamera()
    {
        if(cameraType == Type.Zone)
        {
            target = GameObject.FindWithTag("Player").transform;
        }

        // The offset is (0,-height,dist), so target minus offset puts the camera height units up
        // and dist units back; with both at 6 it sits at target+(0,6,-6).
        offset.y = -height;
        offset.z = dist;

        transform.position = target.position - offset;

        transform.LookAt(target);

        isRun = true;
    }

    public void OnOffFollow()
    {
        isRun = !isRun;
    }

    public void ShakeCamera(float _amount, float _duration)
    {
        if (isHold)
            return;

        StartCoroutine(ShakeAction(_amount, _duration));
    }

    IEnumerator ShakeAction(float _amount, float _duration)
    {
        float timer = 0;
        while(timer <= _duration)
        {
            // Each frame moves the camera to a random point within _amount of its current
            // position, while LateUpdate keeps easing it toward the target.
            transform.localPosition = Random.insideUnitSphere * _amount + transform.position;
            timer += Time.deltaTime;
            yield return null;
        }

    }

    void LateUpdate()
    {
        if (!isRun) return;

        // The factor deltaTime*CameraSpeed covers a fraction of the remaining gap each frame, so
        // the camera slows as it gets close.
        transform.position = Vector3.Lerp(transform.position, target.position - offset, Time.deltaTime * CameraSpeed);

    }
}
