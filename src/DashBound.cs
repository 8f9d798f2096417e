/*
 * Builds an outline mesh, either around a set of block cells or around a rectangle, and assigns it
 * to this object's mesh filter; AnimateTex then scrolls the line texture endlessly.
 */
using UnityEngine;
using System.Collections;
using PriveLio;

public class DashBound : MonoBehaviour 
{
	private Mesh mesh;
	
	public float    border;
	public float	blockScale = 1.0f;
	public float	round = 7f;
	public float	lineWidth = 15.0f;
	public float	lineUVScale = 3.0f;

	public void SetBlockPositions(Point[] blks)
	{
		// Public sizes are in hundredths scaled by blockScale: with blockScale 1 and lineWidth 15,
		// the line is 0.15 units wide.
		float b = blockScale * border * 0.01f;
		float r = blockScale * round * 0.01f;
		float width = blockScale * lineWidth * 0.01f;
		float scale = lineUVScale;
		
		if (mesh != null) {
			// The previous mesh is destroyed before a new one is built, because Unity does not
			// free a replaced mesh on its own.
			DestroyImmediate(mesh, true);
			mesh = null;
		}		
		
		mesh = BMTool.CreateBoundMeshFromBlocks(blks, blockScale, b, r, width, scale, LineOffset.Inner);
		// set to mesh filter
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}	
	
	public void SetRect(Rect rc)
	{
		float r = rc.width * round * 0.01f;
		float width = blockScale * lineWidth * 0.01f;
		float scale = lineUVScale;
		
		if (mesh != null) {
			DestroyImmediate(mesh, true);
			mesh = null;
		}				
		
		mesh = BMTool.CreateBoundMeshFromRect(rc, width, r, scale);
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}
	
	public void AnimateTex()
	{
		StartCoroutine(coTexOffset());	
	}
	
	IEnumerator coTexOffset()
	{
		while (true)
		{
			renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(-(Time.time%1), 0));
			yield return null;
		}
	}	
}
