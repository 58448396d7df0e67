// Stand-in for Unity's AudioSource and AudioClip: plays silently, in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		float played;
		bool isPaused;
		AudioClip playing;

		/// <summary>As in Unity, a new clip stops the source.</summary>
		public AudioClip clip { get { return playing; } set { if (value != playing) { Stop(); } playing = value; } }
		/// <summary>
		/// This stub stores any volume unchanged, while Unity clamps AudioSource.volume to the
		/// range 0 to 1.
		/// </summary>
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (!isPaused)
			{
				played = 0;
			}
			isPlaying = clip != null;
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = isPlaying;
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = isPaused = false;
		}

		void Awake()
		{
			if (playOnAwake)
			{
				Play();
			}
		}

		void Update()
		{
			if (isPlaying && (played += Time.deltaTime * pitch) >= clip.length)
			{
				if (loop)
				{
					played -= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
