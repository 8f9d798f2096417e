// Stand-in for 2D Toolkit (tk2d) sprites, text meshes, mask and camera: plain state, no drawing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public void SetSprite(string name)
	{
		spriteName = name;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	// Real tk2d rebuilds the mesh here; nothing is drawn.
	public void Commit()
	{
	}
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);

	public void Build()
	{
	}
}

public class tk2dCamera : MonoBehaviour
{
}
