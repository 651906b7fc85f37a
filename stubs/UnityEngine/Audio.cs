// Part of the engine stand-in (UnityEngine): audio (AudioSource, AudioClip, AudioListener and the
// filters). No sound is made: a playing source advances timeSamples in real time (clip frequency *
// pitch per second, whatever Time.timeScale is, as Unity's audio does) and stops at the clip's end
// unless it loops.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		int m_samples, m_frequency = 44100;
		public int samples { get { return m_samples; } }
		public int frequency { get { return m_frequency; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_samples = Math.Max(0, lengthSamples), m_frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool ignoreListenerVolume, ignoreListenerPause;
		[NonSerialized] double m_position;
		[NonSerialized] bool m_playing;
		[NonSerialized] float m_delay;

		public bool isPlaying { get { return m_playing; } }
		public int timeSamples
		{
			get { return (int)m_position; }
			set { m_position = Math.Max(0, clip != null ? Math.Min(value, clip.samples) : value); }
		}
		// Starts from the current position: 0 after Stop or the clip's end, where Pause left it,
		// or what timeSamples was set to. Play while playing restarts the clip.
		public void Play()
		{
			if (m_playing) m_position = 0;
			m_delay = 0;
			m_playing = clip != null;
		}
		public void PlayDelayed(float delay) { Play(); m_delay = Math.Max(0, delay); }
		public void Stop() { m_playing = false; m_position = 0; m_delay = 0; }
		public void Pause() { if (m_playing) { m_playing = false; } }
		// One-shots overlap the source's own playback and do not change isPlaying.
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }

		internal void Tick(float dt)
		{
			if (!m_playing || !enabled || !m_gameObject.activeInHierarchy || (AudioListener.pause && !ignoreListenerPause)) return;
			if (clip == null) { m_playing = false; return; }
			if (m_delay > 0) { m_delay -= dt; if (m_delay > 0) return; dt = -m_delay; m_delay = 0; }
			m_position += clip.frequency * dt * pitch;
			int end = clip.samples;
			if (m_position >= end || m_position < 0)
			{
				if (loop && end > 0) { m_position %= end; if (m_position < 0) m_position += end; }
				else { m_playing = false; m_position = 0; }
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class AudioLowPassFilter : Behaviour { }
	public class AudioHighPassFilter : Behaviour { }
	public class AudioChorusFilter : Behaviour { }
}
