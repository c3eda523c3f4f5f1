/*
 * Pools damage-number objects. Awake claims the static instance if none is set and prebuilds
 * initDamBlock inactive copies. ShowDamagePosition reuses the first inactive copy, or instantiates
 * one when all are active, then activates it and passes it the position, damage and status. A copy
 * becomes reusable once it is inactive again.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
	public static ObjectManager instance;
    public GameObject damageBlock;
    public int initDamBlock = 80;

    private List<GameObject> dBlocks = new List<GameObject>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Runs even when another instance already holds the static slot, so each manager builds
        // its own pool.
        MakeDamBlock();
    }

    void MakeDamBlock()
    {
        for (int i = 0; i < initDamBlock; i++)
        {
            GameObject db = Instantiate<GameObject>(damageBlock, transform);
            db.GetComponent<NumbersRenderer>().SetBlock();
            db.SetActive(false);
            dBlocks.Add(db);
        }
    }

    public void ShowDamagePosition(Vector3 pos, int dam, int status)
    {
        GameObject target = null;
        for(int i = 0; i <dBlocks.Count; i++)
        {
            if(!dBlocks[i].activeSelf)
            {
                target = dBlocks[i];
                break;
            }
        }

        // The pool grows by one whenever every block is active, and it never shrinks.
        if(target == null)
        {
            GameObject db = Instantiate<GameObject>(damageBlock, transform);
            db.GetComponent<NumbersRenderer>().SetBlock();
            dBlocks.Add(db);
            target = db;
        }    

        target.SetActive(true);
        target.GetComponent<NumbersRenderer>().Init(pos, dam, status);
    }
}
