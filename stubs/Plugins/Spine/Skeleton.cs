// Stands in for the Spine runtime (namespace Spine): the skeleton's tint, the atlas page type, and an
// AnimationState that times the current animation and raises Complete each time it runs out.
namespace Spine
{
	public class Skeleton
	{
		public float R { get; set; } = 1f;
		public float G { get; set; } = 1f;
		public float B { get; set; } = 1f;
		public float A { get; set; } = 1f;
	}

	public class AtlasPage
	{
	}

	public class TrackEntry
	{
		internal string mAnimationName;
		internal float mDuration;
		internal bool mLoop;
		internal float mTrackTime;
	}

	public delegate void TrackEntryDelegate(TrackEntry trackEntry);

	public class AnimationState
	{
		private TrackEntry mCurrent;

		public event TrackEntryDelegate Complete;

		internal void SetAnimation(string animationName, bool loop, float duration)
		{
			mCurrent = new TrackEntry { mAnimationName = animationName, mLoop = loop, mDuration = duration };
		}

		// A looping animation completes at the end of every loop, a single one once at its end.
		public void Update(float delta)
		{
			TrackEntry entry = mCurrent;
			if (entry == null)
			{
				return;
			}
			float before = entry.mTrackTime;
			entry.mTrackTime += delta;
			bool completed = entry.mLoop
				? (int)(entry.mTrackTime / entry.mDuration) > (int)(before / entry.mDuration)
				: before < entry.mDuration && entry.mTrackTime >= entry.mDuration;
			if (completed && Complete != null)
			{
				Complete(entry);
			}
		}
	}
}
