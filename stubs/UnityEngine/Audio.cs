// Stand-in for the Unity 4.6 engine: AudioSource and AudioListener. Nothing is heard and nothing
// asks what is playing, so a source only keeps its volume.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class AudioSource : Behaviour
	{
		float m_Volume = 1f;

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
