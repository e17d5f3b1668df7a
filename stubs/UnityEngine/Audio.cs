// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip, remembering what plays at what volume (no sound is made).
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour {
		float vol = 1f, started;
		bool playing;
		public AudioClip clip;
		public bool loop;
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		// A clip plays until it is stopped or, unless looping, until its length has passed in simulated time.
		public bool isPlaying => playing && clip != null && (loop || Time.time - started < clip.length);
		public void Play() {
			if (!enabled || !gameObject.activeInHierarchy) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			playing = true; started = Time.time;
		}
		public void Stop() => playing = false;
	}
}
