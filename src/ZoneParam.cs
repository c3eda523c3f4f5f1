/*
 * Data holder filled by ZoneManager's CSV loads, then read by zone and portal code.
 */
using UnityEngine;

public class ZoneParam : MonoBehaviour {

    public string nextScene;
    public int nameIndex;
    public string miniMap;
    public int spawnID;
}
