// Stand-in for UnityEngine.UI Graphic, Image and Text: data holders, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material sDefaultMaterial;

		public Color color = Color.white;

		Material mMaterial;

		// As in Unity, an unset material reads as the shared default UI material.
		public Material material
		{
			get
			{
				if (mMaterial != null) return mMaterial;
				if (sDefaultMaterial == null) sDefaultMaterial = new Material();
				return sDefaultMaterial;
			}
			set { mMaterial = value; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float mFillAmount = 1f;

		// As in Unity, the fill is kept within 0..1.
		public float fillAmount
		{
			get { return mFillAmount; }
			set { mFillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
	}
}
