/*
 * Moves the camera each frame by mode: SIDE_TRACK follows the ball target along x only, and FIXED
 * copies the pose of the first entry in cameraFixedPositions.
 */
using UnityEngine;
using System.Collections.Generic;
using X3DEditor;

public class ManagerCamera : MonoBehaviour {
    
	public GameObject ballTarget;
	
	//Ball follow camera (side)
	
	public enum CameraType {
		FIXED,
		SIDE_TRACK,
	};
	
	public CameraType cameraType;
	
	public List<GameObject> cameraFixedPositions;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (cameraType == CameraType.SIDE_TRACK) {
			if (ballTarget == null)
				return;
			transform.position = new Vector3(ballTarget.transform.position.x,transform.position.y,transform.position.z);
		}	
			
		if (cameraType == CameraType.FIXED) {
			if (cameraFixedPositions.Count > 0) {
				// Only the first fixed position is used, and an empty list leaves the camera where
				// it is.
				transform.position = cameraFixedPositions[0].transform.position;
				transform.rotation = cameraFixedPositions[0].transform.rotation;
			}
		}
	}
}
