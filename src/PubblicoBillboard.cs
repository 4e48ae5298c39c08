/*
 * Plays a flat crowd member from a sprite sheet laid out as 8 columns by 4 rows. Each state picks
 * a frame range, speed and looping mode. Update advances the frame and sets the texture offset,
 * then lets UpdateNormal choose the next state, which is applied on the following Update. Point,
 * Applause and Reset drive it through the same flags as Pubblico.
 */
using UnityEngine;

public class PubblicoBillboard : MonoBehaviour {
    public float animationTimer;
    public int animationIdx;

    public int frameB;
    public int frameE = 10;
    public int teamId;
    public bool needToEsult;
    public bool needToProtest;
    public enum State
    {
        STATE_NONE = 0,
        STATE_IDLE = 1,
        STATE_APPLAUSO,
        STATE_MANO_SU,
        STATE_APPLAUSO2
    }

    public State stateCurr;
    public State stateNext;

    protected float timer;
    
    protected float randomTimer;
    
    protected bool looping;
    protected bool endAnim;
    protected float animSpeed = 1.0f;

	// Use this for initialization
	void Start () {
        // stateCurr equals stateNext here, so the entry block in Update doesn't run for this first
        // idle; looping and animSpeed keep their field values.
        teamId = Random.Range(0, 2);
        frameB = 8;
        frameE = 8;
        animationIdx = frameB;
        timer = 0.0f;
        stateCurr = State.STATE_IDLE;
        stateNext = State.STATE_IDLE;
		
	}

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

    public void Reset()
    {
        needToEsult = false;
        needToProtest = false;
    }

    void UpdateNormal()
    {
        switch (stateCurr)
        {
            case State.STATE_IDLE:
                {
                    // Only STATE_IDLE consumes the flags. An even number from 0..99 picks
                    // STATE_APPLAUSO and an odd one picks STATE_APPLAUSO2, so the odds are even. A
                    // protest set in the same frame is checked last and wins.
                    if (needToEsult)
                    {
                        int chance = Random.Range(0, 100);
                        if (chance % 2 == 0)
                        {
                            stateNext = State.STATE_APPLAUSO;
                        }
                        else
                        {
                            stateNext = State.STATE_APPLAUSO2;
                        }
                        needToEsult = false;
                    }
                    if (needToProtest)
                    {
                        stateNext = State.STATE_MANO_SU;
                        needToProtest = false;
                    }
                } break;
            case State.STATE_MANO_SU:
                {
                    if (endAnim)
                    {
                        endAnim = false;
                        stateNext = State.STATE_IDLE;
                    }
                } break;
            // The looping clap runs until the 2–6 s randomTimer drawn on entry has passed; the
            // other states end when their one-shot range reaches its end.
            case State.STATE_APPLAUSO:
                {
                    if (timer > randomTimer)
                    {
                        endAnim = false;
                        stateNext = State.STATE_IDLE;
                    }
                } break;
            case State.STATE_APPLAUSO2:
                {
                    if (endAnim)
                    {
                        endAnim = false;
                        stateNext = State.STATE_IDLE;
                    }
                } break;
        }
    }

	// Update is called once per frame
	void Update () {
        timer += Time.deltaTime;
        if (stateCurr != stateNext)
        {
            stateCurr = stateNext;
 
            // Looping ranges include frameE; one-shot ranges stop at frameE - 1, so STATE_MANO_SU
            // shows frames 9–15 and STATE_APPLAUSO2 shows 16–25.
            if (stateCurr == State.STATE_IDLE)
            {
                animSpeed = 1.0f;
                frameB = 8;
                frameE = 8;
                animationIdx = frameB;
                looping = true;
            }
            if (stateCurr == State.STATE_APPLAUSO)
            {
                animSpeed = 6.0f;
                frameB = 0;
                frameE = 7;
                animationIdx = frameB;
                looping = true;
            }
            if (stateCurr == State.STATE_MANO_SU)
            {
                animSpeed = 2.0f;
                frameB = 9;
                frameE = 16;
                animationIdx = frameB;
                looping = false;
            }
            if (stateCurr == State.STATE_APPLAUSO2)
            {
                animSpeed = 2.0f;
                frameB = 16;
                frameE = 26;
                animationIdx = frameB;
                looping = false;
            }
            timer = 0.0f;
            randomTimer = Random.Range(2.0f, 6.0f);
            endAnim = false;
        }

        // A frame lasts 0.2 s divided by animSpeed, e.g. about 0.033 s at speed 6. Subtracting 0.2
        // keeps the remainder, but at most one frame advances per Update.
        animationTimer += Time.deltaTime * animSpeed;
        if (animationTimer >= 0.2f)
        {
            animationIdx++;
            if (looping)
            {
                if (animationIdx > frameE)
                {
                    animationIdx = frameB;
                }
            }
            else
            {
                if (animationIdx >= frameE)
                {
                    animationIdx = frameE - 1;
                    endAnim = true;
                }
            }


            animationTimer -= 0.2f;
        }

        // Maps the frame index to an atlas cell: frame 17 gives column 1 and row 2, so x = 0.125,
        // y = 0.5 and the offset is (0.125, 0.5).
        float x = (animationIdx % 8) / 8.0f; 
        float y = (animationIdx / 8) / 4.0f;
        renderer.material.SetTextureOffset("_MainTex", new Vector2(x, 1.0f - y));

        // Runs after the frame is drawn, so a state chosen here takes effect next Update.
        UpdateNormal();
	}
}
