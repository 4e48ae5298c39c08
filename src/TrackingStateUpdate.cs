/*
 * Shows the first skeleton's tracking state as text: the data-frame handler stores the state name
 * under a lock, and Update copies it into guiTextComponent each frame.
 */
using UnityEngine;
using System;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;

public class TrackingStateUpdate : MonoBehaviour {

    public GUIText guiTextComponent = null;
    private object lockInstance = new object();
    String newTrackingStateSting = String.Empty;

    void Start () {
        GeneratorSingleton.Instance.DataFrameReady += MyDataFrameReady;
    }

    void OnDestroy () {
        GeneratorSingleton.Instance.DataFrameReady -= MyDataFrameReady;
    }
    
	private void MyDataFrameReady(object sender, DataFrameReadyEventArgs e) {
		using (DataFrame frame = e.OpenFrame() as DataFrame) {
		    // We handle only one skeleton, the first one in the frame
			if (frame != null) {
		        // Only the first skeleton in each frame is read.
		        Skeleton skeleton = frame.Skeletons[0];
                lock (lockInstance) {
                    newTrackingStateSting = skeleton.TrackingState.ToString();
                }
           }
        }
    }

    // Update is called once per frame
    void Update () {
        lock (lockInstance) {
            // guiTextComponent must be assigned before Update runs; until the first frame arrives
            // the text ends after the label.
            guiTextComponent.text = "Tracking State: " + newTrackingStateSting;
        }
    }
}
