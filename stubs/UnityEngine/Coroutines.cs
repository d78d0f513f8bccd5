// Stand-in for Unity's coroutine scheduler, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float mWait;
		float mEnd = -1f;

		public WaitForSecondsRealtime(float time)
		{
			mWait = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (mEnd < 0f) mEnd = Time.realtimeSinceStartup + mWait;
				if (Time.realtimeSinceStartup < mEnd) return true;
				mEnd = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;

		public WaitUntil(Func<bool> predicate)
		{
			mPredicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !mPredicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool mIsDone;
		internal float mProgress;
		internal bool mAllowSceneActivation = true;

		public bool isDone
		{
			get { return mIsDone; }
		}

		public float progress
		{
			get { return mProgress; }
		}

		public bool allowSceneActivation
		{
			get { return mAllowSceneActivation; }
			set { mAllowSceneActivation = value; }
		}

		internal void Complete()
		{
			mProgress = 1f;
			mIsDone = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal bool mDone;
		internal bool mRunning;
		internal object mWait;
		internal int mYieldFrame;
		internal float mResumeTime;
		internal Coroutine mChild;
		internal readonly List<Coroutine> mWaiters = new List<Coroutine>();
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> sActive = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine };
			sActive.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.mRunning = true;
			try
			{
				while (!c.mDone)
				{
					bool more;
					try
					{
						more = c.mRoutine.MoveNext();
					}
					catch (Exception e)
					{
						EngineLoop.LogException(e);
						more = false;
					}
					if (c.mDone) return;
					if (!more)
					{
						Finish(c);
						return;
					}
					object y = c.mRoutine.Current;
					c.mWait = y;
					c.mYieldFrame = Time.frameCount;
					if (y is WaitForSeconds ws)
					{
						c.mResumeTime = Time.time + ws.m_Seconds;
						return;
					}
					if (y is CustomYieldInstruction cy)
					{
						bool wait;
						try
						{
							wait = cy.keepWaiting;
						}
						catch (Exception e)
						{
							EngineLoop.LogException(e);
							Finish(c);
							return;
						}
						if (wait) return;
						continue;
					}
					if (y is Coroutine co)
					{
						if (co.mDone) continue;
						co.mWaiters.Add(c);
						return;
					}
					if (y is IEnumerator nested)
					{
						Coroutine child = new Coroutine { mOwner = c.mOwner, mRoutine = nested };
						child.mWaiters.Add(c);
						c.mChild = child;
						c.mWait = child;
						sActive.Add(child);
						Step(child);
						if (child.mDone)
						{
							c.mChild = null;
							continue;
						}
						return;
					}
					return;
				}
			}
			finally
			{
				c.mRunning = false;
			}
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			sActive.Remove(c);
			foreach (Coroutine w in c.mWaiters.ToArray())
			{
				if (w.mChild == c) w.mChild = null;
				if (!w.mDone && !w.mRunning) Step(w);
			}
			c.mWaiters.Clear();
		}

		static void Kill(Coroutine c)
		{
			if (c.mDone) return;
			c.mDone = true;
			sActive.Remove(c);
			if (c.mChild != null) Kill(c.mChild);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.mWait;
			// Unity resumes these waits after the frame is rendered; this loop renders nothing, so
			// they resume after LateUpdate and before pending destroys.
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return Time.frameCount > c.mYieldFrame;
			if (w is WaitForSeconds) return Time.time >= c.mResumeTime;
			if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (w is Coroutine co) return co.mDone;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount > c.mYieldFrame;
		}

		// Resumes the coroutines whose wait is over: after Update, or at the end of the frame.
		internal static void RunPhase(bool endOfFrame)
		{
			foreach (Coroutine c in sActive.ToArray())
			{
				if (c.mDone || c.mRunning) continue;
				MonoBehaviour owner = c.mOwner;
				if (owner.mDestroyed || !owner.mGameObject.activeInHierarchy)
				{
					Kill(c);
					continue;
				}
				bool ready;
				try
				{
					ready = Ready(c, endOfFrame);
				}
				catch (Exception e)
				{
					EngineLoop.LogException(e);
					Kill(c);
					continue;
				}
				if (ready) Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in sActive.ToArray())
				if (c.mOwner == owner && c.mRoutine == routine) Kill(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in sActive.ToArray())
				if (c.mOwner == owner) Kill(c);
		}

		internal static void Clear()
		{
			foreach (Coroutine c in sActive.ToArray())
				c.mDone = true;
			sActive.Clear();
		}
	}
}
