// Stand-in of the engine API (UnityEngine), headless: legacy animation as clocks. Nothing is posed; each playing state's
// time advances with Time.deltaTime * speed once per frame (after Update), a clip that does not loop stops at its end,
// and a cross-fade stops the other states of the layer once the fade is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public class AnimationClip : Object
	{
		// Settable in the stand-in: the host gives each placeholder clip its length.
		public float length { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		internal bool playing;
		internal float weight;
		internal float targetWeight;
		internal float fadeSpeed;

		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public int layer { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public WrapMode wrapMode { get; set; }

		internal void Stop()
		{
			playing = false;
			time = 0f;
			weight = 0f;
			targetWeight = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip m_clip;
		[NonSerialized] HashSet<string> warned;

		// The default clip; setting it also adds its state.
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState { name = newName };
				states.Add(s);
			}
			s.clip = clip;
			if (m_clip == null)
				m_clip = clip;
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		AnimationState Get(string name)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				if (warned == null)
					warned = new HashSet<string>();
				if (warned.Add(name ?? ""))
					Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			}
			return s;
		}

		public bool Play()
		{
			return m_clip != null && Play(m_clip.name);
		}

		// Stops the other states of the layer; a state already playing keeps its time.
		public bool Play(string animation)
		{
			AnimationState s = Get(animation);
			if (s == null)
				return false;
			foreach (AnimationState o in states)
				if (o != s && o.layer == s.layer)
					o.Stop();
			s.playing = true;
			s.weight = s.targetWeight = 1f;
			s.fadeSpeed = 0f;
			return true;
		}

		public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = Get(animation);
			if (s == null)
				return;
			if (fadeLength <= 0f)
			{
				Play(animation);
				return;
			}
			float speed = 1f / fadeLength;
			foreach (AnimationState o in states)
			{
				if (o != s && o.layer == s.layer && o.playing)
				{
					o.targetWeight = 0f;
					o.fadeSpeed = speed;
				}
			}
			if (!s.playing)
				s.weight = 0f;
			s.playing = true;
			s.targetWeight = 1f;
			s.fadeSpeed = speed;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				s.Stop();
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.time = 0f;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		internal void Sample(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.playing)
					continue;
				if (s.fadeSpeed > 0f)
				{
					float step = s.fadeSpeed * dt;
					s.weight = s.weight < s.targetWeight ? Math.Min(s.targetWeight, s.weight + step) : Math.Max(s.targetWeight, s.weight - step);
					if (s.weight == s.targetWeight)
						s.fadeSpeed = 0f;
					if (s.targetWeight == 0f && s.weight == 0f)
					{
						s.Stop();
						continue;
					}
				}
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode;
				if ((mode == WrapMode.Default || mode == WrapMode.Once) && s.time >= s.length)
					s.Stop();
				else if (mode == WrapMode.ClampForever && s.time > s.length)
					s.time = s.length;
			}
		}
	}
}
