// Stand-in for UnityEngine's 2D physics: box colliders with world bounds, point raycasts, a still Rigidbody2D.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal Collider2D mCollider;

		public Collider2D collider
		{
			get { return mCollider; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.mCollider != null;
		}
	}

	public static class Physics2D
	{
		// The game casts along the camera's forward axis, which has no 2D part, so a hit is an enabled
		// collider on an active object whose bounds hold the origin; the nearest to the camera (lowest z) wins.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D best = null;
			foreach (Object o in EngineLoop.FindAll(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if (!c.mEnabled) continue;
				Bounds b = c.bounds;
				if (Mathf.Abs(origin.x - b.center.x) > b.extents.x || Mathf.Abs(origin.y - b.center.y) > b.extents.y) continue;
				if (best == null || b.center.z < best.bounds.center.z) best = c;
			}
			return new RaycastHit2D { mCollider = best };
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;

		// World axis-aligned bounds from the position and lossy scale; rotation is not applied.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 size = LocalSize;
				Vector3 center = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
				return new Bounds(center, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}

		internal virtual Vector2 LocalSize
		{
			get { return new Vector2(0f, 0f); }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		internal override Vector2 LocalSize
		{
			get { return size; }
		}
	}

	// Bodies are not simulated: a dropped item stays where it was placed.
	public class Rigidbody2D : Component
	{
		public void AddForce(Vector2 force)
		{
		}
	}
}
