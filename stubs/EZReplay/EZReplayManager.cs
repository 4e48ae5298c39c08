// Stand-in of the replay plug-in: records the position and rotation of the objects marked for recording,
// one frame per recording interval of game time, and plays the frames back on the same objects, putting
// them back where they were when playback ends. Only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

// The mode as the game compares it: recording is live play, so it equals STOPPED (0).
public enum EZReplayMode
{
	STOPPED = 0,
	RECORDING = 0,
	PLAYING = 1,
}

public static class EZReplayManager
{
	public const EZReplayMode MODE_STOPPED = EZReplayMode.STOPPED;
	public const EZReplayMode MODE_PLAYING = EZReplayMode.PLAYING;

	public static class Mode
	{
		public const EZReplayMode PLAY = EZReplayMode.PLAYING;
		public const EZReplayMode REPLAY = EZReplayMode.PLAYING;
	}

	struct Pose
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	static readonly List<GameObject> marked = new List<GameObject>();
	static readonly List<Pose[]> frames = new List<Pose[]>();
	static Pose[] livePoses;
	static float interval = 0.1f;
	static float clock;
	static bool recording;
	static bool playing;
	static bool exitOnFinished;
	static int step = 1;
	static int position;
	static EZReplayDriver driver;

	public static void mark4Recording(GameObject go)
	{
		if (!marked.Contains(go))
		{
			marked.Add(go);
		}
	}

	public static void setRecordingInterval(float seconds)
	{
		if (seconds > 0f && !float.IsInfinity(seconds))
		{
			interval = seconds;
		}
	}

	// Starts recording; with clear the frames recorded before are dropped.
	public static void record(bool clear)
	{
		stop();
		if (clear)
		{
			frames.Clear();
			marked.RemoveAll(go => go == null);
		}
		recording = true;
		clock = 0f;
		EnsureDriver();
	}

	// speed: frames advanced per interval (0 = 1); backwards starts at the last frame.
	public static void play(int speed, bool playImmediately, bool backwards, bool exitWhenFinished)
	{
		stop();
		livePoses = Capture();
		step = (speed > 0 ? speed : 1) * (backwards ? -1 : 1);
		position = backwards ? frames.Count - 1 : 0;
		exitOnFinished = exitWhenFinished;
		playing = true;
		clock = 0f;
		EnsureDriver();
		if (frames.Count == 0)
		{
			if (exitOnFinished)
			{
				stop();
			}
			return;
		}
		Apply(frames[position]);
	}

	// Ends recording or playback; after playback the objects are back where they were before it.
	public static void stop()
	{
		if (playing && livePoses != null)
		{
			Apply(livePoses);
		}
		livePoses = null;
		playing = false;
		recording = false;
	}

	public static void seek(int frame)
	{
		if (frames.Count == 0)
		{
			return;
		}
		position = System.Math.Max(0, System.Math.Min(frame, frames.Count - 1));
		if (playing)
		{
			Apply(frames[position]);
		}
	}

	// While recording: the index of the next frame recorded; while playing: the frame shown.
	public static int getCurrentPosition()
	{
		return playing ? position : frames.Count;
	}

	public static EZReplayMode getCurrentMode()
	{
		return playing ? EZReplayMode.PLAYING : (recording ? EZReplayMode.RECORDING : EZReplayMode.STOPPED);
	}

	static void EnsureDriver()
	{
		if (driver == null)
		{
			GameObject go = new GameObject("EZReplayManager");
			Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<EZReplayDriver>();
		}
	}

	static Pose[] Capture()
	{
		Pose[] poses = new Pose[marked.Count];
		for (int i = 0; i < marked.Count; i++)
		{
			if (marked[i] != null)
			{
				poses[i].position = marked[i].transform.position;
				poses[i].rotation = marked[i].transform.rotation;
			}
		}
		return poses;
	}

	static void Apply(Pose[] poses)
	{
		for (int i = 0; i < poses.Length && i < marked.Count; i++)
		{
			if (marked[i] != null)
			{
				marked[i].transform.position = poses[i].position;
				marked[i].transform.rotation = poses[i].rotation;
			}
		}
	}

	// Called once a frame by the driver object.
	internal static void Tick(float deltaTime)
	{
		if (!recording && !playing)
		{
			return;
		}
		clock += deltaTime;
		while (clock >= interval && (recording || playing))
		{
			clock -= interval;
			if (recording)
			{
				frames.Add(Capture());
			}
			else
			{
				position += step;
				if (position < 0 || position >= frames.Count)
				{
					position = System.Math.Max(0, System.Math.Min(position, frames.Count - 1));
					if (exitOnFinished)
					{
						stop();
					}
					return;
				}
				Apply(frames[position]);
			}
		}
	}
}

// The object that gives the replay manager its frame clock.
public class EZReplayDriver : MonoBehaviour
{
	void Update()
	{
		EZReplayManager.Tick(Time.deltaTime);
	}
}
