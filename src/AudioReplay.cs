/*
 * Records the last clip name passed to SaveAudio and bumps a counter; in EZReplayManager PLAY
 * mode, each counter advance plays the audioClips entry with that name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioReplay : MonoBehaviour {
	public string audioClip;
	public int recordIndex;

	private int playIndex;

	public List<AudioClip> audioClips;

	// Use this for initialization
	void Start () {
		audioClip = null;
		recordIndex = 0;
		playIndex = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(EZReplayManager.getCurrentMode () == EZReplayManager.Mode.PLAY)
		{
			// Catching playIndex up means each advance plays once.
			if(recordIndex > playIndex)
			{
				playIndex = recordIndex;
				foreach(AudioClip AC in audioClips)
				{
					if(AC.name == audioClip)
					{
						audio.clip = AC;
						audio.Play ();
					}
				}
			}
		}
	}

	public void SaveAudio(AudioClip _a)
	{
		if(_a == null) 
			return;
		audioClip = _a.name;
		recordIndex++;
	}
}
