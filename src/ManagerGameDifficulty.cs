/*
 * Passes the chosen gameplay difficulty on to the ManagerGesture component on the same GameObject,
 * whose gesture states read it back through GetDifficulty when rolling for success.
 */
using UnityEngine;

public class ManagerGameDifficulty : MonoBehaviour 
{
	public float GestureTimeFactorEasy 	= 1.0f;
	public float GestureTimeFactorMedium= 1.0f;
	public float GestureTimeFactorHard 	= 1.0f;
	
	public void SetDifficulty(ManagerGame.GameplayDifficulty _difficulty)
	{
		float fTime = 1.0f;
		
		switch(_difficulty)
		{
		case ManagerGame.GameplayDifficulty.EASY:
			fTime = GestureTimeFactorEasy;
			break;
		case ManagerGame.GameplayDifficulty.MEDIUM:
			fTime = GestureTimeFactorMedium;
			break;
		case ManagerGame.GameplayDifficulty.HARD:
			fTime = GestureTimeFactorHard;
			break;			
		}
		
		GetComponent<ManagerGesture>().SetDifficulty(_difficulty);
	}
	
}
