/*
 * Turns taps and mouse clicks into player commands. Update calls CheckClick once the clickDelay
 * cooldown expires, and CheckClick routes to AtDevice on Android or iOS and to AtEditor elsewhere.
 * Both note whether a press began over UI and call RunClick, which raycasts into the scene and, by
 * the hit object's tag, moves the player, attacks, passes a target to SkillGroup or cancels a
 * pending skill. With isRunJoystick, the ray instead points down one unit from the player along
 * the stick. Pinches zoom the camera, and ReSetZoom eases it back to 25.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickManager : MonoBehaviour {

    private GameObject player;

    public GameObject targetMarker;
    public bool skillReady;
    public bool isSelf;
    public bool isRunJoystick;
    private bool isStartUI;
    private bool isHold;
    private bool isTuto;

    public GameObject skillGroup;

    private Ray ray = new Ray();

    /// <summary>
    /// Input is polled only after timer runs down, so it is sampled at most about every 0.1 s; each
    /// press or held frame re-arms the timer.
    /// </summary>
    private float clickDelay = 0.1f;
    private float timer;

    public Joystick joystick;
    private Vector3 targetVector;
    private Vector3 curPlayerPos;

    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    private bool isZoom;


    // Use this for initialization
    void Start () {
        player = GameObject.FindWithTag("Player");
        // During a tutorial, input starts held: CheckClick ignores input while both isHold and
        // isTuto are true, until SetHold(false) or TutorialEnd.
        if(TutorialMain.instance.CheckTutorial())
        {
            isTuto = true;
            isHold = true;
        }
    }

    public void SetHold(bool hold)
    {
        isHold = hold;
    }

    public void TutorialEnd()
    {
        isHold = false;
        isTuto = false;
    }

    private void CheckClick()
    {
        if(isHold && isTuto)
            return;

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AtDevice();
        }
        else
        {
            AtEditor();
        }
   }

    void AtDevice()
    {
        if (Input.touchCount > 0)
        {
            // A second finger takes precedence and only zooms, except in the tutorial, where the
            // two-finger touch is ignored entirely.
            if(Input.touchCount == 2)
            {
                if(isTuto)
                    return;

                isZoom = true;

                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                // ... change the orthographic size based on the change in distance between the touches.
                if(Camera.main.orthographic)
                {
                    Camera.main.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                    // Make sure the orthographic size never drops below zero.
                    Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize, 0.1f);
                }
                else
                {
                    // deltaMagnitudeDiff is positive when the fingers close, so pinching in widens
                    // the view; for example, a gap shrinking from 300 to 280 px adds 20 × 0.5 = 10
                    // degrees before the 13–27 clamp.
                    Camera.main.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
                    Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView, 13.0f, 27.0f);
                }

                return;
            }
			else if (Input.GetTouch(0).phase == TouchPhase.Began)
	        {
                timer = clickDelay;

                // A press that begins over UI only sets isStartUI, so later held frames don't
                // click through to the world unless the joystick is running. A pending skill
                // selection is cancelled.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    isStartUI = true;
                    
                    if (isRunJoystick)
                    {
                        isZoom = false;
                        curPlayerPos = player.transform.position;
                    }
                    
                    if (skillReady)
                        InitSkillGroup();
                    
                    return;
                }

                isZoom = false;
                isStartUI = false;
                RunClick(false);
	        }
	        else if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
	        {
                timer = clickDelay;

                isZoom = false;

                // While the joystick runs, each held frame casts down from 10 units above a point
                // one unit from the player along the stick, so RunClick's terrain branch keeps
                // moving the player. A centered stick gives the point under the player.
                if (isRunJoystick)
                {
                    curPlayerPos = player.transform.position;
                    HandleInput();
                    ray.origin = targetVector + curPlayerPos + Vector3.up * 10;
                    ray.direction = Vector3.down;
                    RunClick(true);
                }
                else
                {
                    if (!isStartUI)
                        RunClick(false);
                }
			}
            else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
	        {
                isStartUI = false;
	        }
        }
    }

    void ReSetZoom()
    {
        // Skips while pinching and when the field of view is already exactly 25.
        if (isZoom || Camera.main.fieldOfView == 25)
            return;

        float curView = Camera.main.fieldOfView;

        // Lerp only approaches 25, so the value snaps once it is within 0.1; for example, 27 at
        // deltaTime 0.02 becomes 27 - 2 × 0.04 = 26.92.
        if(curView > 25.1f || curView < 24.9f)
            Camera.main.fieldOfView = Mathf.Lerp(curView, 25f, Time.deltaTime * 2);
        else
            Camera.main.fieldOfView = 25f;
    }

    void AtEditor()
    {
		// Mirrors AtDevice's single-touch handling with mouse button 0, without zoom.
		if (Input.GetMouseButtonDown(0))
		{
            timer = clickDelay;

            if (EventSystem.current.IsPointerOverGameObject())
            {
                isStartUI = true;
                
                if (isRunJoystick)
                    curPlayerPos = player.transform.position;
                
                if (skillReady)
                    InitSkillGroup();

                return;
            }

            isStartUI = false;
            RunClick(false);
		}
        else if (Input.GetMouseButton(0))
		{
            timer = clickDelay;

            if (isRunJoystick)
            {
                curPlayerPos = player.transform.position;

                HandleInput();
                ray.origin = targetVector + curPlayerPos + Vector3.up * 10;
                ray.direction = Vector3.down;
                RunClick(true);
            }
            else
            {
                if (!isStartUI)
                    RunClick(false);
            }
		}
        else if (Input.GetMouseButtonUp(0))
        {
            isStartUI = false;
        }
	}

    /// <summary>
    /// rayIsSet true means the ray was already set by the caller; false builds it from the pointer.
    /// </summary>
    private void RunClick(bool rayIsSet)
    {
        // 아이템 판넬 닫기
        UIManager.instance.InitItemPanel();

        if (!rayIsSet)
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Self-target skills raycast against all layers so Player and Companion colliders can be
        // hit; a hit on anything else cancels the skill, and a dead player's click does nothing.
        if (isSelf && skillReady)
        {
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (player.GetComponent<PlayerFSM>().currentState != PlayerFSM.State.Dead)
                {
                    if (hit.collider.gameObject.tag == "Player")
                    {
                        Debug.Log("======heal click" + hit.collider.gameObject.tag);

                        skillReady = false;
                        isSelf = false;
                        skillGroup.GetComponent<SkillGroup>().SelectTarget(hit.collider.gameObject);
                    }
                    else if (hit.collider.gameObject.tag == "Companion")
                    {
                        Debug.Log("======heal click" + hit.collider.gameObject.tag);

                        skillReady = false;
                        isSelf = false;
                        skillGroup.GetComponent<SkillGroup>().SelectTarget(hit.collider.gameObject);
                    }
                    else
                    {
                        InitSkillGroup();
                    }                       
                }              
            }
        }
		else
		{
            // Player and Portal layers are masked out so the ray passes through them to the
            // ground, enemy or obstacle behind.
            int layerMask = ~ ((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Portal")));

			if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, layerMask))
			{
				if (player.GetComponent<PlayerFSM>().currentState != PlayerFSM.State.Dead)
				{
					if (hit.collider.gameObject.tag == "Terrain")
					{
                        // A terrain click during the tutorial holds input again and calls
                        // FirstMove.
                        if(isTuto)
                        {
                            isHold = true;
                            TutorialMain.instance.FirstMove();
                        }

                        // With a skill pending, a terrain click only cancels the skill; the
                        // tutorial hold above has already been set.
                        if(skillReady)
                        {
                            InitSkillGroup();
                            return;
                        }

                        player.GetComponent<PlayerFSM>().MoveTo(hit.point);

                        if(player.GetComponent<PlayerFSM>().isAuto)
                            player.GetComponent<PlayerFSM>().OnAutoPlay();

                        player.GetComponent<CastController>().InitCastBar();

                        // The marker is shown only for tap movement, not joystick steering, where
                        // a new point is set every frame.
                        if(!isRunJoystick)
                        {
						    targetMarker.transform.position = hit.point;
						    targetMarker.GetComponent<ParticleSystem>().Play();
                        }
					}
					else if (hit.collider.gameObject.tag == "Enemy")
					{
                        if(isTuto)
                        {
                            isHold = true;
                            TutorialMain.instance.FirstBattle();
                        }
                        
                        // With a skill pending, the clicked enemy becomes the skill's target
                        // instead of being attacked.
                        if(skillReady)
                        {
                            skillReady = false;
                            skillGroup.GetComponent<SkillGroup>().SelectTarget(hit.collider.gameObject);
                            return;
                        }
                        
                        player.GetComponent<PlayerFSM>().AttackEnemy(hit.collider.gameObject);

                        // The comparison runs after AttackEnemy, so it depends on what AttackEnemy
                        // leaves in curEnemy.
                        if(hit.collider.gameObject != player.GetComponent<PlayerFSM>().curEnemy)
						    player.GetComponent<CastController>().InitCastBar();
					}
                    else if (hit.collider.gameObject.tag == "Obstacle")
                    {
                        if(skillReady)
                        {
                            InitSkillGroup();
                            return;
                        }

                        // The player moves to the point on the segment from itself to the hit
                        // point that lies nearest the obstacle's bounding-box point closest to the
                        // player.
                        Vector3 closestPoint = hit.collider.ClosestPointOnBounds(player.transform.position);
                        Vector3 nPoint = NearestPointOnFiniteLine(player.transform.position, hit.point, closestPoint);

                        if(player.GetComponent<PlayerFSM>().isAuto)
                            player.GetComponent<PlayerFSM>().OnAutoPlay();
                        
                        player.GetComponent<CastController>().InitCastBar();

                        player.GetComponent<PlayerFSM>().MoveTo(nPoint);
                        targetMarker.transform.position = nPoint;
						targetMarker.GetComponent<ParticleSystem>().Play();
                    }
                    else if (hit.collider.gameObject.tag == "Wall")
                    {
                        if(skillReady)
                        {
                            InitSkillGroup();
                            return;
                        }

                        // Wall clicks don't move the player; they only call OnAutoPlay when isAuto
                        // is set and reset the cast bar.
                        if(player.GetComponent<PlayerFSM>().isAuto)
                            player.GetComponent<PlayerFSM>().OnAutoPlay();

                        player.GetComponent<CastController>().InitCastBar();
                    }
				}
			}
		}
	}

    public Vector3 NearestPointOnFiniteLine(Vector3 start, Vector3 end, Vector3 pnt)
	{
	    // Projects pnt onto start→end and clamps to the ends; for example, start (0,0,0), end
	    // (10,0,0) and pnt (4,0,3) give (4,0,0), while pnt (-2,0,1) gives start. A zero-length
	    // segment normalizes to zero and returns start.
	    Vector3 line = (end - start);
 	    float len = line.magnitude;
    	line.Normalize();
 
    	Vector3 v = pnt - start;
    	float d = Vector3.Dot(v, line);
    	d = Mathf.Clamp(d, 0f, len);
    	return start + line * d;
	}

    private void InitSkillGroup()
    {
        skillReady = false;
        isSelf = false;
        skillGroup.GetComponent<SkillGroup>().InitSelectSkill();
    }

    private void HandleInput()
	{
		targetVector = PollInput();
	}

    private Vector3 PollInput()
    {
        float x = joystick.GetHorizontalValue();
        float z = joystick.GetVerticalValue();

        Vector3 resultVec3;
        resultVec3.x = x;
        resultVec3.y = 0;
        resultVec3.z = z;

        // Normalized so the target sits one unit away whatever the stick deflection; a centered
        // stick yields zero.
        return resultVec3.normalized;
    }

    /// <summary>
    /// Lets other code issue a click at a world position by casting down from 10 units above it.
    /// </summary>
    public void RunAction(Vector3 _pos)
    {
        ray.origin = _pos + Vector3.up * 10;
        ray.direction = Vector3.down;

        RunClick(true);
    }

	// Update is called once per frame
    void Update()
    {
        // Counts the cooldown down and polls only once it expires, while ReSetZoom runs every
        // frame.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            CheckClick();
        }

        ReSetZoom();
    }
}
