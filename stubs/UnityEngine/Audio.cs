// Stand-in for the Unity 4.6 engine: AudioSource, AudioListener and AudioClip. Nothing is heard;
// a source plays its clip by the real (unscaled) clock and stops at its end unless it loops.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Frequency;

		AudioClip()
		{
		}

		/// <summary>
		/// A clip of lengthSamples samples at frequency a second.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			var c = new AudioClip();
			c.name = name;
			c.m_Samples = lengthSamples;
			c.m_Frequency = frequency;
			return c;
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;
		static bool s_Pause;

		public static float volume { get { return s_Volume; } set { s_Volume = value; } }

		/// <summary>
		/// While true no source moves on through its clip.
		/// </summary>
		public static bool pause
		{
			get { return s_Pause; }
			set
			{
				if (s_Pause == value)
					return;
				foreach (AudioSource s in SceneComponents.All<AudioSource>())
					s.Sync();
				s_Pause = value;
			}
		}
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f;
		bool m_Loop;
		bool m_Mute;
		bool m_Playing;
		bool m_Paused;
		float m_Position;
		float m_LastSync;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { Sync(); m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }

		public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }

		// Brings the position up to now; a clip that does not loop ends at its length.
		internal void Sync()
		{
			float now = Time.unscaledTime;
			if (m_Playing && !m_Paused && !AudioListener.pause)
			{
				m_Position += Math.Max(0f, now - m_LastSync);
				float len = m_Clip == null ? 0f : m_Clip.length;
				if (m_Loop && len > 0f)
				{
					m_Position %= len;
				}
				else if (m_Position >= len)
				{
					m_Playing = false;
					m_Position = 0f;
				}
			}
			m_LastSync = now;
		}

		/// <summary>
		/// Plays the clip from its start, or on from where Pause left it.
		/// </summary>
		public void Play()
		{
			Sync();
			if (m_Clip == null)
				return;
			if (!m_Paused)
				m_Position = 0f;
			m_Paused = false;
			m_Playing = true;
		}

		public void Stop()
		{
			Sync();
			m_Playing = false;
			m_Paused = false;
			m_Position = 0f;
		}

		public void Pause()
		{
			Sync();
			if (m_Playing)
				m_Paused = true;
		}

		// A disabled source falls silent.
		internal override void EnabledChanged()
		{
			if (!enabled)
				Stop();
		}
	}
}
