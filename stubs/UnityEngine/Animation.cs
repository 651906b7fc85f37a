// Part of the engine stand-in (UnityEngine): Animation, AnimationState, AnimationClip, WrapMode,
// AnimationCurve, Keyframe. Nothing is posed: a playing state only advances its time each frame
// (by Time.deltaTime * speed), which is what the scripts read back through normalizedTime.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public class AnimationState
	{
		internal bool m_playing;
		public string name;
		public AnimationClip clip;
		public float speed = 1;
		public float time;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0; } }
		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		// Loop wraps; ClampForever keeps counting past the ends (the pose would hold);
		// Once/Clamp/Default stop at an end and rewind to 0.
		internal void Advance(float dt)
		{
			if (!m_playing) return;
			time += dt * speed;
			float len = length;
			if (len <= 0) return;
			if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) time = Mathf.Repeat(time, len);
			else if (wrapMode != WrapMode.ClampForever && (time > len || time < 0)) { m_playing = false; time = 0; }
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[NonSerialized] bool m_autoPlayed;
		[NonSerialized] Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		[NonSerialized] List<AnimationState> m_order = new List<AnimationState>();

		// Each copy gets its own states.
		internal override void AfterClone(Component source)
		{
			Animation src = (Animation)source;
			m_states = new Dictionary<string, AnimationState>(); m_order = new List<AnimationState>();
			foreach (AnimationState s in src.m_order) { AnimationState c = s.Copy(); m_states[c.name] = c; m_order.Add(c); }
		}

		// The state of that name; one is made on demand (with a 1 s placeholder clip).
		public AnimationState this[string name]
		{
			get
			{
				if (!m_states.TryGetValue(name, out AnimationState s))
					s = AddState(new AnimationClip { name = name }, name);
				return s;
			}
		}
		AnimationState AddState(AnimationClip clip, string name)
		{
			AnimationState s = new AnimationState { name = name, clip = clip };
			s.wrapMode = clip.wrapMode;
			m_states[name] = s;
			m_order.Add(s);
			return s;
		}

		public bool isPlaying { get { foreach (AnimationState s in m_order) if (s.m_playing) return true; return false; } }
		// Plays the state (without rewinding it) and stops the others.
		public bool Play(string name)
		{
			AnimationState target = this[name];
			foreach (AnimationState s in m_order) if (s != target) s.m_playing = false;
			target.m_playing = true;
			m_autoPlayed = true;
			return true;
		}
		public void CrossFade(string name) { Play(name); }

		// Once a frame, after Update. The default clip starts at the first tick when playAutomatically.
		internal void Tick(float dt)
		{
			if (!enabled || !m_gameObject.activeInHierarchy) return;
			if (!m_autoPlayed)
			{
				m_autoPlayed = true;
				if (playAutomatically && clip != null && !isPlaying) Play(clip.name);
			}
			foreach (AnimationState s in m_order.ToArray()) s.Advance(dt);
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Evaluate is linear between keys and clamped outside them.
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set { m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time)); }
		}
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
			{
				if (time <= m_keys[i].time)
				{
					Keyframe a = m_keys[i - 1], b = m_keys[i];
					float span = b.time - a.time;
					return span <= 0 ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			}
			return m_keys[m_keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{ return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{ return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
	}
}
