// Stand-in for Unity's audio (Unity 4): nothing is heard; an AudioSource holds its settings and
// plays (isPlaying) until a non-looping clip's length has passed, AudioClip is a placeholder with
// a name and a length, and AudioListener.volume is kept.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true, ignoreListenerVolume;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public int priority = 128;
		bool playing;
		float startTime;

		/// <summary>Playing from Play until the clip's length has passed in real time; a looping
		/// clip plays until Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) return false;
				if (!loop && Time.realtimeSinceStartup >= startTime + clip.length) playing = false;
				return playing;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			playing = true;
			startTime = Time.realtimeSinceStartup + delay;
		}

		public void Stop() { playing = false; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}
}
