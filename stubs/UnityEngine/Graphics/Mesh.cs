// Stand-in for Unity's Mesh (geometry data and its bounds), not the real engine.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }

		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
		/// <summary>
		/// Setting triangles leaves bounds unchanged here until RecalculateBounds is called; Unity
		/// recalculates the bounds when triangles are assigned.
		/// </summary>
		public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = (int[])value.Clone(); }
		public int vertexCount => _vertices.Length;

		public void Clear() { _vertices = new Vector3[0]; _triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0]; bounds = default; }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default; return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Each vertex gets the normalised sum of the normals of the triangles using it
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}
}
