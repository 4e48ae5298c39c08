/*
 * Shows a small view of the camera's colour feed and, optionally, debug overlays of the tracked
 * skeleton and of hand-gesture states. The colour handler keeps the latest RGB bytes at a
 * throttled rate, and the data handler stores the normalised joint positions of the first
 * skeleton. OnGUI reads both under the same two locks: it turns a new RGB frame into the buffer
 * texture and draws it inside an optional frame image, and in debug mode it runs a per-hand state
 * machine whose results are shown as read-only toggles. Start subscribes the handlers, allocates
 * the textures and converts viewPos to pixels, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DalteTor.Net.BaseTypes;
using DalteTor.Net.ColorImage;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net.ExtremeMotion.Data;
using DalteTor.Net.ExtremeMotion.Interop.Types;
using DalteTor.Net.Patterns;

public class Radar : MonoBehaviour
{
    /// <summary>
    /// imageLock guards newRgbImage, imageFrameNum, imageDelay and buffer; skeletonLock guards
    /// jointPos, the skeleton frame numbers and skeletonFrameRate, which are shared between the
    /// frame handlers and OnGUI.
    /// </summary>
    object imageLock = new object();
    object skeletonLock = new object();

    /// <summary>
    /// Reference screen size that the layout is designed for; OnGUI divides the real screen height
    /// by RefDimY to scale, and Start divides the width by RefDimX.
    /// </summary>
    const float RefDimX = 1280.0f;
    const float RefDimY = 960.0f;

    public bool showDebug = false;
    public bool showDebugSkel = false;
    public bool showImage = true;
    public float imagesPerSecond = 5.0f;

	/// <summary>
	/// Set as fractions of the screen in the Inspector; Start overwrites it with pixel coordinates,
	/// so reading it before Start gives fractions.
	/// </summary>
	public Vector2 viewPos;
	public Vector2 texDim;
    public Texture2D imageFrame;
    public float frameDx = 0.0f;
    public float frameDy = 0.0f;
    public float frameSx = 0.0f;
    public float frameSy = 0.0f;
	
    public GUIText radarText;
	
	private float wantedImageDelay;
	private float imageDelay;
	    
	/// <summary>
	/// Every key is pre-filled so that OnGUI's indexer reads never miss a key, even before the
	/// first data frame arrives.
	/// </summary>
	Dictionary<JointType, Vector2> jointPos = new Dictionary<JointType, Vector2> { { JointType.HipCenter, Vector2.zero }, { JointType.ShoulderCenter, Vector2.zero }, { JointType.Head, Vector2.zero }, { JointType.ShoulderLeft, Vector2.zero }, { JointType.ShoulderRight, Vector2.zero }, { JointType.ElbowLeft, Vector2.zero }, { JointType.ElbowRight, Vector2.zero }, { JointType.HandRight, Vector2.zero }, { JointType.HandLeft, Vector2.zero } };
	
	long skeletonLastFrame = -1;
	long skeletonCurFrame = -1;
	FrameRateCalc skeletonFrameRateCalc = new FrameRateCalc();
	float skeletonFrameRate;

	// Skeleton display
	Texture2D drawTex;
	
	// RGB image display
	Texture2D buffer;
	/// <summary>
	/// Starts at -1 so the first received image number counts as new and gets drawn.
	/// </summary>
	long lastDrawnFrameId = -1;
	byte[] newRgbImage;
	long imageFrameNum = -1;
	float imageFrameRate;
	FrameRateCalc imageFrameRateCalc = new FrameRateCalc();
    String imageText = String.Empty;

    /// <summary>
    /// These flags persist across OnGUI calls, which is what lets the hand thresholds below act
    /// with hysteresis.
    /// </summary>
    bool specialL;
    bool specialR;
    bool brakeL;
    bool brakeR;
    
    bool isUp = true;
	
    void Start() {
        if (showImage) {
		    ((GeneratorBase)GeneratorSingleton.Instance).ColorImageFrameReady += MyColorImageFrameReadyEventHandler;
            // The 640x480 size sets the loop bounds in DrawRGB, so incoming images need at least
            // 640*480*3 bytes.
            buffer = new Texture2D(640, 480);
            SetRefreshRate(imagesPerSecond);
            imageDelay = 0.0f;
        }
        
        // For displaying skeleton
        drawTex = new Texture2D(1, 1);
        // A single white pixel, tinted through GUI.color and stretched to any rectangle, serves
        // for every overlay shape.
        drawTex.SetPixel(0, 0, Color.white);
        drawTex.Apply();
		
		// Register for data frame
		GeneratorSingleton.Instance.DataFrameReady += MyDataFrameReady;
		
        // The x position is centred on its screen fraction by subtracting half the scaled texture
        // width; with Screen.width 1920, xRat is 1.5, so viewPos.x 0.5 and texDim.x 320 give 960 -
        // 1.5*160 = 720.
        float xRat = Screen.width / RefDimX;
        viewPos.x = viewPos.x * Screen.width - xRat * texDim.x / 2.0f;
        viewPos.y *= Screen.height;

        if (radarText != null) {
            radarText.enabled = false;
        }
	}

    void OnDestroy() {
        if (showImage) {
            ((GeneratorBase)GeneratorSingleton.Instance).ColorImageFrameReady -= MyColorImageFrameReadyEventHandler;
        }
        GeneratorSingleton.Instance.DataFrameReady -= MyDataFrameReady;
    }
	
	/// <summary>
	/// The delay is the reciprocal of the rate, so 5 images per second gives 0.2 s; a rate of 0
	/// gives an infinite delay, so no image is ever taken.
	/// </summary>
	public void SetRefreshRate(float rate) {
		imagesPerSecond = rate;
		wantedImageDelay = 1.0f / imagesPerSecond;
	}
	
	/// <summary>
	/// A frame is kept only after OnGUI's repaints have added more than wantedImageDelay to
	/// imageDelay, which throttles how often new bytes are handed over; frames that arrive in
	/// between are disposed without being read.
	/// </summary>
	private void MyColorImageFrameReadyEventHandler(object sender, ColorImageFrameReadyEventArgs e) {
		using (ColorImageFrame frame = e.OpenFrame() as ColorImageFrame) {
			if (frame != null) {
			    lock (imageLock) {
			        if (imageDelay > wantedImageDelay) {
				        imageDelay = 0.0f;

                        // Calculate framerate
                        double val = imageFrameRateCalc.CalculateFPS();
                        if (imageFrameRateCalc.IsChanged()) {
                            imageFrameRate = (float)val;
                        }

                        // Get the color image for the new frame
                        ColorImage img = frame.ColorImage;
				        newRgbImage = img.Image;
				        // OnGUI compares this number with lastDrawnFrameId to decide whether the
				        // buffer needs converting again.
				        imageFrameNum = frame.FrameKey.FrameNumberKey;
				   	}
				}
			}
		}
	}

	private void MyDataFrameReady(object sender, DataFrameReadyEventArgs e) {
		using (DataFrame frame = e.OpenFrame() as DataFrame) {
			if (frame != null) {				
			    lock (skeletonLock) {
				    // Frames whose number is not above the last accepted one are dropped, so a
				    // late or repeated frame never overwrites newer joints; the early return still
				    // leaves the lock and disposes the frame.
				    skeletonCurFrame = frame.FrameKey.FrameNumberKey;
				    
				    if (skeletonCurFrame <= skeletonLastFrame)
					    return;
					
				    skeletonLastFrame = skeletonCurFrame;
					
				    // Calculate framerate
				    double val = skeletonFrameRateCalc.CalculateFPS();
				    if (skeletonFrameRateCalc.IsChanged()) {
					    skeletonFrameRate = (float)val;
				    }
					    
				    // We handle only one skeleton, the first one in the frame
				    JointCollection joints = frame.Skeletons[0].Joints;
    				
				    // Update skeleton if we're tracking only
				    if (joints.Head.jointTrackingState == JointTrackingState.Tracked) {
                        // Coordinates are the joints' normalised image positions, which OnGUI
                        // multiplies by texDim to get pixel offsets from viewPos.
                        jointPos[JointType.ShoulderCenter] = new Vector2(joints.ShoulderCenter.skeletonPoint.ImgCoordNormHorizontal, joints.ShoulderCenter.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.HipCenter] = new Vector2(joints.HipCenter.skeletonPoint.ImgCoordNormHorizontal, joints.HipCenter.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ShoulderLeft] = new Vector2(joints.ShoulderLeft.skeletonPoint.ImgCoordNormHorizontal, joints.ShoulderLeft.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ShoulderRight] = new Vector2(joints.ShoulderRight.skeletonPoint.ImgCoordNormHorizontal, joints.ShoulderRight.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ElbowLeft] = new Vector2(joints.ElbowLeft.skeletonPoint.ImgCoordNormHorizontal, joints.ElbowLeft.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.ElbowRight] = new Vector2(joints.ElbowRight.skeletonPoint.ImgCoordNormHorizontal, joints.ElbowRight.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.HandRight] = new Vector2(joints.HandRight.skeletonPoint.ImgCoordNormHorizontal, joints.HandRight.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.HandLeft] = new Vector2(joints.HandLeft.skeletonPoint.ImgCoordNormHorizontal, joints.HandLeft.skeletonPoint.ImgCoordNormVertical);
                        jointPos[JointType.Head] = new Vector2(joints.Head.skeletonPoint.ImgCoordNormHorizontal, joints.Head.skeletonPoint.ImgCoordNormVertical);
                    } else {
					    // Without a tracked head every joint is zeroed, so the debug dots collapse
					    // onto the viewPos corner rather than showing stale positions.
					    jointPos[JointType.ShoulderCenter] = Vector2.zero;
					    jointPos[JointType.HipCenter] = Vector2.zero;
					    jointPos[JointType.ShoulderLeft] = Vector2.zero;
					    jointPos[JointType.ShoulderRight] = Vector2.zero;
					    jointPos[JointType.ElbowLeft] = Vector2.zero;
					    jointPos[JointType.ElbowRight] = Vector2.zero;
					    jointPos[JointType.HandRight] = Vector2.zero;
					    jointPos[JointType.HandLeft] = Vector2.zero;
					    jointPos[JointType.Head] = Vector2.zero;
				    }
			    }
			}
		}
	}

	/// <summary>
	/// Reads img as packed 3-byte RGB rows from the top row down and writes them bottom-up, because
	/// GetPixels32 orders rows from the bottom; for a 640x480 output, pixel (0,0) is read from byte
	/// 0 and stored at index 479*640 = 306560. Alpha is set to 0xff for every pixel.
	/// </summary>
	private void DrawRGB(byte[] img, Texture2D output)
	{
		int width = output.width;
		int height = output.height;
		
		Color32[] clrs = output.GetPixels32();
		
		for (int h = 0; h < height; ++h) {
			for (int w = 0; w < width; ++w) {
				int src = (h * width + w) * 3;
				int dst = ((height - 1 - h) * width + w);
				clrs[dst] = new Color32(img[src], img[src+1], img[src+2], 0xff);
			}
		}
		
		output.SetPixels32(clrs);
        output.Apply();
	}
		
	/// <summary>
	/// Draws the buffer only while tracking; OnGUI draws it itself only while not tracking, so the
	/// two never both draw it.
	/// </summary>
	public void DrawImage(Rect pos)
	{
        if (XtrGameInput.Tracking) {
		    lock(imageLock) {	
                GUI.DrawTexture(pos, buffer);	
            }
        }
	}
    
    void OnGUI()
    {
        if (!XtrGameInput.WantTracking) {
            return;
        }

        String text = imageText;

        // yFac scales from the 960-pixel reference height, e.g. 1080 / 960 = 1.125; xFac follows
        // yFac when the image is shown and is 0.75 of it otherwise.
        float yFac = Screen.height / RefDimY;
        float xFac;
        if (showImage) {
            xFac = yFac;
        } else {
            xFac = yFac * 0.75f;
        }

        GUI.depth = -1000;

        if (showImage) {
            lock(imageLock) {
                // OnGUI runs for several events per frame, so time is added only on Repaint to
                // count each frame once toward the image throttle.
                if (Event.current.type == EventType.Repaint)
                    imageDelay += Time.deltaTime;
				// The conversion runs only when a newer image number has arrived, not on every GUI
				// event.
				if (lastDrawnFrameId != imageFrameNum && null != newRgbImage) {
                    imageText = String.Format("{0:F2} RGB FPS", imageFrameRate);
                    text = imageText;

				    lastDrawnFrameId = imageFrameNum;
				    DrawRGB(newRgbImage, buffer);
				}
 
                if (!XtrGameInput.Tracking) {
                    // Draw the image
                    if (imageFrame != null) {
                        // The frame image extends frameDx and frameDy beyond the buffer on the
                        // left and top and frameSx and frameSy on the right and bottom, all scaled
                        // by the same factors as the buffer.
                        float dx = frameDx;
                        float dy = frameDy;
                        float dw = texDim.x + frameDx + frameSx;
                        float dh = texDim.y + frameDy + frameSy;

				        GUI.DrawTexture(new Rect(viewPos.x - dx * xFac, viewPos.y - dy * yFac, xFac * dw, yFac * dh), imageFrame, ScaleMode.StretchToFill);
                    }

		            GUI.DrawTexture(new Rect(viewPos.x, viewPos.y, xFac * texDim.x, yFac * texDim.y), buffer, ScaleMode.StretchToFill);
                }
            }
        } else if (showDebugSkel) {
            // A half-transparent black backdrop behind the skeleton dots, sized by the unscaled
            // texDim like the dots themselves.
            GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            GUI.DrawTexture(new Rect(viewPos.x, viewPos.y, texDim.x, texDim.y), drawTex, ScaleMode.StretchToFill);
            GUI.color = Color.white;
        }

        if (showDebug) {
            float lhy = XtrGameInput.LeftHand.y;
            float rhy = XtrGameInput.RightHand.y;

            float lhx = XtrGameInput.LeftHand.x;
            float rhx = XtrGameInput.RightHand.x;

            // Spreading both hands wide (left x below -4, right x above 4) clears all four flags;
            // a T pose that sets isEx also meets this test.
            if (lhx < -4.0f && rhx > 4.0f) {
                // Reset of the whole sm

                specialL = false;
                specialR = false;
                brakeL = false;
                brakeR = false;

            } else {
                // Per hand: at or above 3 turns the hand to special, below -1.5 clears it, and in
                // between a special hand turns to brake only once it drops under 2, while an idle
                // hand turns to brake above -0.5. For example, left y 3.2 sets special, 2.5 keeps
                // it, and 1.8 turns it to brake.
                if (lhy >= 3.0f) {
                    specialL = true;
                    brakeL = false;
                } else if (lhy < -1.5) {
                    specialL = false;
                    brakeL = false;
                } else {
                    if (specialL && lhy < 2.0f) {
                        specialL = false;
                        brakeL = true;
                    }
                    if (!brakeL && !specialL && lhy > -0.5) {
                        specialL = false;
                        brakeL = true;
                    }
                }
            
                if (rhy >= 3.0f) {
                    specialR = true;
                    brakeR = false;
                }  else if (rhy < -1.5) {
                    specialR = false;
                    brakeR = false;
                } else {
                    if (specialR && rhy < 2.0f) {
                        specialR = false;
                        brakeR = true;
                    }
                    if (!brakeR && !specialR && rhy > -0.5) {
                        specialR = false;
                        brakeR = true;
                    }
                }
            }

            bool brake = brakeL && brakeR;

            bool isEx = false;
            // Exit needs both hands spread beyond 4.5 sideways with both heights between -3.5 and
            // 2.5.
            if (Mathf.Abs(lhy + 0.5f) < 3.0f && Mathf.Abs(rhy + 0.5f) < 3.0f && lhx <= -4.5f && rhx >= 4.5f) {
                isEx = true;                
            }

			bool trick1 = false;
			bool trick2 = false;

            bool trick3 = false;

			// Both hands special is shown only as trick 3, never together with tricks 1 and 2.
			if (specialL && specialR)
			{
				trick3 = true;
			}
			else
			{
                if (specialL)
		            trick1 = true;
                if (specialR)
                    trick2 = true;
            }
            // The spine's x is clamped to [-1, 1] to match the slider range.
            float rot = XtrGameInput.SpineVect.x;
            if (rot > 1.0f) {
                rot = 1.0f;
            } else if (rot < -1.0f) {
                rot = -1.0f;
            }

            // Head up/down
            float hy = XtrGameInput.Head.y;
            // Crouch turns on below -1 and off only above -0.5, so a head between those heights
            // keeps the previous state; crouching also hides the brake display.
            if (hy < -1.0f) {
                isUp = false;
                brake = false;
            } else if (hy > -0.5) {
                isUp = true;
            }

            float xx = 0.2f * Screen.width;
            float yy = 0.5f * Screen.height;
            // The return values of these toggles and the slider are ignored, so they only mirror
            // the computed state and cannot be changed by clicking.
            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), brake, "Brake (both hands up to shoulders)");
            yy += 20.0f;

            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), trick1, "Trick 1 (left hand up above head)");
            yy += 20.0f;
            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), trick2, "Trick 2 (rigth hand up above head)");
            yy += 20.0f;
            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), trick3, "Trick 3 (both hand up above head)");
            yy += 20.0f;

            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), !isUp, "Crouch");
            yy += 20.0f;

            GUI.HorizontalSlider(new Rect(xx, yy, 200.0f, 20.0f), rot, -1.0f, 1.0f);
            String turnText = String.Format("Turning {0:F2}", rot);
            GUI.Label(new Rect(xx + 220.0f, yy, 350.0f, 20.0f), turnText);
            yy += 20.0f;

            GUI.Toggle(new Rect(xx, yy, 350.0f, 20.0f), isEx, "Exit (T pose)");
            yy += 20.0f;
            
        }

        if (!showDebug && !showDebugSkel) {
            return;
        }

		// Joint positions and the skeleton rate are read under the same lock the data handler
		// writes them in.
		lock(skeletonLock) {
            if (showDebug) {
                GUI.color = Color.blue;

                float x = viewPos.x + jointPos[JointType.ShoulderRight].x * texDim.x;
                float y = viewPos.y + jointPos[JointType.ShoulderRight].y * texDim.y;
                // Two blue rectangles anchored at the right shoulder, sized in twentieths of
                // texDim; with texDim 320x240 the first is 64x42 pixels and starts 36 pixels above
                // the shoulder.
                Rect pos = new Rect(x, y - 3.0f * texDim.y / 20.0f, 4.0f * texDim.x / 20.0f, 3.5f * texDim.y / 20.0f);
                GUI.DrawTexture(pos, drawTex, ScaleMode.StretchToFill);
                pos = new Rect(x + 4.5f * texDim.x / 20.0f, y - 3.0f * texDim.y / 20.0f, 8.0f * texDim.x / 20.0f, 7.0f * texDim.y / 20.0f);
                GUI.DrawTexture(pos, drawTex, ScaleMode.StretchToFill);
            }

			// The radar text is the RGB line (when one has been built) followed by the skeleton
			// FPS; it is only assigned when a debug flag is on, because of the earlier return.
			text = String.Format("{0}{1}{2:F2} Skeleton FPS", text, Environment.NewLine, skeletonFrameRate);
			if (showDebugSkel) {
                GUI.color = Color.red;
				// Each dot is offset by half its size (2 for 4-pixel dots, 4 for 8-pixel ones) so
				// it is centred on the joint.
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.ShoulderLeft].x * texDim.x - 2, viewPos.y + jointPos[JointType.ShoulderLeft].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.ElbowLeft].x * texDim.x - 2, viewPos.y + jointPos[JointType.ElbowLeft].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.HandLeft].x * texDim.x - 4, viewPos.y + jointPos[JointType.HandLeft].y * texDim.y - 4, 8, 8), drawTex, ScaleMode.StretchToFill);
			
                GUI.color = Color.green;
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.ShoulderRight].x * texDim.x - 2, viewPos.y + jointPos[JointType.ShoulderRight].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.ElbowRight].x * texDim.x - 2, viewPos.y + jointPos[JointType.ElbowRight].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.HandRight].x * texDim.x - 4, viewPos.y + jointPos[JointType.HandRight].y * texDim.y - 4, 8, 8), drawTex, ScaleMode.StretchToFill);

				GUI.color = Color.white;
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.Head].x * texDim.x - 4, viewPos.y + jointPos[JointType.Head].y * texDim.y - 4, 8, 8), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.ShoulderCenter].x * texDim.x - 2, viewPos.y + jointPos[JointType.ShoulderCenter].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
				GUI.DrawTexture(new Rect(viewPos.x + jointPos[JointType.HipCenter].x * texDim.x - 2, viewPos.y + jointPos[JointType.HipCenter].y * texDim.y - 2, 4, 4), drawTex, ScaleMode.StretchToFill);
			}
            GUI.color = Color.white;
		}
		
		if (null != radarText) {
			radarText.text = text;
		}
	}	
}
