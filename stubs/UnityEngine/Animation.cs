// Stand-in for the Unity 4.6 engine: Animator parameters and legacy Animation playback of clips by
// time (no curves are sampled: a clip is a name and a length).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		float m_Length;

		/// <summary>
		/// Seconds the clip plays; settable here, as the stand-in has no curves to measure.
		/// </summary>
		public float length { get { return m_Length; } set { m_Length = Math.Max(0f, value); } }
	}

	/// <summary>
	/// A clip in an Animation. While enabled its time runs with Time.time times speed; it stops
	/// (disabled, time back to 0) once its time reaches its length, or 0 when running backwards.
	/// </summary>
	public sealed class AnimationState
	{
		string m_Name;
		AnimationClip m_Clip;
		bool m_Enabled;
		float m_Time;
		float m_Speed = 1f;
		float m_LastSync;
		float m_StartTime;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			m_Name = name;
		}

		public string name { get { return m_Name; } }
		public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }

		public bool enabled { get { Sync(); return m_Enabled; } }

		// Brings the time up to now.
		void Sync()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += Math.Max(0f, now - m_LastSync) * m_Speed;
				bool ended = m_Speed >= 0f ? m_Time >= length : m_Time <= 0f;
				if (ended && now > m_StartTime)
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
		}

		internal void Stop()
		{
			Sync();
			m_Enabled = false;
			m_Time = 0f;
		}
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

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
			m_States.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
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

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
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
