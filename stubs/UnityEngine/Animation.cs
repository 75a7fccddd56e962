// Stand-in for the Unity 4.6 engine: Animator parameters and legacy Animation playback of clips by
// time (no curves are sampled: a clip is a name and a length).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public sealed class AnimationClip : Object
	{
		float m_Length;
		float m_FrameRate = 60f;
		WrapMode m_WrapMode;

		/// <summary>
		/// Seconds the clip plays; settable here, as the stand-in has no curves to measure.
		/// </summary>
		public float length { get { return m_Length; } set { m_Length = Math.Max(0f, value); } }
		public float frameRate { get { return m_FrameRate; } set { m_FrameRate = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	/// <summary>
	/// A clip in an Animation. While enabled its time runs with Time.time times speed; a clip that
	/// does not loop stops (disabled, time back to 0) once its time reaches its length.
	/// </summary>
	public sealed class AnimationState
	{
		internal Animation m_Animation;
		string m_Name;
		AnimationClip m_Clip;
		bool m_Enabled;
		float m_Time;
		float m_Speed = 1f;
		float m_Weight;
		float m_LastSync;
		float m_StartTime;
		WrapMode m_WrapMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = clip.wrapMode;
		}

		public string name { get { return m_Name; } set { m_Name = value; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }
		public float speed { get { Sync(); return m_Speed; } set { Sync(); m_Speed = value; } }
		public float weight { get { return m_Weight; } set { m_Weight = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public bool enabled
		{
			get { Sync(); return m_Enabled; }
			set
			{
				Sync();
				if (value && !m_Enabled)
					m_StartTime = Time.time;
				m_Enabled = value;
			}
		}

		public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		// Whether it loops: its own wrap mode, else the Animation's; Default and Once play once.
		bool Loops
		{
			get
			{
				WrapMode w = m_WrapMode != WrapMode.Default ? m_WrapMode : m_Animation == null ? WrapMode.Default : m_Animation.wrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}

		// Brings the time up to now.
		void Sync()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += Math.Max(0f, now - m_LastSync) * m_Speed;
				bool ended = m_Speed >= 0f ? m_Time >= length : m_Time <= 0f;
				if (ended && !Loops && now > m_StartTime)
				{
					m_Enabled = false;
					m_Time = 0f;
				}
			}
			m_LastSync = now;
		}

		internal void Start()
		{
			Sync();
			if (!m_Enabled)
			{
				m_Time = m_Speed >= 0f ? 0f : length;
				m_StartTime = Time.time;
				m_Enabled = true;
			}
			m_Weight = 1f;
		}

		internal void Stop()
		{
			Sync();
			m_Enabled = false;
			m_Time = 0f;
			m_Weight = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		bool m_PlayAutomatically = true;
		WrapMode m_WrapMode;

		/// <summary>
		/// The default clip, played by Play().
		/// </summary>
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.name == name)
						return s;
				}
				return null;
			}
		}

		/// <summary>
		/// Adds the clip under the name, in place of a clip already there.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		/// <summary>
		/// Stops the other clips and starts this one from its beginning unless it is playing already.
		/// False when there is no clip of that name.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in m_States)
			{
				if (s != state)
					s.Stop();
			}
			state.Start();
			return true;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
				s.Stop();
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.enabled)
						return true;
				}
				return false;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// Holds the parameters the state machine would read.
	/// </summary>
	public sealed class Animator : Behaviour
	{
		List<string> m_IntNames = new List<string>();
		List<int> m_IntValues = new List<int>();

		public void SetInteger(string name, int value)
		{
			int i = m_IntNames.IndexOf(name);
			if (i < 0)
			{
				m_IntNames.Add(name);
				m_IntValues.Add(value);
			}
			else
			{
				m_IntValues[i] = value;
			}
		}

		public int GetInteger(string name)
		{
			int i = m_IntNames.IndexOf(name);
			return i < 0 ? 0 : m_IntValues[i];
		}
	}
}
