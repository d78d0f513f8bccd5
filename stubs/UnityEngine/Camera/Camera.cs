// Stand-in for UnityEngine.Camera: an orthographic camera looking along +z, mapping the Screen onto the world.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The mapping is orthographic whatever this says.
		public bool orthographic = true;
		public float orthographicSize = 5f;

		// The first enabled camera on an active object tagged MainCamera, else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in EngineLoop.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.mEnabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// The camera's rotation is not applied: z of the point is its distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = orthographicSize * 2f;
			float w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / Screen.width - 0.5f) * w, c.y + (position.y / Screen.height - 0.5f) * h, c.z + position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}
	}
}
