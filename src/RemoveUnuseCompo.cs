/*
 * In Collider mode, Awake disables a collider on this object and on each child found; GetComponent
 * picks one Collider per object, so any extra colliders stay enabled.
 */
using UnityEngine;

public class RemoveUnuseCompo : MonoBehaviour {

    public enum UseType { Collider }
    public UseType useType;

    void Awake()
    {
        if (useType == UseType.Collider)
        {
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>())
            {
                if (t.gameObject.GetComponent<Collider>() != null)
                {
                    t.gameObject.GetComponent<Collider>().enabled = false;
                }
            }
        }
    }
}
