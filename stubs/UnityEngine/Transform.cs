// Stand-in for UnityEngine.Transform and RectTransform: the parent/child tree with local and world placement.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			// World placement is built from position, rotation and lossyScale. Under a rotated
			// parent with non-uniform scale this differs from Unity, whose full matrices keep the
			// resulting skew.
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void Rotate(Vector3 eulers)
		{
			mLocalRotation = mLocalRotation * Quaternion.Euler(eulers);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		// Hierarchy
		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null) t = t.mParent;
				return t;
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException from the list, while Unity
			// throws a UnityException.
			return mChildren[index];
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			for (Transform t = p; t != null; t = t.mParent)
				if (t == this) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			GameObject go = mGameObject;
			bool was = go.activeInHierarchy;
			SceneManagement.SceneManager.SceneData scene = go.RootScene;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
			else go.mScene = scene;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			}
			bool now = go.activeInHierarchy;
			if (!go.mIsAsset && was != now)
			{
				if (now) EngineLoop.Activate(go);
				else EngineLoop.Deactivate(go);
			}
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.mChildren)
					if (c.mGameObject.mName == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		internal bool PathEndsWith(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			Transform t = this;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.mGameObject.mName != parts[i]) return false;
				t = t.mParent;
			}
			return !path.StartsWith("/") || t == null;
		}

		public int GetSiblingIndex()
		{
			// A root always gives 0 here, and SetSiblingIndex leaves a root in place. In Unity,
			// roots are ordered among the scene's root objects.
			return mParent == null ? 0 : mParent.mChildren.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (mParent == null) return;
			List<Transform> list = mParent.mChildren;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		// Swaps this transform for another kind (Transform -> RectTransform), keeping place and children.
		internal void ReplaceWith(Transform t)
		{
			GameObject go = mGameObject;
			t.CopyFrom(this);
			t.mParent = mParent;
			if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = t;
			t.mChildren.AddRange(mChildren);
			foreach (Transform c in mChildren) c.mParent = t;
			mChildren.Clear();
			mParent = null;
			go.mComponents[go.mComponents.IndexOf(this)] = t;
			t.mGameObject = go;
			go.mTransform = t;
			mDestroyed = true;
		}

		internal virtual void CopyFrom(Transform other)
		{
			mLocalPosition = other.mLocalPosition;
			mLocalRotation = other.mLocalRotation;
			mLocalScale = other.mLocalScale;
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 mSizeDelta = new Vector2(100f, 100f);
		internal Vector2 mPivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta
		{
			get { return mSizeDelta; }
			set { mSizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return mPivot; }
			set { mPivot = value; }
		}

		public Vector2 anchoredPosition
		{
			// With no anchors, this is the local x and y, and rect is sized by sizeDelta alone.
			// Unity gives the same result only when the anchors meet at the parent's pivot.
			get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
			set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-mSizeDelta.x * mPivot.x, -mSizeDelta.y * mPivot.y, mSizeDelta.x, mSizeDelta.y); }
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform r)
			{
				mSizeDelta = r.mSizeDelta;
				mPivot = r.mPivot;
			}
		}
	}
}
