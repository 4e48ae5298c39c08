/*
 * Collects the tracking engine's per-frame warnings into boolean tables and draws each one as a
 * read-only toggle on screen. Start subscribes two handlers to the Generator singleton. The
 * data-frame handler fills the clipped-edge table from the first skeleton, and the color-image
 * handler fills the image and image-stream tables. Both handlers take lockInstance while writing.
 * OnGUI reads the same dictionaries on every GUI pass and passes each current value to GUI.Toggle,
 * discarding what the toggle returns, so clicking a toggle changes nothing.
 */
using System;
using System.Collections.Generic;
using DalteTor.Net;
using DalteTor.Net.ColorImage;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.Patterns;
using UnityEngine;

public class WarningsUpdate : MonoBehaviour
{
    private const float TOGGLE_WIDTH = 150;
    private const float TOGGLE_HEIGHT = 20;
    private const float TOGGLE_START_Y = 50;
    
    /// <summary>
    /// Shared by both frame handlers so that each group of table writes runs as one step.
    /// </summary>
    private object lockInstance = new object();

    /// <summary>
    /// The keys are fixed at construction and the handlers only overwrite values, so the indexer
    /// never meets a missing key and the lookups in OnGUI always find an entry.
    /// </summary>
    private readonly Dictionary<FrameEdges, bool> frameEdgesWarnings = new Dictionary<FrameEdges, bool>
    {
        { FrameEdges.Far, false },
        { FrameEdges.Near, false },
        { FrameEdges.Left, false },
        { FrameEdges.Right, false }
    };

    private readonly Dictionary<ImageWarnings, bool> imageWarnings = new Dictionary<ImageWarnings, bool> 
    {
        { ImageWarnings.LowLight, false},
        { ImageWarnings.LightSaturation, false},
        { ImageWarnings.TooManyPeople, false}
    };

    private readonly Dictionary<ImageStreamWarnings, bool> imageStreamWarnings = new Dictionary<ImageStreamWarnings, bool>
    {
        { ImageStreamWarnings.EnvironmentChanged, false},
        { ImageStreamWarnings.LowFrameRate, false}
    };

    public GUIText guiTextComponent;    
    
