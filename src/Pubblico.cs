/*
 * Animates one crowd member. Start randomizes skin, visible body parts, hair and glasses, picks a
 * team and chooses the seated or standing state machine, and each Update steps that machine. Both
 * machines share one pattern: a state writes stateNext, and the next Update sees stateCurr !=
 * stateNext, cross-fades that state's idle clip and draws a new 2–6 s randomTimer. Transition
 * clips go through STATE_ANIMATION_BLENDING, which waits the clip's length before moving to
 * stateAfterAnimation. Point, Applause and Reset only set or clear flags and timers that the
 * machines consume.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pubblico : MonoBehaviour {

	public GameObject lowerBodySit1;
	public GameObject lowerBodySit2;
	public GameObject lowerBody1;
	public GameObject lowerBody2;
	public GameObject lowerBody3;
    public GameObject upperBody1;
	public GameObject upperBody2;
	public List<GameObject> hair;
	public List<GameObject> glasses;
	public GameObject hat;
	public GameObject facialHair1;
	public GameObject facialHair2;
	
	public AnimationClip idle_base;
	public AnimationClip idle_base_to_esult;
	
	public AnimationClip fianco_idle;
	public AnimationClip fianco_to_protesta1;
    public AnimationClip fianco_to_protesta2;
    public AnimationClip fianco_to_incrociate;
	public AnimationClip incrociate_to_fianco;
	
	public AnimationClip incrociate_idle;
	public AnimationClip incrociate_to_applauso;
	
	public AnimationClip applauso_idle;
	public AnimationClip seduto_to_applauso;
    public AnimationClip applauso_to_seduto;
	
	public AnimationClip idle_seduto;
	public AnimationClip idle_seduto_panchina;
    public AnimationClip idle_mano_su;
    public AnimationClip mano_su;
	public AnimationClip mano_giu;

    public List<Texture> skin;
					
	/// <summary>
	/// Sets the rotate flag on this object's NeckTracker; every state entry enables it, and
	/// entering STATE_MANO_SU disables it.
	/// </summary>
	void TrackBall(bool state)
	{
		this.GetComponent<NeckTracker>().rotate = state;
	}

    /// <summary>
    /// Applies skin[i] as the main texture of the first material of all seven body parts, hidden
    /// ones included; i must be a valid index into skin.
    /// </summary>
    public void SetSkin(int i)
    {
        lowerBodySit1.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
	    lowerBodySit2.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
	    lowerBody1.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
	    lowerBody2.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
	    lowerBody3.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
        upperBody1.renderer.materials[0].SetTexture ("_MainTex", skin[i]);
		upperBody2.renderer.materials[0].SetTexture ("_MainTex", skin[i]); 
    }

    /// <summary>
    /// STATE_ANIMATION_BLENDING is a waiting state for one-shot transition clips; STATE_NONE has no
    /// branch in either machine.
    /// </summary>
    public enum State
    {
        STATE_NONE = 0,
        STATE_IDLE = 1,
        STATE_IDLE_SEDUTO,
        STATE_FIANCO,
        STATE_INCROCIATE,
        STATE_APPLAUSO,
        STATE_BASE_TO_ESULT,
        STATE_MANO_SU,
        STATE_ANIMATION_BLENDING
    }

    public State stateCurr;
    public State stateNext;
    public State stateAfterAnimation;
    /// <summary>
    /// randomTimer is the 2–6 s dwell drawn on each state entry, animTimer is the length of the
    /// transition clip being waited on, and timer counts seconds since entry.
    /// </summary>
    public float randomTimer;
    public float animTimer;
    public float timer;
    /// <summary>
    /// sit is derived from stance in Start and selects UpdateSit over UpdateNormal.
    /// </summary>
    public bool sit;
    public int teamId;
    /// <summary>
    /// Raised by Point or Applause and cleared when a state consumes them; states that don't check
    /// a flag leave it pending.
    /// </summary>
    public bool needToEsult;
    public bool needToProtest;

    public enum Stance
    {
        SIT_GROUND = 0,
        SIT_BENCH = 1,
        STAND = 2
    };
    /// <summary>
    /// Not assigned in this class; Start reads it to choose the lower body and the state machine.
    /// </summary>
    public Stance stance;

    void Start()
    {
        // Random.Range with ints excludes the maximum, giving skin index 0..Count-1, team 0 or 1,
        // lower body 0..4 and upper body 0..1.
        SetSkin(Random.Range(0, skin.Count));

        teamId = Random.Range(0, 2);        

        int lowerBodyType = Random.Range(0, 5);
        int upperBodyType = Random.Range(0, 2);

        sit = false;
        // Standing figures reroll until the lower body is 2, 3 or 4, leaving the lowerBodySit
        // types 0 and 1 to the sitting stances, which force them below.
        if (stance == Stance.STAND)
        {
            while (lowerBodyType == 0 || lowerBodyType == 1)
            {
                lowerBodyType = Random.Range(0, 5);
            }
        }

        if (stance == Stance.SIT_GROUND)
        {
            lowerBodyType = 0;
            sit = true;
        }

        if (stance == Stance.SIT_BENCH)
        {
            lowerBodyType = 1;
            sit = true;
        }

		lowerBodySit1.renderer.enabled = (lowerBodyType == 0);
		lowerBodySit2.renderer.enabled = (lowerBodyType == 1);
		lowerBody1.renderer.enabled = (lowerBodyType == 2);
		lowerBody2.renderer.enabled = (lowerBodyType == 3);
		lowerBody3.renderer.enabled = (lowerBodyType == 4);
        upperBody1.renderer.enabled = (upperBodyType == 0);
		upperBody2.renderer.enabled = (upperBodyType == 1);   
        
		// Exactly one entry of hair and one of glasses is shown; an empty list shows none.
		int i = 0;
		int element = Random.Range(0, hair.Count);
		foreach (GameObject item in hair) 
		{
			item.renderer.enabled = (i == element);
			i++;
		}
		
		i = 0;
		element = Random.Range(0, glasses.Count);
		foreach (GameObject item in glasses) 
		{
			item.renderer.enabled = (i == element);
			i++;
		}

		hat.renderer.enabled = false;
		facialHair1.renderer.enabled = false;
		facialHair2.renderer.enabled = false;

		// Plays the default clip; the machine's first Update cross-fades away from it.
		this.animation.Play();

		// Standing: startAnim 0 keeps STATE_IDLE, 1 gives STATE_FIANCO and 2 gives
		// STATE_INCROCIATE; seated figures always start in STATE_IDLE_SEDUTO. A stateNext that
		// differs from stateCurr makes the first Update run the entry step.
		int startAnim = Random.Range(0, 3);
		
		stateNext = State.STATE_IDLE;		
		if (!sit)
		{
			if (startAnim == 1)
			{
				stateNext = State.STATE_FIANCO;
			}
			else if (startAnim == 2)
			{
				stateNext = State.STATE_INCROCIATE;
			}
		}
		else
		{
			stateNext = State.STATE_IDLE_SEDUTO;
		}
		
		// The first Update's entry step draws randomTimer again and zeros timer.
		randomTimer = Random.Range(2.0f, 6.0f);
		timer = 0.0f;
	}

    /// <summary>
    /// teamId is 0 or 1 from Start; the same team raises needToEsult, and the other team raises
    /// needToProtest.
    /// </summary>
    public void Point(int team)
    {
        if (teamId == team)
        {
            needToEsult = true;
        }
        else
        {
            needToProtest = true;
        }
    }

    public void Applause()
    {
        needToEsult = true;
    }

    /// <summary>
    /// Clears pending flags; during STATE_APPLAUSO it also sets timer to randomTimer so that state
    /// ends on the next Update.
    /// </summary>
    public void Reset()
    {
        needToEsult = false;
        needToProtest = false;

        if (stateCurr == State.STATE_APPLAUSO)
        {
            timer = randomTimer;
        }
    }

    /// <summary>
    /// Seconds used for every CrossFade in both state machines.
    /// </summary>
    public float crossfadeTime;

    void UpdateNormal()
    {
        // Entry step. STATE_ANIMATION_BLENDING has no branch here because its transition clip was
        // already cross-faded when chosen, so only the timers reset.
        if (stateCurr != stateNext)
        {
			TrackBall(true);
			
            if (stateNext == State.STATE_IDLE) 
            {
                animation.CrossFade(idle_base.name, crossfadeTime);
            }
            if (stateNext == State.STATE_FIANCO)
            {
                animation.CrossFade(fianco_idle.name, crossfadeTime);
            }
            if (stateNext == State.STATE_INCROCIATE)
            {
                animation.CrossFade(incrociate_idle.name, crossfadeTime);
            }
            if (stateNext == State.STATE_BASE_TO_ESULT)
            {
                animation.CrossFade(idle_base_to_esult.name, crossfadeTime);
            }
            if (stateNext == State.STATE_APPLAUSO)
            {
                animation.CrossFade(applauso_idle.name, crossfadeTime);
            }
            // Entering STATE_MANO_SU turns TrackBall off after the call above turned it on.
            if (stateNext == State.STATE_MANO_SU)
			{
				TrackBall(false);
                animation.CrossFade(idle_mano_su.name, crossfadeTime);
            }
            stateCurr = stateNext;
            randomTimer = Random.Range(2.0f, 6.0f);
            timer = 0.0f;
        }

        switch (stateCurr)
        {
            case State.STATE_IDLE:
            {
                // After the 2–6 s dwell, a standing idle figure moves to STATE_FIANCO.
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_FIANCO;
                }
                // Checked after the timer, so an esult overrides the move to STATE_FIANCO in the
                // same frame; stateAfterAnimation returns to STATE_IDLE, whose entry cross-fades
                // idle_base again.
                if (needToEsult)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_IDLE;
                    animTimer = idle_base_to_esult.length;
                    animation.CrossFade(idle_base_to_esult.name, crossfadeTime);
                    needToEsult = false;
                }
            }break;
            case State.STATE_FIANCO:
            {
                if (timer >= randomTimer)
                {
                    // Even odds of blending to STATE_INCROCIATE or STATE_MANO_SU, each waiting its
                    // own clip's length.
                    if (Random.Range(0, 100) < 50)
                    {
                        stateNext = State.STATE_ANIMATION_BLENDING;
                        stateAfterAnimation = State.STATE_INCROCIATE;
                        animTimer = fianco_to_incrociate.length;
                        animation.CrossFade(fianco_to_incrociate.name, crossfadeTime);
                    }
                    else
                    {
                        stateNext = State.STATE_ANIMATION_BLENDING;
                        stateAfterAnimation = State.STATE_MANO_SU;
                        animTimer = mano_su.length;
                        animation.CrossFade(mano_su.name, crossfadeTime);
                    }
                }
                // needToProtest is consumed only in STATE_FIANCO. If the timer fired in the same
                // frame, this later branch replaces that choice and its cross-fade, and the figure
                // stays in STATE_FIANCO after the protest clip.
                if (needToProtest)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_FIANCO;
                    // Random.Range(0, 2) yields 0 or 1, picking either protest clip with even
                    // odds.
                    if (Random.Range(0, 2) == 1)
					{
						animTimer = fianco_to_protesta1.length;
                        animation.CrossFade(fianco_to_protesta1.name, crossfadeTime);
					}
					else
					{
						animTimer = fianco_to_protesta2.length;
						animation.CrossFade(fianco_to_protesta2.name, crossfadeTime);
					}
                    needToProtest = false;
                }
            }break;
            case State.STATE_INCROCIATE:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_FIANCO;
                    animTimer = incrociate_to_fianco.length;
                    animation.CrossFade(incrociate_to_fianco.name, crossfadeTime);
                }
                // From STATE_INCROCIATE, an esult plays incrociate_to_applauso and then enters
                // STATE_APPLAUSO; it overrides the timed move back to STATE_FIANCO set just above.
                if (needToEsult)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_APPLAUSO;
                    animTimer = incrociate_to_applauso.length;
                    animation.CrossFade(incrociate_to_applauso.name, crossfadeTime);
                    needToEsult = false;
                }
            }break;
            case State.STATE_MANO_SU:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_FIANCO;
                }
            }break;
            // Applause ends by switching straight to STATE_IDLE, whose entry cross-fades
            // idle_base.
            case State.STATE_APPLAUSO:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_IDLE;
                }
            }break;
            // Waits the transition clip's length. For example, with a 1.5 s clip and 0.02 s
            // frames, it moves on once timer reaches 1.5, and the next entry step cross-fades the
            // target's idle clip.
            case State.STATE_ANIMATION_BLENDING:
            {
                if (timer >= animTimer)
                {
                    stateNext = stateAfterAnimation;
                }
            }break;
        }

        // Incremented after the switch, so timer is 0 during the frame a state is entered.
        timer += Time.deltaTime;
    }

    /// <summary>
    /// Seated counterpart of UpdateNormal: it starts and ends in STATE_IDLE_SEDUTO and leaves
    /// STATE_APPLAUSO through applauso_to_seduto instead of switching directly.
    /// </summary>
    void UpdateSit()
    {
        if (stateCurr != stateNext)
        {
			TrackBall(true);
			
            if (stateNext == State.STATE_IDLE_SEDUTO) 
            {
                // SIT_GROUND uses idle_seduto; SIT_BENCH uses idle_seduto_panchina.
                if (stance == Stance.SIT_GROUND)
                {
                    animation.CrossFade(idle_seduto.name, crossfadeTime);
                }
                else
                {
                    animation.CrossFade(idle_seduto_panchina.name, crossfadeTime);
                }
            }
            if (stateNext == State.STATE_FIANCO)
            {
                animation.CrossFade(fianco_idle.name, crossfadeTime);
            }
            if (stateNext == State.STATE_INCROCIATE)
            {
                animation.CrossFade(incrociate_idle.name, crossfadeTime);
            }
            if (stateNext == State.STATE_APPLAUSO)
            {
                animation.CrossFade(applauso_idle.name, crossfadeTime);
            }
            if (stateNext == State.STATE_MANO_SU)
			{
				TrackBall(false);
                animation.CrossFade(idle_mano_su.name, crossfadeTime);
            }
            stateCurr = stateNext;
            randomTimer = Random.Range(2.0f, 6.0f);
            timer = 0.0f;
        }

        switch (stateCurr)
        {
            case State.STATE_IDLE_SEDUTO:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_FIANCO;
                }
                // An esult from the seated idle reaches applause via seduto_to_applauso, and after
                // randomTimer it goes back through applauso_to_seduto.
                if (needToEsult)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_APPLAUSO;
                    animTimer = seduto_to_applauso.length;
                    animation.CrossFade(seduto_to_applauso.name, crossfadeTime);
                    needToEsult = false;
                }
            }break;
            case State.STATE_FIANCO:
            {
                if (timer >= randomTimer)
                {
                    if (Random.Range(0, 100) < 50)
                    {
                        stateNext = State.STATE_ANIMATION_BLENDING;
                        stateAfterAnimation = State.STATE_INCROCIATE;
                        animTimer = fianco_to_incrociate.length;
                        animation.CrossFade(fianco_to_incrociate.name, crossfadeTime);
                    }
                    else
                    {
                        stateNext = State.STATE_ANIMATION_BLENDING;
                        stateAfterAnimation = State.STATE_MANO_SU;
                        animTimer = mano_su.length;
                        animation.CrossFade(mano_su.name, crossfadeTime);
                    }
                }
                if (needToProtest)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_FIANCO;
                    if (Random.Range(0, 2) == 1)
                    {
                        animTimer = fianco_to_protesta1.length;
                        animation.CrossFade(fianco_to_protesta1.name, crossfadeTime);
                    }
                    else
                    {
                        animTimer = fianco_to_protesta2.length;
                        animation.CrossFade(fianco_to_protesta2.name, crossfadeTime);
                    }
                    needToProtest = false;
                }
            }break;
            case State.STATE_INCROCIATE:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_FIANCO;
                    animTimer = incrociate_to_fianco.length;
                    animation.CrossFade(incrociate_to_fianco.name, crossfadeTime);
                }
                if (needToEsult)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_APPLAUSO;
                    animTimer = incrociate_to_applauso.length;
                    animation.CrossFade(incrociate_to_applauso.name, crossfadeTime);
                    needToEsult = false;
                }
            }break;
            case State.STATE_MANO_SU:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_FIANCO;
                }
            }break;
            case State.STATE_APPLAUSO:
            {
                if (timer >= randomTimer)
                {
                    stateNext = State.STATE_ANIMATION_BLENDING;
                    stateAfterAnimation = State.STATE_IDLE_SEDUTO;
                    animTimer = applauso_to_seduto.length;
                    animation.CrossFade(applauso_to_seduto.name, crossfadeTime);
                }
            }break;
            case State.STATE_ANIMATION_BLENDING:
            {
                if (timer >= animTimer)
                {
                    stateNext = stateAfterAnimation;
                }
            }break;
        }
        timer += Time.deltaTime;
    }

	/// <summary>
	/// Dispatches on sit as set in Start.
	/// </summary>
	void Update()
    {
        if (sit)
        {
            UpdateSit();
        }
        else
        {
            UpdateNormal();
        }
	}
}
