// Stand-in for UnityEngine's AudioSource and AudioClip: silent, but playing for the clip's length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float mLength = 1f;

		// A blank clip of an audio asset lasts one second.
		internal AudioClip()
		{
		}
	}

	// A played non-looping clip stops once its length has passed; a one-shot keeps the source playing
	// for its own length. Audio runs on unscaled time, as in Unity.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool playOnAwake = true;

		bool mPlaying;
		float mTime;
		float mOneShotLeft;

		public bool isPlaying
		{
			get { return mPlaying || mOneShotLeft > 0f; }
		}

		public void Play()
		{
			mPlaying = clip != null;
			mTime = 0f;
		}

		public void Stop()
		{
			mPlaying = false;
			mOneShotLeft = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null && clip.mLength > mOneShotLeft) mOneShotLeft = clip.mLength;
		}

		internal override void EngineOnEnable()
		{
			if (playOnAwake) Play();
		}

		internal override void EngineUpdate(float deltaTime)
		{
			float dt = EngineLoop.Step;
			if (mOneShotLeft > 0f) mOneShotLeft -= dt;
			if (!mPlaying || loop) return;
			mTime += dt;
			if (clip == null || mTime >= clip.mLength) mPlaying = false;
		}
	}
}
