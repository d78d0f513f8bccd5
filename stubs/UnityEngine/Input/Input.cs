// Stand-in for UnityEngine.Input: touches and the mouse, fed by the host's injected taps.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Ended = 3
	}

	public struct Touch
	{
		internal Vector2 mPosition;
		internal TouchPhase mPhase;

		public Vector2 position
		{
			get { return mPosition; }
		}

		public TouchPhase phase
		{
			get { return mPhase; }
		}
	}

	public static class Input
	{
		static readonly List<Vector2> sPendingTaps = new List<Vector2>();
		static readonly List<Touch> sTouches = new List<Touch>();
		static Vector3 sMousePosition;
		static bool sMouseDown;

		static Input()
		{
			EngineLoop.OnReset += () =>
			{
				sPendingTaps.Clear();
				sTouches.Clear();
				sMouseDown = false;
			};
		}

		// Host injection: a touch at this screen pixel begins on the next frame and ends on the one
		// after; the left mouse button goes down with it and the mouse moves there.
		public static void Tap(Vector2 screenPos)
		{
			sPendingTaps.Add(screenPos);
		}

		// Called by EngineLoop at the start of each frame.
		internal static void BeginFrame()
		{
			sTouches.RemoveAll(t => t.mPhase == TouchPhase.Ended);
			for (int i = 0; i < sTouches.Count; i++)
				sTouches[i] = new Touch { mPosition = sTouches[i].mPosition, mPhase = TouchPhase.Ended };
			sMouseDown = sPendingTaps.Count > 0;
			foreach (Vector2 p in sPendingTaps)
			{
				sTouches.Add(new Touch { mPosition = p, mPhase = TouchPhase.Began });
				sMousePosition = p;
			}
			sPendingTaps.Clear();
		}

		public static Touch[] touches
		{
			get { return sTouches.ToArray(); }
		}

		public static Vector3 mousePosition
		{
			get { return sMousePosition; }
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && sMouseDown;
		}
	}
}
