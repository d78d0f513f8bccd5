// Stand-in for UnityEngine's Material, Shader, Texture, Texture2D and Sprite: plain data, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		internal Shader()
		{
		}
	}

	public class Texture : Object
	{
		internal Texture()
		{
		}
	}

	public class Texture2D : Texture
	{
		internal Texture2D()
		{
		}
	}

	// A blank sprite is 100 x 100 pixels at 100 pixels per unit: one world unit square around its centre.
	public class Sprite : Object
	{
		public Rect rect = new Rect(0f, 0f, 100f, 100f);
		public float pixelsPerUnit = 100f;

		internal Sprite()
		{
		}

		public Bounds bounds
		{
			get { return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Vector2 mainTextureOffset;

		readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

		// The blank material of a material asset or of an unset UI material.
		internal Material() : this(new Shader())
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public void SetFloat(string name, float value)
		{
			mProperties[name] = value;
		}

		public void SetColor(string name, Color value)
		{
			mProperties[name] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			mProperties[name] = value;
		}
	}
}
