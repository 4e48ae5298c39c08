/*
 * Plays referee signal clips on request and steers the neck toward the ball. ChangeState
 * cross-fades a clip and sets waitAnimationTime to its length. Update counts that down and then
 * returns to IDLE, or, for the two out states, continues to the matching point signal. LateUpdate,
 * running after animation, blends the neck between a look at the ball while idle and the animated
 * pose otherwise.
 */
using UnityEngine;

public class Referee : MonoBehaviour
{
    public enum RefereeState
    {
        IDLE = 0,
        POINT_TEAM_A = 1 ,
        POINT_TEAM_B = 2 ,
        NET = 3 ,
        OUT_POINT_TEAM_A = 4 ,
        OUT_POINT_TEAM_B = 5
    }

    protected Animation anim;
    public AnimationClip idle;
    public AnimationClip pointTeamA;
    public AnimationClip pointTeamB;
    public AnimationClip net;
    public AnimationClip pointOut;
    protected RefereeState state;
    protected float waitAnimationTime;
    public GameObject neck;
    protected GameObject neckLerp;
    protected GameObject neckTarget;

	void Start ()
	{
        anim = GetComponentInChildren<Animation>();
        
        anim.CrossFade(idle.name);
		// Signal clips sit on layer 1, above the idle clip on the default layer 0, so they take
		// precedence while they play.
		anim[pointTeamA.name].layer = 1;
		anim[pointTeamB.name].layer = 1;
		anim[net.name].layer = 1;
		anim[pointOut.name].layer = 1;

        state = RefereeState.IDLE;
        waitAnimationTime = 0.0f;

        // Two helper objects under the neck's parent: neckTarget holds the look-at rotation, and
        // neckLerp holds the smoothed rotation written back to the neck each frame.
        neckLerp = new GameObject("lerp");
        neckLerp.transform.parent = neck.transform.parent;
        neckLerp.transform.localPosition = Vector3.zero;
        neckTarget = new GameObject("target");
        neckTarget.transform.parent = neck.transform.parent;
        neckTarget.transform.localPosition = Vector3.zero;
	}

    void Update()
    {
        // Zero means no timed clip; IDLE sets no wait of its own, so it lasts until the next
        // ChangeState.
        if (waitAnimationTime != 0.0f)
        {
            waitAnimationTime -= Time.deltaTime;
            if (waitAnimationTime <= 0.0f)
            {
                waitAnimationTime = 0.0f;
                // OUT_POINT_TEAM_A plays pointOut, then chains into POINT_TEAM_A, whose own wait
                // then leads to IDLE.
                if (state == RefereeState.OUT_POINT_TEAM_A)
                {
                    ChangeState(RefereeState.POINT_TEAM_A);
                }
                else if (state == RefereeState.OUT_POINT_TEAM_B)
                {
                    ChangeState(RefereeState.POINT_TEAM_B);
                }
                else
                {
                    ChangeState(RefereeState.IDLE);
                }
            }
        }
    }

    public void ChangeState(RefereeState _state)
    {
        float blendingTime = 0.5f;
        state = _state;
        if (_state == RefereeState.IDLE)
        {
            anim.CrossFade(idle.name, blendingTime);
        }
        if (_state == RefereeState.POINT_TEAM_A)
        {
            anim.CrossFade(pointTeamA.name, blendingTime);
            waitAnimationTime = pointTeamA.length;
        }
        if (_state == RefereeState.POINT_TEAM_B)
        {
            anim.CrossFade(pointTeamB.name, blendingTime);
            waitAnimationTime = pointTeamB.length;
        }
        if (_state == RefereeState.NET)
        {
            anim.CrossFade(net.name, blendingTime);
            waitAnimationTime = net.length;
        }
        if (_state == RefereeState.OUT_POINT_TEAM_A)
        {
            anim.CrossFade(pointOut.name, blendingTime);
            waitAnimationTime = pointOut.length;
        }
        if (_state == RefereeState.OUT_POINT_TEAM_B)
        {
            anim.CrossFade(pointOut.name, blendingTime);
            waitAnimationTime = pointOut.length;
        }
    }

    void LateUpdate()
    {
        if (neck == null)
        {
            return;
        }
        if (ManagerGame.instance == null)
        {
            return;
        }
        neckTarget.transform.LookAt(ManagerGame.instance.ball.transform.position);
        if (state == RefereeState.IDLE)
        {
            // Each frame moves 1% of the remaining angle toward the ball; outside IDLE it eases
            // back to the animated neck rotation instead.
            neckLerp.transform.rotation = Quaternion.Slerp(neckLerp.transform.rotation, neckTarget.transform.rotation, 0.01f);
        }
        else
        {
            neckLerp.transform.rotation = Quaternion.Slerp(neckLerp.transform.rotation, neck.transform.rotation, 0.01f);
        }
        // Overrides the pose the animation wrote this frame.
        neck.transform.rotation = neckLerp.transform.rotation;
    }
}
