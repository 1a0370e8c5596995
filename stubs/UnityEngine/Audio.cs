// Stand-in for UnityEngine's AudioSource, AudioListener and ParticleSystem: state only, nothing is heard or drawn.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

	public sealed class AudioSource : Behaviour
	{
		double playedAt = double.NegativeInfinity;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public AudioRolloffMode rolloffMode;

		// A looping source plays until stopped, any other until its clip's length has passed.
		public bool isPlaying
		{
			get { return !double.IsNegativeInfinity(playedAt) && (loop || Time.unscaledTimeExact <= playedAt + (clip != null ? clip.length : 0f)); }
		}

		public void Play() { playedAt = Time.unscaledTimeExact; }
		public void Stop() { playedAt = double.NegativeInfinity; }
		// A one-shot overlaps whatever the source plays and leaves its state alone; nothing is heard here.
		public void PlayOneShot(AudioClip clip) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
	}
}
