/*
 * The host's log of a match, read after each frame: each match state change, each point with its
 * reason, the touches of the rally, the referee's sign, the crowd's reaction and the score, and the
 * end of each set and of the match with the message drawn.
 */
using System.IO;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Keeps the last seen game, state, set count, scores and pause flag between calls, so Frame
	/// writes a line only when one of them differs from what it saw on the previous call.
	/// </summary>
	public static class MatchLog
	{
		/// <summary>
		/// The game instance the cached values belong to; when a different instance appears, the
		/// state, set count and scores restart from zero.
		/// </summary>
		static ManagerGame game;
		static ManagerGame.GameState state;
		static int sets;
		static int scoreA;
		static int scoreB;
	static bool paused;

		public static void Frame(TextWriter log)
		{
			ManagerGame g = ManagerGame.instance;
			// With no game in the scene the cache is dropped, so the next game found is treated as
			// new.
			if(g == null) {
				game = null;
				return;
			}
			if(g != game) {
				game = g;
				// Using STATE_NONE as the baseline makes the first frame of a new game log its
				// current state, unless that state is STATE_NONE itself.
				state = ManagerGame.GameState.STATE_NONE;
				sets = 0;
				scoreA = 0;
				scoreB = 0;
			}
			ManagerScore score = g.managerScore;
			// A finished set shows as one more stored match, and a point shows as a changed
			// current score; Point refreshes the cache, so each change is logged once.
			if(score.matches.Count != sets || score.currentMatch.scoreTeamA != scoreA || score.currentMatch.scoreTeamB != scoreB) {
				Point(log, g, score);
			}
			// The pause flag is static on ManagerGame and is not reset with the game, so its
			// cached copy carries over between instances.
			if(ManagerGame.paused != paused) {
			paused = ManagerGame.paused;
			log.WriteLine("[{0}] match: {1}", Time.frameCount, paused ? "paused" : "resumed");
		}
		if(g.stateCurrent != state) {
				state = g.stateCurrent;
				string message = "";
				// For set point, match point and court change, the first label drawn this frame is
				// appended in quotes.
				if(state == ManagerGame.GameState.STATE_POINT_SET || state == ManagerGame.GameState.STATE_POINT_MATCH || state == ManagerGame.GameState.STATE_CHANGE_COURT) {
					message = " \"" + Drawn() + "\"";
				}
				if(state == ManagerGame.GameState.STATE_CHANGE_COURT) {
					// The sign of team 0's teamSign gives the half of x where team A stands after
					// the change.
					message += " team A on the side x " + (g.managerAI.teams[0].teamSign < 0 ? "< 0" : "> 0") + ", lights " + Lights();
				}
				log.WriteLine("[{0}] match: {1}{2}", Time.frameCount, state, message);
			}
		}

		static void Point(TextWriter log, ManagerGame g, ManagerScore score)
		{
			string team;
			string set = "";
			// When the set count grew, the winner and final score come from the last finished set;
			// otherwise the team whose score moved wins, e.g. cached 3-2 and now 3-3 gives TEAM_B.
			if(score.matches.Count != sets) {
				ManagerScore.Match last = score.matches[score.matches.Count - 1];
				team = last.winner.ToString();
				set = string.Format("; set {0} to {1} {2}-{3}", score.matches.Count, last.winner, last.scoreTeamA, last.scoreTeamB);
			} else {
				team = score.currentMatch.scoreTeamA != scoreA ? "TEAM_A" : "TEAM_B";
			}
			sets = score.matches.Count;
			scoreA = score.currentMatch.scoreTeamA;
			scoreB = score.currentMatch.scoreTeamB;
			Vector3 ball = g.ball.transform.position;
			string reason = "out";
			// The ball within 0.5 of x = 0 and above height 0.5 counts as net, e.g. (0.2, 1, 3);
			// otherwise it is in or out by BallInsideField.
			if(Mathf.Abs(ball.x) < 0.5f && ball.y > 0.5f) {
				reason = "net";
			} else if(ManagerGame.BallInsideField(ball)) {
				reason = "in";
			}
			// The format indices are out of order, {9} being the frame and {10}/{11} the power
			// bars, so new arguments must keep them in step.
			log.WriteLine(string.Format("[{9}] match: point {0} ({1}, {2} touches), referee {3}, crowd {4}, camera {5:0} deg off the ball, power bars {10}/{11}; score {6}-{7}{8}",
				team, reason, g.ballTouchesTotal, RefereeSign(), Crowd(), CameraOff(ball), scoreA, scoreB, set, Time.frameCount, g.powerBarA.percValue, g.powerBarB.percValue));
		}

		// The text the match drew this frame.
		static string Drawn()
		{
			// The first Label with non-empty text in draw order wins; with none the result is an
			// empty string.
			foreach(GuiDraw d in EngineHost.LastFrameDraws) {
				if(d.Kind == "Label" && !string.IsNullOrEmpty(d.Text)) {
					return d.Text;
				}
			}
			return "";
		}

		static string Lights()
		{
			string on = "";
			// Each lit light appends its tag, e.g. only LightSideB lit gives "LightSideB on", and
			// none lit gives just "on".
			foreach(string tag in new string[] { "LightSideA", "LightSideB" }) {
				foreach(GameObject go in GameObject.FindGameObjectsWithTag(tag)) {
					if(go.GetComponent<Light>().enabled) {
						on += tag + " ";
					}
				}
			}
			return on.Trim() + " on";
		}

		static string RefereeSign()
		{
			GameObject go = GameObject.FindGameObjectWithTag("Referee");
			if(go == null) {
				return "none";
			}
			Referee r = go.GetComponent<Referee>();
			Animation a = go.GetComponentInChildren<Animation>();
			// If several clips play, the one earliest in this list is reported.
			foreach(AnimationClip c in new AnimationClip[] { r.net, r.pointOut, r.pointTeamA, r.pointTeamB }) {
				if(a.IsPlaying(c.name)) {
					return c.name;
				}
			}
			return "idle";
		}

		// Billboard spectators that cheer or protest the point.
		static string Crowd()
		{
			int cheer = 0;
			int protest = 0;
			foreach(GameObject go in GameObject.FindGameObjectsWithTag("Pubblico")) {
				PubblicoBillboard b = go.GetComponent<PubblicoBillboard>();
				if(b == null) {
					continue;
				}
				bool change = b.stateNext != b.stateCurr;
				// A billboard can count as both cheering and protesting at once.
				if(b.needToEsult || change && (b.stateNext == PubblicoBillboard.State.STATE_APPLAUSO || b.stateNext == PubblicoBillboard.State.STATE_APPLAUSO2)) {
					cheer++;
				}
				if(b.needToProtest || change && b.stateNext == PubblicoBillboard.State.STATE_MANO_SU) {
					protest++;
				}
			}
			return cheer + " cheer " + protest + " protest";
		}

		static float CameraOff(Vector3 ball)
		{
			Camera cam = Camera.main;
			if(cam == null) {
				return 180f;
			}
			// The clamp keeps Acos inside its domain against rounding; a ball straight ahead gives
			// 0 and one behind gives 180, the value also used with no main camera.
			return Mathf.Acos(Mathf.Clamp(Vector3.Dot(cam.transform.forward, (ball - cam.transform.position).normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}
	}
}
