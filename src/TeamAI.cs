/*
 * Runs one two-player team's state machine and court positioning; since the class is a plain
 * serializable object, other code must call its Update. SetState only records stateNext. The next
 * Update runs that state's entry actions once, commits the state and zeroes timer, then updates
 * gestures and runs the current state's per-frame work. Regroup and RegroupRandom set preferred
 * play lines, NotifyAttack assigns digger, receiver and possible blocker, and DrawDebug fills a 4
 * by 4 coverage map. Methods index players 0 and 1, so the list needs at least two entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DalteTor.Net.ExtremeMotion;
using DalteTor.Net;

[System.Serializable]
public class TeamAI {

    public enum TeamState
    {
        NONE,
        IDLE,
        SERVE_READY,
        SERVE_GO,
        SERVE_WAIT,
        ATTACK,
        DEFENCE_2,
        DEFENCE_3,
        POINT_WIN,
        POINT_LOSE,
        MATCH_WIN,
        MATCH_LOSE,
    }

    const float MAX_Z = 3f;


	public PlayerTeam teamId;
	public TeamAI other;
	public List<PlayerAI> players;
    public TeamState stateCurrent;
    public TeamState stateNext;
    public bool useGestures;
	public float timer;
    /// <summary>
    /// Play lines and the block point are multiplied by teamSign, so the same layout works on
    /// either side of x = 0.
    /// </summary>
    public float teamSign;
    /// <summary>
    /// Index of the serving player, 0 or 1; the partner is 1 - serveId.
    /// </summary>
    public int serveId;
    [HideInInspector]
    public float[] coverageMap = new float[16];
    /// <summary>
    /// Seconds left before the next random regroup while IDLE.
    /// </summary>
    [HideInInspector]
    public float idleTimer;

    public TeamAI() {
        Reset();
    }

    public void Reset()
    {
        idleTimer = 0f;
        timer = 0;
        serveId = 0;
        for(int i = 0; i < 16; i++) {
            coverageMap[i] = 0f;
        }
    }

    /// <summary>
    /// Nudges one randomly chosen player (integer Range excludes 2, so 0 or 1) by up to one unit in
    /// x and z. It keeps the player at least 2 from x = 0 and within the z limit, then flags a
    /// regroup. For example, x 2.5 nudged by -0.8 gives 1.7, which is replaced by 2 * teamSign.
    /// </summary>
    public void RegroupRandom()
    {
        int playerId = UnityEngine.Random.Range(0, 2);
        float playLineX = players[playerId].transform.position.x;
        float playLineZ = players[playerId].transform.position.z;

        playLineX += UnityEngine.Random.Range(-1f, 1f);
        playLineZ += UnityEngine.Random.Range(-1f, 1f);

        if(Mathf.Abs(playLineX) < 2f) {
            playLineX = 2f * teamSign;
        }
        playLineZ = Mathf.Clamp(playLineZ, -MAX_Z, MAX_Z);

        players[playerId].preferredPlayLineX = playLineX;
        players[playerId].preferredPlayLineZ = playLineZ;

        players[playerId].needRegroup = true;
        players[playerId].SetDelay();
    }

    public void Regroup(bool _bTeleport)
    {
        // Each value is a player's distance from the line |x| = 2. The nearer player takes the
        // front line near 2 and the other the back line near 6, each jittered by up to 1 and
        // signed by teamSign.
        float d0 = Mathf.Abs(Mathf.Abs(players[0].transform.position.x) - 2f);
        float d1 = Mathf.Abs(Mathf.Abs(players[1].transform.position.x) - 2f);

        float r0 = UnityEngine.Random.Range(-1f, 1f);
        float r1 = UnityEngine.Random.Range(-1f, 1f);

        if(d0 < d1) {
            players[0].preferredPlayLineX = (2f + r0) * teamSign;
            players[1].preferredPlayLineX = (6f + r1) * teamSign;
        }
        else {
            players[0].preferredPlayLineX = (6f + r0) * teamSign;
            players[1].preferredPlayLineX = (2f + r1) * teamSign;
        }

        players[0].preferredPlayLineZ = Mathf.Clamp(players[0].transform.position.z, -MAX_Z, MAX_Z);
        players[1].preferredPlayLineZ = Mathf.Clamp(players[1].transform.position.z, -MAX_Z, MAX_Z);

        // Pushes the two z lines apart or together in 0.25 steps until their gap is between 4 and
        // 6. For example, z 0.5 and 1 become -1.25 and 2.75 after seven steps, a gap of 4.
        // Clamping to ±3 still allows a gap of up to 6.
        for(; ; ) {
            float dist = players[1].preferredPlayLineZ - players[0].preferredPlayLineZ;
            dist = Mathf.Abs(dist);

            if(dist < 4f) {
                while(dist < 4f) {
                    if(players[0].preferredPlayLineZ < players[1].preferredPlayLineZ) {
                        players[0].preferredPlayLineZ -= 0.25f;
                        players[1].preferredPlayLineZ += 0.25f;

                        if(players[0].preferredPlayLineZ < -MAX_Z) { players[0].preferredPlayLineZ = -MAX_Z; }
                        if(players[1].preferredPlayLineZ > MAX_Z) { players[1].preferredPlayLineZ = MAX_Z; }
                    }
                    else {
                        players[0].preferredPlayLineZ += 0.25f;
                        players[1].preferredPlayLineZ -= 0.25f;

                        if(players[0].preferredPlayLineZ > MAX_Z) { players[0].preferredPlayLineZ = MAX_Z; }
                        if(players[1].preferredPlayLineZ < -MAX_Z) { players[1].preferredPlayLineZ = -MAX_Z; }
                    }

                    dist = players[1].preferredPlayLineZ - players[0].preferredPlayLineZ;
                    dist = Mathf.Abs(dist);
                }
            }
            else if(dist > 6f) {
                while(dist > 6f) {
                    if(players[0].preferredPlayLineZ < players[1].preferredPlayLineZ) {
                        players[0].preferredPlayLineZ += 0.25f;
                        players[1].preferredPlayLineZ -= 0.25f;

                        if(players[0].preferredPlayLineZ > MAX_Z) { players[0].preferredPlayLineZ = MAX_Z; }
                        if(players[1].preferredPlayLineZ < -MAX_Z) { players[1].preferredPlayLineZ = -MAX_Z; }
                    }
                    else {
                        players[0].preferredPlayLineZ -= 0.25f;
                        players[1].preferredPlayLineZ += 0.25f;

                        if(players[0].preferredPlayLineZ < -MAX_Z) { players[0].preferredPlayLineZ = -MAX_Z; }
                        if(players[1].preferredPlayLineZ > MAX_Z) { players[1].preferredPlayLineZ = MAX_Z; }
                    }

                    dist = players[1].preferredPlayLineZ - players[0].preferredPlayLineZ;
                    dist = Mathf.Abs(dist);
                }
            }
            else {
                break;
            }
        }

        // Both players get a reaction delay. IDLE entry regroups without teleporting, and
        // SERVE_WAIT entry teleports.
        players[0].needRegroup = true;
        players[1].needRegroup = true;

        players[0].SetDelay();
        players[1].SetDelay();

        if(_bTeleport) {
            players[0].Teleport();
            players[1].Teleport();
        }
    }

    public void Update ()
	{
		timer += Time.deltaTime;
		// Entry actions run once, on the first Update after SetState, before stateCurrent changes.
		if (stateCurrent != stateNext) {
            if (stateNext == TeamState.IDLE) {
                // An even regroup happens at once, and the first random regroup follows 1 to 2
                // seconds later.
                idleTimer = UnityEngine.Random.Range(1f, 2f);
                Regroup(false);
			}
            if(stateNext == TeamState.SERVE_READY) {
				ManagerGame.instance.ball.SetServePosition(this);
            }
            if(stateNext == TeamState.POINT_WIN) {
                players[0].SetState(PlayerAI.PlayerState.POINT_WIN);
                players[1].SetState(PlayerAI.PlayerState.POINT_WIN);
            }
            if(stateNext == TeamState.POINT_LOSE) {
                players[0].SetState(PlayerAI.PlayerState.POINT_LOSE);
                players[1].SetState(PlayerAI.PlayerState.POINT_LOSE);
            }
            if(stateNext == TeamState.MATCH_WIN) {
                players[0].SetState(PlayerAI.PlayerState.POINT_WIN);
                players[1].SetState(PlayerAI.PlayerState.POINT_WIN);
            }
            if(stateNext == TeamState.MATCH_LOSE) {
                players[0].SetState(PlayerAI.PlayerState.POINT_LOSE);
                players[1].SetState(PlayerAI.PlayerState.POINT_LOSE);
            }
            if(stateNext == TeamState.SERVE_READY) {
                players[0].serveType = UnityEngine.Random.Range(0, 2);
                players[1].serveType = UnityEngine.Random.Range(0, 2);
                players[0].PlayAnimation("Idle");
                players[1].PlayAnimation("Idle");
            }
            if(stateNext == TeamState.SERVE_WAIT) {
                Regroup(true);
                players[0].PlayAnimation("Idle");
                players[1].PlayAnimation("Idle");
            }

            stateCurrent = stateNext;
			timer = 0f;
		}

		ManagerGame.instance.managerGesture.UpdateGestures();

		switch(stateCurrent) {
            case TeamState.IDLE: {
                    idleTimer -= Time.deltaTime;
                    if (idleTimer < 0f) {
                        // Later random regroups come every 3 to 8 seconds for as long as the team
                        // stays idle.
                        idleTimer = UnityEngine.Random.Range(3f, 8f);
                        RegroupRandom();
                    }
                } break;

            case TeamState.SERVE_READY: {
                    // Serve states are reapplied every frame: the server serves, the partner
                    // idles, and both face the other side.
                    players[serveId].SetState(PlayerAI.PlayerState.SERVE_READY);
                    players[serveId].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
                    players[1 - serveId].SetState(PlayerAI.PlayerState.IDLE);
                    players[1 - serveId].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
                } break;

            case TeamState.SERVE_GO: {
                    players[serveId].SetState(PlayerAI.PlayerState.SERVE_GO);
                    players[serveId].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
                    players[1 - serveId].SetState(PlayerAI.PlayerState.IDLE);
                    players[1 - serveId].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
                } break;

            case TeamState.SERVE_WAIT: {
                    // Both players are held in idle movement, facing the other side, for as long
                    // as SERVE_WAIT lasts.
                    players[0].SetState(PlayerAI.PlayerState.SERVE_WAIT);
                    players[1].SetState(PlayerAI.PlayerState.SERVE_WAIT);

                    players[0].SetMovementState(PlayerAI.MovementState.IDLE, true);
                    players[1].SetMovementState(PlayerAI.MovementState.IDLE, true);

                    players[0].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE, true);
                    players[1].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE, true);
                } break;

            case TeamState.ATTACK: {
				} break;

			case TeamState.DEFENCE_2: {
				} break;

			case TeamState.DEFENCE_3: {
				} break;
		}
	}

	public void SetState(TeamState _state)
	{
        // The change takes effect on the next Update; setting the current state again triggers no
        // entry actions.
        stateNext = _state;
    }

    public Vector3 EvaluateBestOverhandPosition()
    {
        // Always x = 2 on this team's side at z 0, the same x that NotifyAttack gives the
        // receiver.
        float x0 = teamSign * 2f;
        return new Vector3(x0, 0, 0);
    }

    /// <summary>
    /// A dig needs the ball at least 2 units away and not behind the player in its local space
    /// (local z &gt;= 0); a ball 1.5 units away is never dug.
    /// </summary>
    public bool CanDig(PlayerAI _player, Vector3 _vBall)
    {
        float d = Vector3.Distance(_player.transform.position, _vBall);
        if(d < 2f) {
            return false;
        }

        Vector3 v = _player.transform.InverseTransformPoint(_vBall);
        if(v.z < 0) {
            return false;
        }

        return true;
    }

    public void NotifyAttack(Vector3 _vTarget)
    {
        // Dig flags are cleared first, so they reset even when an out-of-field target ends the
        // method early.
        players[0].ResetDig();
        players[1].ResetDig();

        if(ManagerGame.BallInsideField(_vTarget) == false) {
            return;
        }

        Vector3 vBlock = ManagerGame.instance.ball.GetWallPosition();

        int iBlocker = -1;
        // A block is considered only when blocks are on, ballTouchesTotal is not 1, the ball has
        // not been blocked and the wall point is at most 3 high. The point is then dropped to the
        // ground at x = 0.5 * teamSign, and only the nearer player within BLOCKING_DIST may block.
        if(ManagerGame.instance.doBlocks) {
            if(ManagerGame.instance.ballTouchesTotal != 1 && ManagerGame.instance.ball.WasBlocked() == false) {

                if(vBlock.y <= 3f) {
                    vBlock.y = 0;
                    vBlock.x = teamSign * 0.5f;
                    float d0 = Vector3.Distance(players[0].transform.position, vBlock);
                    float d1 = Vector3.Distance(players[1].transform.position, vBlock);

                    if(d0 < d1) {
                        if(d0 < PlayerAI.BLOCKING_DIST) {
                            iBlocker = 0;
                        }
                    }
                    else {
                        if(d1 < PlayerAI.BLOCKING_DIST) {
                            iBlocker = 1;
                        }
                    }
                }
            }
        }

        // The player nearer the target digs, and on a tie player 1 takes it.
        int iDigger = 0;
        int iReciver = 1;
        {
            float d0 = Vector3.Distance(players[0].transform.position, _vTarget);
            float d1 = Vector3.Distance(players[1].transform.position, _vTarget);

            if(d0 < d1) {
            }
            else {
                iDigger = 1;
                iReciver = 0;
            }
        }

        // A ball too close or behind the digger is taken underarm instead.
        bool bDigged = false;
        if(CanDig(players[iDigger], _vTarget)) {
            bDigged = true;

            players[iDigger].SetState(PlayerAI.PlayerState.DIG);
            players[iDigger].SetTargetPosition(_vTarget, true, true, false);
            players[iDigger].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
        }
        else {
            players[iDigger].SetState(PlayerAI.PlayerState.UNDERARM_TAKE);
            players[iDigger].SetTargetPosition(_vTarget, true, false, true);
            players[iDigger].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);
        }
        players[iDigger].SetDelay();

        ManagerGame.instance.ballTarget = players[iDigger];

        // The other player goes to OVERHAND, replaced by BLOCK if it is the chosen blocker; a
        // blocker that turned out to be the digger does not block.
        players[iReciver].SetState(PlayerAI.PlayerState.OVERHAND);

        if(iBlocker == iReciver) {
            players[iReciver].SetState(PlayerAI.PlayerState.BLOCK);
            players[iReciver].SetTargetPosition(vBlock, false, false, false);
            players[iReciver].SetRotationState(PlayerAI.RotationState.TO_OTHER_SIDE);

            ManagerGame.instance.managerGesture.m_Block.Enable(players[iReciver]);
        }
        else {
            // Otherwise the receiver keeps its current z, moves to x = 2 * teamSign and tracks the
            // ball.
            Vector3 vOverPos = players[iReciver].GetPositionCurrent();
            vOverPos.x = 2f * teamSign;

            players[iReciver].SetTargetPosition(vOverPos, true, false, false);
            players[iReciver].SetRotationState(PlayerAI.RotationState.TRACK_BALL);
            players[iReciver].SetDelay();
        }

        ManagerGame.instance.managerGesture.m_Underarm.Enable(players[iDigger]);

        // With gestures, a dig leads to DEFENCE_2 and an underarm take to DEFENCE_3. Without them,
        // an underarm take picks DEFENCE_2 when Range gives 0..29 (30 of 100 values) and DEFENCE_3
        // otherwise.
        if (useGestures) {
            if(bDigged == false) {
                SetState(TeamState.DEFENCE_3);
            }
            else {
                SetState(TeamState.DEFENCE_2);
            }
        }
        else {
            if(bDigged == false) {
                if(UnityEngine.Random.Range(0, 100) < 30) {
                    SetState(TeamState.DEFENCE_2);
                }
                else {
                    SetState(TeamState.DEFENCE_3);
                }
            }
            else {
                SetState(TeamState.DEFENCE_2);
            }
        }
    }

    /// <summary>
    /// Outlines one cell between (x0, z0) and (x1, z1), lifted by a quarter of its coverage so
    /// larger summed distances sit higher.
    /// </summary>
    void DebugCoverage(float x0, float z0, float x1, float z1, float cover)
    {
        float dy = cover * 0.25f;
        Color c = Color.green;
        Debug.DrawLine(new Vector3(x0, dy, z0), new Vector3(x1, dy, z0), c);
        Debug.DrawLine(new Vector3(x1, dy, z0), new Vector3(x1, dy, z1), c);
        Debug.DrawLine(new Vector3(x1, dy, z1), new Vector3(x0, dy, z1), c);
        Debug.DrawLine(new Vector3(x0, dy, z1), new Vector3(x0, dy, z0), c);
    }

    /// <summary>
    /// Fills coverageMap with the sum of both players' distances to each cell center, whether or
    /// not drawing is on. Columns run from x = 8 * teamSign toward 0 in steps of 2, and rows run
    /// from z -4 in steps of 2, so index = column * 4 + row. For teamSign 1, cell 0 spans x 8..6
    /// and z -4..-2, with its center at (7, 0, -3).
    /// </summary>
    public void DrawDebug()
    {
        float signX = teamSign;

        int index = 0;
        int cols = 4;
        float x0 = signX * 8;
        while(cols-- > 0) {
            for(float z0 = -4f; z0 < 4f; z0 += 2f) {
                Vector3 v = new Vector3(x0 - signX, 0, z0 + 1f);

                float d0 = Vector3.Distance(v, players[0].transform.position);
                float d1 = Vector3.Distance(v, players[1].transform.position);
                coverageMap[index] = d0 + d1;

                if(ManagerGame.instance.verboseCoverage) {
                    DebugCoverage(x0, z0, x0 - 2f * signX, z0 + 2, coverageMap[index]);
                }

                index++;
            }
            x0 -= signX * 2f;
        }
    }

}
