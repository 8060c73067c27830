// Stand-in for the engine's sound (UnityEngine): nothing is heard; a source only keeps its state.
namespace UnityEngine
{
	public class AudioClip
	{
		public string name;

		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