    /// <summary>
    /// Holds the screen rectangle for each warning. It is keyed by object so that the three enum
    /// types can share one table. Rows start at TOGGLE_START_Y (50) and step down 15 pixels, from
    /// Top at y 50 to LowFrameRate at y 170. Every key read in OnGUI must appear here, or the
    /// lookup throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<object, Rect> locations = new Dictionary<object, Rect>
        {
            { FrameEdges.Far      ,  new Rect(0, TOGGLE_START_Y, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { FrameEdges.Near   , new Rect(0, 65, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { FrameEdges.Left     , new Rect(0, 80, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { FrameEdges.Right    , new Rect(0, 95, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { ImageWarnings.LowLight    , new Rect(0, 110, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { ImageWarnings.LightSaturation  , new Rect(0, 125, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { ImageWarnings.TooManyPeople   , new Rect(0, 140, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { ImageStreamWarnings.EnvironmentChanged , new Rect(0, 155, TOGGLE_WIDTH, TOGGLE_HEIGHT)},
                { ImageStreamWarnings.LowFrameRate   , new Rect(0, 170, TOGGLE_WIDTH, TOGGLE_HEIGHT)}        
            };
    
    /// <summary>
    /// Called by unity on start. Subscribes to the "frame ready" events to get a notification when there's a new frame.
    /// </summary>
    private void Start()
    {
        // Both handlers attach to the same Generator singleton that the state manager initializes
        // and starts.
        SingletonBase<Generator>.Instance.DataFrameReady += MyDataFrameReady;
        SingletonBase<Generator>.Instance.ColorImageFrameReady += MyColorImageFrameReadyEventHandler;        
    }

    private void OnDestroy()
    {
        SingletonBase<Generator>.Instance.DataFrameReady -= MyDataFrameReady;
        SingletonBase<Generator>.Instance.ColorImageFrameReady -= MyColorImageFrameReadyEventHandler;
    }

    /// <summary>
    /// An event handler for the for the "data frame ready" event. Extracts the clipped edges warnings for each new frame.
    /// </summary>
    private void MyDataFrameReady(object sender, DataFrameReadyEventArgs e)
    {
        // The as-cast gives null when the opened object is not a DataFrame, and the null check
        // then skips that frame. The using block disposes the frame after its warnings are read.
        using (DataFrame frame = e.OpenFrame() as DataFrame)
        {
            if (frame != null)
            {
                // Only the skeleton at index 0 is examined, so other skeletons in the frame never
                // affect the edge warnings.
                Skeleton user = frame.Skeletons[ 0 ];
                var frameEdges = user.ClippedEdges;
                lock (lockInstance)
                {
                    // ClippedEdges is a flag set that is tested bit by bit. For Far|Left, Far and
                    // Left become true while Near and Right become false, so an edge warning
                    // clears as soon as a frame no longer reports it.
                    frameEdgesWarnings[FrameEdges.Far] = (frameEdges & FrameEdges.Far) != 0;
                    frameEdgesWarnings[FrameEdges.Left] = (frameEdges & FrameEdges.Left) != 0;
                    frameEdgesWarnings[FrameEdges.Near] = (frameEdges & FrameEdges.Near) != 0;
                    frameEdgesWarnings[FrameEdges.Right] = (frameEdges & FrameEdges.Right) != 0;                    
                }
            }
        }
    }

    /// <summary>
    /// An event handler for the for the "color image frame ready" event. Extracts the image and stream warnings for each new frame.
    /// </summary>
    private void MyColorImageFrameReadyEventHandler(object sender, ColorImageFrameReadyEventArgs e)
    {
        using (ColorImageFrame frame = e.OpenFrame() as ColorImageFrame)
        {
            if (frame != null)
            {
                lock (lockInstance)
                {
                    // The image flags get the same bit tests. A frame reporting LowLight alone
                    // sets LowLight true and clears LightSaturation and TooManyPeople.
                    var warning = frame.Warnings;
                    imageWarnings[ImageWarnings.LowLight] = (warning & ImageWarnings.LowLight) != 0;
                    imageWarnings[ImageWarnings.LightSaturation] = (warning & ImageWarnings.LightSaturation) != 0;
                    imageWarnings[ImageWarnings.TooManyPeople] = (warning & ImageWarnings.TooManyPeople) != 0;
                }
                
                var imagestream = frame.Stream;

                // Stream warnings are written under a second, separate lock, so the image table
                // and the stream table are each updated as their own step.
                lock (lockInstance)
                {
                    var warning = imagestream.Warnings;
                    imageStreamWarnings[ImageStreamWarnings.EnvironmentChanged] = (warning & ImageStreamWarnings.EnvironmentChanged) != 0;
                    imageStreamWarnings[ImageStreamWarnings.LowFrameRate] = (warning & ImageStreamWarnings.LowFrameRate) != 0;
                }
            }
        }
    }

    void OnGUI()
    {     
        // The table value is only displayed. A clipped far edge shows as "Too Far" and a clipped
        // near edge as "Too Near", while left and right show under their own names.
        GUI.Toggle(locations[FrameEdges.Far], frameEdgesWarnings[FrameEdges.Far], "Too Far");
        GUI.Toggle(locations[FrameEdges.Near], frameEdgesWarnings[FrameEdges.Near], "Too Near");
        GUI.Toggle(locations[FrameEdges.Left], frameEdgesWarnings[FrameEdges.Left], "Too Left");
        GUI.Toggle(locations[FrameEdges.Right], frameEdgesWarnings[FrameEdges.Right], "Too Right");
            GUI.Toggle(locations[ImageWarnings.LowLight], imageWarnings[ImageWarnings.LowLight], 
                       "Light Low");
            GUI.Toggle(locations[ImageWarnings.LightSaturation], imageWarnings[ImageWarnings.LightSaturation], 
                       "Light Saturation");
            GUI.Toggle(locations[ImageWarnings.TooManyPeople], imageWarnings[ImageWarnings.TooManyPeople], 
                       "Too Many People");            
            GUI.Toggle(locations[ImageStreamWarnings.EnvironmentChanged], imageStreamWarnings[ImageStreamWarnings.EnvironmentChanged], 
                       "Environment Changed");
            GUI.Toggle(locations[ImageStreamWarnings.LowFrameRate], imageStreamWarnings[ImageStreamWarnings.LowFrameRate], 
                       "Low Frame Rate");
    }

    void Update()
    {
        lock (lockInstance)
        {
        }
    }
    
}
