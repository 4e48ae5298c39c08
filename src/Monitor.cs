/*
 * Plays an eight-frame texture animation laid out two columns by four rows, advancing a frame
 * every 0.2 seconds scaled by animSpeed and looping back to frame 0.
 */
using UnityEngine;

//monitor class
public class Monitor : MonoBehaviour
{
	public float animationTimer;
	protected int animationIdx;
	
	public float animSpeed =1.0f;
	
	// Update is called once per frame
	void Update()
	{
		int start = 0;
		int end = 8;
		bool loop = true;

		animationTimer += Time.deltaTime * animSpeed;
		
		if(animationTimer >= 0.2f)		//animation time
		{
			animationIdx++;

			if(loop)
			{
				if(animationIdx >= end) //end of animation
					animationIdx = start;
			}
			else
			{
				if(animationIdx >= end)
					animationIdx = (end-1);
			}
			
			animationTimer -= 0.2f;
		}

		// Frame 5 gives column offset 0.5 and row 2, so the offset is (0.5, 0.5).
		float x = (animationIdx % 2)/2f;
		float y = ((animationIdx/2)/4f);
		
		renderer.material.SetTextureOffset ("_MainTex", new Vector2(x, 1.0f - y));
	}
}
