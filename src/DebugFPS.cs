/*
 * Shows a frame-rate reading in the attached GUIText, refreshed every updateInterval seconds. If
 * no GUIText is present, it disables itself at Start. In realtime mode it divides the frames
 * counted by the elapsed unscaled time; otherwise it averages per-frame rates.
 */
using UnityEngine;
public class DebugFPS : MonoBehaviour
	{
public float updateInterval = 0.5F;

public bool colorize = false;
	
	public  bool    realtime;
	
	float rtTime;
	private float accum = 0.0f;
	private int frames = 0;
	private float timeleft;
	
	void	Start()
	{
		if( !GetComponent(typeof(GUIText)) ) {
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;
		
		if (realtime)
		{
			rtTime = Time.realtimeSinceStartup;
		}
	}
	
	void UpdateText(float fps)
	{
		string  format = System.String.Format("{0:F2} FPS", fps);
		GetComponent<GUIText>().text = format;
		
		// Below 10 shows red, below 30 yellow, and anything else green; with colorize off, black
		// overrides all of them.
		if(fps < 10)
			GetComponent<GUIText>().material.color = Color.red;
		else
		if(fps < 30)
			GetComponent<GUIText>().material.color = Color.yellow;
		else
			GetComponent<GUIText>().material.color = Color.green;
		
		if(!colorize)   GetComponent<GUIText>().material.color = Color.black;
		
		// Resetting here serves both modes, so every reading covers only the latest interval.
		accum = 0.0f;
		frames = 0;
	}
	
	void Update()
	{
		if (realtime)
		{
			float curTime = Time.realtimeSinceStartup;  
			++frames;
			if( curTime > rtTime + updateInterval )
			{
				// Example: 30 frames over 0.5 real seconds gives 60 FPS.
				float fps = frames / (curTime - rtTime);
				UpdateText(fps);
				rtTime = curTime;
			}
		}
		else
		{
			timeleft -= Time.deltaTime;
			// Adds this frame's rate, e.g. 1/0.02 = 50 at timeScale 1; dividing by frames later
			// gives the average.
			if( Time.deltaTime > 0f )
			{
				accum += Time.timeScale/Time.deltaTime;
				++frames;
			}
			
			if( timeleft <= 0.0 )
			{
				float fps = accum / frames;
				
				UpdateText(fps);
				
				timeleft = updateInterval;
			}
		}
	}
}
