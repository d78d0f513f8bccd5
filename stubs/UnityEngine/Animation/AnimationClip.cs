// Stand-in for UnityEngine's RuntimeAnimatorController, AnimationClip and AnimationEvent: clip data read from .controller JSON.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal readonly AnimationClip[] mClips;

		// A controller with no clips is the blank placeholder of a missing .controller file.
		internal RuntimeAnimatorController() : this(new AnimationClip[0])
		{
		}

		internal RuntimeAnimatorController(AnimationClip[] clips)
		{
			mClips = clips;
		}

		public AnimationClip[] animationClips
		{
			get { return (AnimationClip[])mClips.Clone(); }
		}
	}

	public class AnimationClip : Object
	{
		internal float mLength;
		internal bool mLoop;
		internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

		internal AnimationClip(string name, float length, bool loop, IEnumerable<AnimationEvent> events)
		{
			this.name = name;
			mLength = length;
			mLoop = loop;
			if (events != null)
				foreach (AnimationEvent e in events)
					AddEvent(e);
		}

		public float length
		{
			get { return mLength; }
		}

		public float averageDuration
		{
			get { return mLength; }
		}

		// Events stay sorted by time; equal times keep the order they were added in.
		public void AddEvent(AnimationEvent evt)
		{
			int i = mEvents.Count;
			while (i > 0 && mEvents[i - 1].time > evt.time) i--;
			mEvents.Insert(i, evt);
		}
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public int intParameter;
		public float floatParameter;
	}
}
