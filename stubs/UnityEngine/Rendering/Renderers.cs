// Stand-in for UnityEngine's Renderer, SpriteRenderer, LineRenderer and TextMesh: data holders, nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mSharedMaterial;

		// A renderer always has a material here: a blank one until something else is set.
		public Material sharedMaterial
		{
			get
			{
				if (mSharedMaterial == null) mSharedMaterial = new Material();
				return mSharedMaterial;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[0];

		public int positionCount
		{
			get { return mPositions.Length; }
			set { Array.Resize(ref mPositions, Math.Max(0, value)); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= 0 && index < mPositions.Length) mPositions[index] = position;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
