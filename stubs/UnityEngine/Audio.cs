// Stand-in for the engine's audio (AudioSource, AudioClip, AudioRolloffMode, and AudioMixer with
// AudioMixerGroup in UnityEngine.Audio), written from the game's calls. No sound is made: a source
// holds its settings and works out from Time.time whether its clip is still playing and where.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	/// <summary>A sound asset: a name and a length in seconds.</summary>
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
		public float length { get; private set; }

		/// <summary>Makes a clip (the host's way to provide sound assets).</summary>
		internal static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}

	/// <summary>Plays a clip (silently): isPlaying is true from Play/PlayDelayed until Stop or until the clip's length has passed.</summary>
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;
		float m_StartOffset;
		float m_PausedAt;
		float m_StoppedTime;

		/// <summary>Raised when a source starts playing (true) or is stopped while playing (false); the host prints it.</summary>
		internal static event Action<AudioSource, bool> OnPlayChanged;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float panStereo { get; set; }

		/// <summary>Seconds of the clip played since the start (or the delayed start), at the current pitch.</summary>
		float Elapsed { get { return Math.Max(0f, Time.time - m_StartTime) * Math.Abs(pitch) + m_StartOffset; } }
		bool Finished { get { return !loop && pitch != 0f && clip != null && Elapsed >= clip.length; } }

		/// <summary>Seconds until a delayed start begins (0 once it has).</summary>
		internal float Delay { get { return m_Playing ? Math.Max(0f, m_StartTime - Time.time) : 0f; } }

		public bool isPlaying { get { Settle(); return m_Playing && !m_Paused && clip != null; } }

		/// <summary>A clip that has played to its end is stopped, its position back at 0.</summary>
		void Settle()
		{
			if (m_Playing && !m_Paused && Finished) { m_Playing = false; m_StoppedTime = 0f; }
		}

		/// <summary>The playback position in seconds; set while stopped, it is where the next Play starts.</summary>
		public float time
		{
			get
			{
				Settle();
				if (!m_Playing || clip == null) return m_StoppedTime;
				if (m_Paused) return m_PausedAt;
				float t = Elapsed;
				return loop && clip.length > 0f ? t % clip.length : t;
			}
			set
			{
				Settle();
				if (m_Playing && !m_Paused) { m_StartOffset = value; m_StartTime = Math.Max(m_StartTime, Time.time); }
				else if (m_Paused) m_PausedAt = value;
				else m_StoppedTime = value;
			}
		}

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			m_StartOffset = m_StoppedTime;
			m_StoppedTime = 0f;
			m_StartTime = Time.time + Math.Max(0f, delay);
			m_Playing = true;
			m_Paused = false;
			OnPlayChanged?.Invoke(this, true);
		}
		public void Stop()
		{
			if (isPlaying) OnPlayChanged?.Invoke(this, false);
			m_Playing = false;
			m_Paused = false;
			m_StoppedTime = 0f;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			m_PausedAt = time;
			m_Paused = true;
		}

		// The engine plays a playOnAwake source when it is enabled and stops it when disabled.
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() { if (m_Playing) Stop(); }
	}
}

namespace UnityEngine.Audio
{
	/// <summary>A mixer: the exposed parameters (set up by the host) with their values.</summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();

		internal AudioMixer() { }

		/// <summary>Makes a mixer whose exposed parameters start at 0 (the host's way to provide mixer assets).</summary>
		internal static AudioMixer Create(string name, params string[] exposedParameters)
		{
			var mixer = new AudioMixer { name = name };
			foreach (var p in exposedParameters) mixer.m_Exposed[p] = 0f;
			return mixer;
		}

		/// <summary>Adds an output group to this mixer.</summary>
		internal AudioMixerGroup CreateGroup(string name) { return new AudioMixerGroup { name = name, audioMixer = this }; }

		/// <summary>False when the mixer has no exposed parameter of that name.</summary>
		public bool SetFloat(string name, float value)
		{
			if (!m_Exposed.ContainsKey(name)) return false;
			m_Exposed[name] = value;
			return true;
		}
		public bool GetFloat(string name, out float value) { return m_Exposed.TryGetValue(name, out value); }
	}

	/// <summary>An output group of a mixer.</summary>
	public class AudioMixerGroup : Object
	{
		internal AudioMixerGroup() { }
		public AudioMixer audioMixer { get; internal set; }
	}
}
