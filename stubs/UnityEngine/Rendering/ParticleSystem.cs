// Stand-in for UnityEngine.ParticleSystem: no particles, only the play time that IsAlive reports on.
namespace UnityEngine
{
	public enum ParticleSystemStopAction
	{
		None = 0,
		Disable = 1,
		Destroy = 2
	}

	// Plays when its object becomes active (play on awake). A looping system stays alive; another is
	// alive for duration + startLifetime seconds (a blank one: 1 + 1), then its stopAction (the view
	// data of Unity's main module) disables or destroys its object.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float startLifetime = 1f;
		public ParticleSystemStopAction stopAction;

		float mTime;
		int mLastFrame = -2;

		// ParticleSystem is no Behaviour, so a gap in the frames it was ticked marks a reactivation.
		internal override void EngineUpdate(float deltaTime)
		{
			if (Time.frameCount != mLastFrame + 1) mTime = 0f;
			mLastFrame = Time.frameCount;
			bool wasAlive = Alive;
			mTime += deltaTime;
			if (!wasAlive || Alive) return;
			if (stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
			else if (stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
		}

		bool Alive
		{
			get { return loop || mTime < duration + startLifetime; }
		}

		public bool IsAlive(bool withChildren)
		{
			if (Alive) return true;
			if (!withChildren) return false;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(false))
				if (p != this && p.Alive) return true;
			return false;
		}
	}
}
