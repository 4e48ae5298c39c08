using UnityEngine;

public class BlobShadow : MonoBehaviour {
		
	public GameObject track;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void LinkToBone()
	{
		Transform spine = PlayerAI.FindChildRecursive(gameObject.transform.parent, "Volley_Spine");
		if(spine != null)
			track = spine.gameObject;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(track == null)
			return;
		
		//calculate
		float h = track.transform.position.y - transform.position.y;
		//update shadow position: new position for the size of shadow
		transform.position = new Vector3(track.transform.position.x, transform.position.y, track.transform.position.z);
		if(h > 1) //if position of ball is higher than 1
		{
			h = 1 - (h - 1);
			transform.localScale = new Vector3(h * 1.2f, h, h);
		}
		else
		{
			h = 1;
			transform.localScale = new Vector3(h * 1.2f, h, h);
		}
	}
}
