/*
 * Gives objects one shared facing rotation: the main player works it out from the camera's height
 * and distance and stores it in GameManager, and other objects copy whatever value is stored when
 * their own Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BillboardStart : MonoBehaviour {

    public bool mainPlayer;

    void Start()
    {
        if(mainPlayer)
        {
            StartCoroutine("BillboardObject");
        }
        else
        {
            transform.rotation = GameManager.instance.billboardRot;
        }
    }

    IEnumerator BillboardObject()
    {
        yield return null;

        // The direction is (0, -height, dist); with height 6 and dist 6 it is (0,-6,6), tilted 45
        // degrees down toward +z.
        Vector3 viewDir = Vector3.zero - new Vector3(0f, Camera.main.GetComponent<CameraControl>().height, Camera.main.GetComponent<CameraControl>().dist * -1);

        Quaternion q = Quaternion.LookRotation(viewDir);

        GameManager.instance.billboardRot = q;
        transform.rotation = q;

    }
}
