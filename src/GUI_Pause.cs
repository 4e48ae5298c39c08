/*
 * Runs a pause overlay as a state machine stepped in Update. INIT hides all textures and moves to
 * READY, and an exit input passed to updateStatus starts FADE_IN. OPEN shows charge bars for exit
 * and resume. A full resume charge leads through FADE_OUT to a three-second COUNTDOWN drawn in
 * OnGUI, which returns to READY. updateStatus must be called with the current inputs while open,
 * since it accumulates Time.deltaTime into the charges. justOpened and restarted are set true here
 * and never cleared in this class.
 */
using UnityEngine;

public class GUI_Pause : MonoBehaviour {

	private enum StatusType
	{
		INIT,
		READY,
		FADE_IN,
		OPEN,
		FADE_OUT,
		COUNTDOWN
	};

	private const float CHARGE_DELAY = 1f;
	private const float FADE_DELAY = 0.5f;
	
	public bool useImmediateClick;
	
	private GameObject exitOff;
	private GameObject exitOn;
	private GameObject resumeOff;
	private GameObject resumeOn;
	
	private StatusType status;
	private float exitCharge;
	private bool exitWasReleased;
	private float resumeCharge;
	
	private float delay;
	
	[HideInInspector]
	public bool justOpened;
	[HideInInspector]
	public bool restarted;
	
	// count down
	private GUIStyle style;
	public Font font;
	public Color textColor;

	// Use this for initialization
	void Start ()
	{
		style = new GUIStyle();
		style.font = font;
		style.fontSize = 80;
		style.alignment = TextAnchor.MiddleCenter;
		
		exitOff = transform.Find("ExitOff").gameObject;
		exitOn = transform.Find("ExitOn").gameObject;
		
		Transform tmp = transform.Find("ResumeOff");
		
		if(tmp != null)
		{
			resumeOff = tmp.gameObject;
		}
		
		tmp = transform.Find("ResumeOn");
		
		if(tmp != null)
		{
			resumeOn = tmp.gameObject;
		}

		status = StatusType.INIT;
		exitCharge = 0f;
		exitWasReleased = false;
		
		resumeCharge = 0f;
		
		delay = 0f;
		
		justOpened = false;
		restarted = false;
	}
	
	/// <summary>
	/// Color is a struct, so the copy is edited and then written back to the texture.
	/// </summary>
	private static void setAlpha(GameObject obj, float a)
	{
		Color c = obj.guiTexture.color;
		
		c.a = a;
		
		obj.guiTexture.color = c;
	}
	
	public void updateStatus(bool exit, bool resume)
	{
		if(status == StatusType.READY)
		{
			if(exit)
			{
				justOpened = true;
				status = StatusType.FADE_IN;
				
				delay = FADE_DELAY;
				
				exitCharge = 0f;
				exitWasReleased = false;
				
				resumeCharge = 0f;
			}
		}
		else if(status == StatusType.OPEN)
		{
			if(exit)
			{
				// With immediate click, exit fills only after a release, so the press that opened
				// the overlay doesn't count; exitWasReleased is cleared on opening.
				if(useImmediateClick)
				{
					if(exitWasReleased)
						exitCharge = 1f;
				}
				else
					exitCharge += Time.deltaTime;
			}
			else
			{
				exitWasReleased = true;
				exitCharge = 0f;
			}
			
			// Resume is ignored when no ResumeOn child exists; releasing it resets its charge.
			if(resume && resumeOn != null)
			{
				if(useImmediateClick)
					resumeCharge = CHARGE_DELAY;
				else
					resumeCharge += Time.deltaTime;
			}
			else
			{
				resumeCharge = 0f;
			}
		}
	}
	
	void OnGUI()
	{
		if(status == StatusType.COUNTDOWN)
		{
			int n = Mathf.CeilToInt(delay);
			
			// diff runs from 1 down to 0 within each second. For example, delay 2.7 gives n 3,
			// diff 0.7, alpha sin(0.3π)≈0.81 and font size ceil(80+160·cos(0.35π))=153, so the
			// digit grows from 80 toward 240 as the second ends.
			float diff = delay + 1f - n;
			
			float alpha = 1f;
			
			if(diff < FADE_DELAY)
			{
				alpha = Mathf.Sin(diff * Mathf.PI);
			}
			else
			{
				alpha = Mathf.Sin((1f - diff) * Mathf.PI);
			}
			
			style.fontSize = Mathf.CeilToInt(80f + 160f * Mathf.Cos(diff * Mathf.PI * 0.5f));

			textColor.a = 0.2f + alpha * 0.8f;
			style.normal.textColor = textColor;
			
			GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height), "" + n, style);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		switch(status)
		{
			case StatusType.READY:
				break;
			
			case StatusType.OPEN:
				float val = exitCharge;
		
				if(val >= 1f)
				{
					val = 1f;
				}

				setAlpha(exitOn, val);
				
				if(resumeOn != null)
				{
					// Resume alpha is the charge over CHARGE_DELAY; reaching 1 starts FADE_OUT.
					val = resumeCharge / CHARGE_DELAY;
					
					if(val >= 1f)
					{
						val = 1f;
						status = StatusType.FADE_OUT;
					}
					
					setAlpha(resumeOn, val);
				}
				break;
				
			// Setup happens on the first Update after Start and leaves all textures transparent.
			case StatusType.INIT:
				status = StatusType.READY;
				
				setAlpha(exitOff, 0f);
				setAlpha(exitOn, 0f);
				
				if(resumeOff != null)
				{
					setAlpha(resumeOff, 0f);
				}
				
				if(resumeOn != null)
				{
					setAlpha(resumeOn, 0f);
				}

				break;
			
			case StatusType.FADE_IN:
				delay -= Time.deltaTime;
				
				// Alpha rises with elapsed fade time; for example, 0.3 s left gives 1 - 0.3/0.5 =
				// 0.4.
				float alpha = 1f - delay / FADE_DELAY;
				
				if(delay <= 0f)
				{
					alpha = 1f;
					status = StatusType.OPEN;
				}
				
				setAlpha(exitOff, alpha);
				
				if(resumeOff != null)
				{
					setAlpha(resumeOff, alpha);
				}
				break;
			
			case StatusType.FADE_OUT:
				delay -= Time.deltaTime;
				
				alpha = delay / FADE_DELAY;
				
				if(delay <= 0f)
				{
					alpha = 0f;
					status = StatusType.COUNTDOWN;
					delay = CHARGE_DELAY + 2f /* 3 secondi (2 secondi + 1 di ritardo */;
				}
				
				setAlpha(exitOff, alpha);
				setAlpha(exitOn, alpha);
				
				if(resumeOff != null)
				{
					setAlpha(resumeOff, alpha);
				}
				
				if(resumeOn != null)
				{
					setAlpha(resumeOn, 0f);
				}

				break;
			
			case StatusType.COUNTDOWN:
				delay -= Time.deltaTime;
				
				if(delay <= 0f)
				{
					status = StatusType.READY;
					restarted = true;
				}
				
				break;
		}
	}
}
