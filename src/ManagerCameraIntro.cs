/*
 * Plays a sequence of animated intro cameras one after another, with a fade to black between them
 * driven through ManagerGUI. StartIntro disables the main camera, starts the first clip and turns
 * on the timing in Update. Each frame, the elapsed time is compared with the current clip length.
 * When the fade-out completes, the next camera starts and the screen fades in. After the last
 * camera, or on SkipIntro, the camera given to StartIntro is re-enabled and Finished reports true.
 */
using UnityEngine;
using System.Collections.Generic;
using X3DEditor;

public class ManagerCameraIntro : MonoBehaviour {
	public float cameraTime;
	public float cameraAnimTime;
	public List<Camera> cameras; 
    public float fadeInOutTime = 1f;
	
	protected ManagerGUI managerGUI;
	
	protected int cameraIndex;
	
	protected bool enableIntro;
	protected bool finishedIntro;
	
	protected Camera startCamera;
	
	// Use this for initialization
	void Start () {
		managerGUI = ManagerGame.instance.GetComponent<ManagerGUI>();
		foreach(Camera cam in cameras) {
			cam.gameObject.SetActive(false);
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
		if(enableIntro == false) {
			return;
		}
			
		cameraTime += Time.deltaTime;
		
		// The fade begins one second before the clip ends, and at ManagerGUI's fade rate it
		// reaches black half a second later.
		if(cameraTime >= cameraAnimTime - 1) {
			managerGUI.FadeOut();
			if(managerGUI.FadeOutEnded()) {
				cameras[cameraIndex].gameObject.SetActive(false);
				
				
				cameraIndex++;
				if(cameraIndex < cameras.Count) {
					
					managerGUI.FadeIn();
					
					cameras[cameraIndex].animation.Play();
					cameras[cameraIndex].animation.Play(cameras[cameraIndex].animation.clip.name);
					cameraAnimTime = cameras[cameraIndex].animation[cameras[cameraIndex].animation.clip.name].length;
					cameras[cameraIndex].gameObject.SetActive(true);
					
					cameraTime = 0;
				}
				else {
					enableIntro = false;
					finishedIntro = true;
					startCamera.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public void StartIntro(Camera cam)
	{
		Camera.main.gameObject.SetActive(false);
		
		startCamera = cam;
		cameras[0].animation.Play();
		cameras[0].animation.Play(cameras[0].animation.clip.name);
		cameraAnimTime = cameras[0].animation[cameras[0].animation.clip.name].length;
		cameras[0].gameObject.SetActive(true);
			
		cameraTime = 0;
		cameraIndex = 0;
		
		enableIntro = true;
	}
	
	public bool Finished()
	{
		return finishedIntro;
	}
	
	public void SkipIntro()
	{
		foreach(Camera cam in cameras) {
			cam.gameObject.SetActive(false);
		}
		
		enableIntro = false;
		finishedIntro = true;
		startCamera.gameObject.SetActive(true);
	}
}
