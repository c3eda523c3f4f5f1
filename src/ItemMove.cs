/*
 * Moves a dropped item sprite: SetPosition places it and picks a random point up to 3 units away
 * on x and z, and Update drifts it there, then homes on the Player-tagged object with rising speed
 * until it is close enough to be added to the inventory and hidden.
 */
using UnityEngine;

public class ItemMove : MonoBehaviour
{
	float speed = 0.5f;
	Transform player;
	float timer;
	Vector3 rndPos;
	ItemParams myParam;
	[System.NonSerialized] public int gold = 1;

	public void SetPosition(Vector3 orderPos)
	{
		transform.position = orderPos;
		rndPos = new Vector3(transform.position.x + Random.Range(-3f, 3f), transform.position.y,
																			 transform.position.z + Random.Range(-3f, 3f));
		// A negative start, from -1.5 to 0, lengthens the drift phase, since homing begins once
		// timer reaches 1.
		timer = Random.Range(-1.5f, 0);
	}

	private void Start()
	{
		myParam = GetComponent<ItemParams>();
		GetIcon();
		player = GameObject.FindWithTag("Player").transform;
	}

	private void MoveTo()
	{
		transform.position = new Vector3(transform.position.x, Mathf.Sin(timer * 5) * 0.25f, transform.position.z);
		timer += Time.deltaTime;

		if (timer < 1)
		{
			transform.position = Vector3.Lerp(transform.position, rndPos, Time.deltaTime * speed * 1.5f);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, player.position, Time.deltaTime * speed);

			if (Vector3.Distance(transform.position, player.position) < 0.27f)
			{
				ItemManager.instance.AddInven(myParam);
				SoundManager.instance.PlayPickUpSound();
				player.GetComponent<PlayerFSM>().ShowGetEffect();
				RemoveFromWorld();
				return;
			}

			speed += 0.2f;
		}
	}

	public void RemoveFromWorld()
	{
		speed = 0.5f;
		timer = 0;
		gameObject.SetActive(false);
	}

	private void GetIcon()
	{
		gameObject.GetComponentInChildren<SpriteRenderer>().sprite = myParam.iconImage;
		gameObject.SetActive(false);
	}

	private void Update()
	{
		MoveTo();
	}
}
