using UnityEngine;

public class Billboard : MonoBehaviour
{
	private Transform cam;
	float timer;

	// Use this for initialization
	void Start() {
		cam = Camera.main.transform;
	}

	// Update is called once per frame
	void Update() {
		// Waits about one second before turning; then it copies the camera's rotation, keeping it
		// parallel to the view.
		if (timer < 1)
			timer += Time.deltaTime;
		else
		{
		transform.LookAt(transform.position + cam.rotation * Vector3.forward,
		        cam.rotation * Vector3.up);
		}
	}
}
