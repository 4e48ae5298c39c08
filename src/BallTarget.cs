using UnityEngine;

public class BallTarget : MonoBehaviour {
	public Ball	ball;

	// Use this for initialization
	void Start () {
	
	}

	void UpdateInput()
	{
		Vector3 pos = Vector3.zero;

		float dX = 0f;
		float dZ = 0f;

		dX = Input.GetAxis("Horizontal") * 5f;
		dZ = Input.GetAxis("Vertical") * 5f;
		
		pos = new Vector3(dX, 0f, dZ);
		transform.position += pos * Time.deltaTime;
	}

	// Update is called once per frame
	void Update () {
		UpdateInput();
	}
}
