/*
 * Counts calls to CalculateFPS and, once more than updateInterval milliseconds pass, turns them
 * into frames per second and restarts the window; IsChanged reports whether the last call did so.
 */
using System;

public class FrameRateCalc {
		
	private DateTime startTime = DateTime.Now;

	private int frames;
	private double frameRate;
	private bool isChanged = false;
	public double updateInterval = 1000;

	public double CalculateFPS () {
		DateTime curTime = DateTime.Now;
		double elapsed = (curTime - startTime).TotalMilliseconds;
		frames++;
		
		if(elapsed > updateInterval) {
			frameRate = frames / elapsed * 1000;
			frames = 0;
			startTime = curTime;
			isChanged = true;
		}else
		{
			isChanged = false;
		}
		
		return frameRate;
	}
	
	public bool IsChanged()
	{
		return isChanged;
	}
}
