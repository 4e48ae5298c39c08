/*
 * Picks an audio clip at random from soundsList, re-rolling until it differs from the previous
 * pick so no clip plays twice in a row; an empty list gives null and a single clip is always
 * returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomSound
{
#region Variables
    public List<AudioClip> soundsList;
    protected int lastSound = -1;
#endregion

#region Methods
    public AudioClip GetRandomSound()
    {
        if(soundsList.Count == 0) {
            return null;
        } else if(soundsList.Count == 1) {
            return soundsList[0];
        }

        //PICK A DIFFERENT SOUND
        int newSound = UnityEngine.Random.Range(0, soundsList.Count);
        while(newSound == lastSound) {
            newSound = UnityEngine.Random.Range(0, soundsList.Count);
        }

        lastSound = newSound;
        return soundsList[newSound];
    }
#endregion
} //Class RandomSound
