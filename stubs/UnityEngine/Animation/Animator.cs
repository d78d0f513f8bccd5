// Stand-in for UnityEngine.Animator: plays the clips of its controller over game time and sends their events.
using System;
using System.Reflection;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string mName;

		public bool IsName(string name)
		{
			return mName != null && (name == mName || name == "Base Layer." + mName);
		}
	}

	// States are the controller's clips: a state name (or its hash) plays the clip of that name, the
	// first clip is the default state entered on enable or when the controller changes, and a trigger
	// plays the clip named like the trigger (a trigger with no such clip does nothing). A playing clip
	// advances by deltaTime * speed; each event whose time it passes is sent to every MonoBehaviour on
	// this object with a method of the event's name, taking nothing or the string, int, float or
	// AnimationEvent parameter. A looping clip wraps (its events fire again), another stays at its end.
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;

		RuntimeAnimatorController mBound;
		AnimationClip mClip;
		float mTime;
		bool mFresh;
		int mPlays;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		// A state already playing keeps running unless a normalized time is given, as in Unity.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Bind();
			AnimationClip clip = FindClip(stateNameHash);
			if (clip == null) return;
			if (clip == mClip && float.IsNegativeInfinity(normalizedTime)) return;
			Enter(clip, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clip.length);
		}

		public void SetTrigger(string name)
		{
			Bind();
			AnimationClip clip = FindClip(StringToHash(name));
			if (clip != null) Enter(clip, 0f);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Bind();
			return new AnimatorStateInfo { mName = mClip != null ? mClip.name : null };
		}

		internal override void EngineOnEnable()
		{
			mBound = null;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			Bind();
			if (mClip == null) return;
			AnimationClip clip = mClip;
			int plays = mPlays;
			float from = mTime;
			float to = from + deltaTime * speed;
			bool fresh = mFresh;
			mFresh = false;
			float length = clip.length;
			if (length <= 0f)
			{
				if (fresh) Fire(clip, plays, 0f, 0f, true);
				return;
			}
			while (true)
			{
				float end = Math.Min(to, length);
				if (!Fire(clip, plays, from, end, fresh)) return;
				if (!clip.mLoop || to < length)
				{
					mTime = end;
					return;
				}
				to -= length;
				from = 0f;
				fresh = true;
				mTime = 0f;
			}
		}

		void Bind()
		{
			if (mBound == runtimeAnimatorController && (mBound != null || mClip == null)) return;
			mBound = runtimeAnimatorController;
			mClip = null;
			if (mBound == null) return;
			if (mBound.mClips.Length > 0) Enter(mBound.mClips[0], 0f);
		}

		void Enter(AnimationClip clip, float time)
		{
			mClip = clip;
			mTime = time;
			mFresh = true;
			mPlays++;
		}

		AnimationClip FindClip(int hash)
		{
			if (mBound == null) return null;
			foreach (AnimationClip c in mBound.mClips)
				if (StringToHash(c.name) == hash) return c;
			return null;
		}

		// Sends the events in (from, to], or [from, to] when the clip has just started; false once a
		// receiver switched to another state, which ends the old clip's events.
		bool Fire(AnimationClip clip, int plays, float from, float to, bool fresh)
		{
			foreach (AnimationEvent e in clip.mEvents.ToArray())
			{
				if (e.time > to || e.time < from || (e.time == from && !fresh)) continue;
				Send(e);
				if (mPlays != plays || mDestroyed || !mEnabled || !mGameObject.activeInHierarchy) return false;
			}
			return true;
		}

		void Send(AnimationEvent e)
		{
			foreach (Component c in gameObject.mComponents.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.mDestroyed) continue;
				Type t = mb.GetType();
				MethodInfo m = Messages.Find(t, e.functionName, 1);
				if (m != null)
				{
					Type p = m.GetParameters()[0].ParameterType;
					object arg = p == typeof(string) ? e.stringParameter
						: p == typeof(int) ? e.intParameter
						: p == typeof(float) ? e.floatParameter
						: p == typeof(AnimationEvent) ? (object)e : null;
					if (arg != null) Messages.Send(mb, e.functionName, arg);
				}
				else if (Messages.Find(t, e.functionName, 0) != null)
				{
					Messages.Send(mb, e.functionName);
				}
			}
		}
	}
}
