using UnityEngine;

public class Suicide : MonoBehaviour {

	public float lifeTime;
	
	private float time;
	
	// Use this for initialization
	void Start ()
	{
		time = 0;
		Destroy(gameObject, lifeTime);
	}
	
	// Update is called once per frame
	void Update ()
	{
		time += Time.deltaTime;
		
		if(renderer != null)
		{
			if(lifeTime - time < 1)
			{
				float alpha = lifeTime - time;
				if(alpha < 0)
					alpha = 0;
				
				renderer.material.SetColor("_Color", new Color(1,1,1, alpha));
			}
		}
	}
}
