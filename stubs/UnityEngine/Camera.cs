// Stand-in for Unity's engine (UnityEngine): Camera, a plain orthographic world/screen mapping (no rendering).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		// The first enabled camera on a live object tagged "MainCamera", else the first enabled live camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in Engine.objects)
				{
					if (!go.IsLive)
					{
						continue;
					}
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (!c.enabled)
						{
							continue;
						}
						if (go.tag == "MainCamera")
						{
							return c;
						}
						if (first == null)
						{
							first = c;
						}
					}
				}
				return first;
			}
		}

		public int pixelWidth { get { return 640; } }
		public int pixelHeight { get { return 1136; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		// Screen: origin bottom-left, y up, z = distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
			return transform.position + transform.rotation * l;
		}
	}
}
