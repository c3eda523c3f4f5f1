/*
 * Scrolls this renderer's main texture offset over time. In ScreenEffect mode it fetches the
 * player's FSM one second after Start, then scales the scroll speed by the player's movement
 * direction.
 */
using UnityEngine;

public class MovingUvSelf : MonoBehaviour
{
    public enum UseType { Default, ScreenEffect}

    public UseType useType;
    public float cloudSpeedX = 0.1f;
    public float cloudSpeedY = 0.1f;
    private float tileOffsetX = 0f, tileOffsetY = 0f;
    private Vector2 tileOffset;

    private PlayerFSM pFsm;

    void Start()
    {
        if(useType == UseType.ScreenEffect)
            Invoke("SetPlayerFSM", 1f);
    }
    void SetPlayerFSM()
    {
        pFsm = GameManager.instance.mainPlayer.GetComponent<PlayerFSM>();
    }

    void Update()
    { 
        Vector2 speedUp = Vector2.one;
        if(useType == UseType.ScreenEffect)
        {
            if(pFsm != null)
            {
                Vector2 pdir = pFsm.GetPlayerDir2();
                pdir = pdir.normalized;
                // A normalized direction of (1,0) gives speedUp.x 1.7 and (-1,0) gives 0.3, while
                // y only moves between 0.9 and 1.1.
                speedUp.x += pdir.x * 0.7f;
                speedUp.y += pdir.y * 0.1f;

            }
        }
        
        tileOffsetX += (Time.deltaTime * cloudSpeedX * speedUp.x) * 0.01f;
        tileOffsetY += (Time.deltaTime * cloudSpeedY * speedUp.y) * 0.01f;

        tileOffset.x = tileOffsetX % 1f;
        tileOffset.y = tileOffsetY % 1f;

        gameObject.GetComponent<Renderer>().material.mainTextureOffset = tileOffset;
    }
}
