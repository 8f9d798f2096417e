using System;
using System.Collections.Generic;
using UnityEngine;

public static class BMTool
{
	// Calls func with every index of from..to (inclusive) once, in random order, while it returns true.
	public static void ExecuteForEachRandomIndex(int from, int to, Func<int, bool> func)
	{
		List<int> indexes = new List<int>();
		for (int i = from; i <= to; i++)
		{
			indexes.Add(i);
		}
		for (int i = indexes.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int t = indexes[i];
			indexes[i] = indexes[j];
			indexes[j] = t;
		}
		foreach (int index in indexes)
		{
			if (!func(index))
			{
				break;
			}
		}
	}

	// A strip of the given width along the outer edges of the blocks (cell x, y centred at
	// (x, y) * blockScale), set off from the edge by border toward the inside or the outside.
	public static Mesh CreateBoundMeshFromBlocks(Point[] blks, float blockScale, float border, float round, float width, float uvScale, LineOffset offset)
	{
		HashSet<long> cells = new HashSet<long>();
		foreach (Point pt in blks)
		{
			cells.Add(Key(pt.X, pt.Y));
		}
		int[,] dirs = { { 1, 0 }, { 0, 1 }, { -1, 0 }, { 0, -1 } };
		float half = blockScale * 0.5f;
		float near = offset == LineOffset.Inner ? -border : border;
		float far = offset == LineOffset.Inner ? -border - width : border + width;
		Strip strip = new Strip();
		foreach (Point pt in blks)
		{
			for (int d = 0; d < 4; d++)
			{
				if (cells.Contains(Key(pt.X + dirs[d, 0], pt.Y + dirs[d, 1])))
				{
					continue;
				}
				Vector3 n = new Vector3(dirs[d, 0], dirs[d, 1], 0f);
				Vector3 along = new Vector3(-dirs[d, 1], dirs[d, 0], 0f);
				Vector3 mid = new Vector3(pt.X, pt.Y, 0f) * blockScale + n * half;
				Vector3 a = mid - along * half;
				Vector3 b = mid + along * half;
				strip.AddQuad(a + n * near, b + n * near, a + n * far, b + n * far, 0f, blockScale * uvScale);
			}
		}
		return strip.ToMesh();
	}

	// A strip of the given width inside the outline of rc, with corners rounded by radius round.
	public static Mesh CreateBoundMeshFromRect(Rect rc, float width, float round, float uvScale)
	{
		float r = Mathf.Clamp(round, 0f, Mathf.Min(rc.width, rc.height) * 0.5f);
		float ri = Mathf.Max(r - width, 0f);
		Vector3[] centres =
		{
			new Vector3(rc.xMax - r, rc.yMax - r, 0f), new Vector3(rc.xMin + r, rc.yMax - r, 0f),
			new Vector3(rc.xMin + r, rc.yMin + r, 0f), new Vector3(rc.xMax - r, rc.yMin + r, 0f)
		};
		Vector3[] signs = { new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f) };
		const int steps = 4;
		List<Vector3> outer = new List<Vector3>();
		List<Vector3> inner = new List<Vector3>();
		for (int c = 0; c < 4; c++)
		{
			for (int s = 0; s <= steps; s++)
			{
				float angle = (c + (float)s / steps) * Mathf.PI * 0.5f;
				Vector3 dir = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
				outer.Add(centres[c] + dir * r);
				// When the width passes the radius, the inner corner moves in toward the centre.
				inner.Add(centres[c] + dir * ri - signs[c] * Mathf.Max(width - r, 0f));
			}
		}
		Strip strip = new Strip();
		float u = 0f;
		for (int i = 0; i < outer.Count; i++)
		{
			int j = (i + 1) % outer.Count;
			float length = Vector3.Distance(outer[i], outer[j]);
			strip.AddQuad(outer[i], outer[j], inner[i], inner[j], u, u + length * uvScale);
			u += length * uvScale;
		}
		return strip.ToMesh();
	}

	private static long Key(int x, int y)
	{
		return ((long)x << 32) ^ (uint)y;
	}

	private class Strip
	{
		private readonly List<Vector3> vertices = new List<Vector3>();
		private readonly List<Vector2> uv = new List<Vector2>();
		private readonly List<int> triangles = new List<int>();

		// a0-a1 is the line's first side, b0-b1 the other; u runs along the line, v across.
		public void AddQuad(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, float u0, float u1)
		{
			int i = vertices.Count;
			vertices.Add(a0);
			vertices.Add(a1);
			vertices.Add(b0);
			vertices.Add(b1);
			uv.Add(new Vector2(u0, 0f));
			uv.Add(new Vector2(u1, 0f));
			uv.Add(new Vector2(u0, 1f));
			uv.Add(new Vector2(u1, 1f));
			triangles.AddRange(new[] { i, i + 2, i + 1, i + 1, i + 2, i + 3 });
		}

		public Mesh ToMesh()
		{
			Mesh mesh = new Mesh();
			mesh.vertices = vertices.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = triangles.ToArray();
			return mesh;
		}
	}
}
