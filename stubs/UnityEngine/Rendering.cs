// Stand-in for Unity's engine (UnityEngine): renderers, materials, meshes, sprites, textures, text meshes,
// colliders, particle systems. Nothing is drawn; they keep the values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		internal Renderer owner;

		internal Material()
		{
			name = "Default-Material";
		}

		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string prop, Color c) { colors[prop] = c; }
		public Color GetColor(string prop) { Color c; return colors.TryGetValue(prop, out c) ? c : Color.white; }
		public void SetTextureOffset(string prop, Vector2 o) { offsets[prop] = o; }
		public Vector2 GetTextureOffset(string prop) { Vector2 o; return offsets.TryGetValue(prop, out o) ? o : new Vector2(0f, 0f); }
	}

	public class Renderer : Component
	{
		private Material shared;

		public bool enabled = true;

		// As in Unity: the shared material may be common to many renderers; the first read of
		// `material` gives this renderer its own copy. A renderer with none gets a default one.
		public Material sharedMaterial
		{
			get
			{
				if (ReferenceEquals(shared, null))
				{
					shared = new Material();
				}
				return shared;
			}
			set { shared = value; }
		}

		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (!ReferenceEquals(m.owner, this))
				{
					m = new Material(m);
					m.name += " (Instance)";
					m.owner = this;
					shared = m;
				}
				return m;
			}
			set { shared = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Mesh : Object
	{
		private Vector3[] verts = new Vector3[0];
		private Vector2[] uvs = new Vector2[0];
		private int[] tris = new int[0];

		// Copies in and out, as Unity's.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// Unlike Unity's Sprite.Create, this stub ignores the pivot and pixelsPerUnit arguments,
		/// and the sprite keeps only its texture and rect.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			return s;
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// The body is empty: in Unity, Play starts the system emitting, but this stub does nothing
		/// and keeps no state that would show it was played.
		/// </summary>
		public void Play()
		{
		}
	}
}
