// Stand-in for Unity's mesh and rendering objects: Mesh (arrays as set, real normals and bounds),
// MeshFilter (a shared mesh is copied on the first `mesh` access), Renderer/MeshRenderer (per-renderer
// material instances), Material, Texture and Texture2D (a real pixel array). Nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		internal Vector3[] m_vertices = new Vector3[0];
		internal int[] m_triangles = new int[0];
		private Vector3[] m_normals = new Vector3[0];
		private Vector4[] m_tangents = new Vector4[0];
		private Vector2[] m_uv = new Vector2[0];
		private Bounds m_bounds;
		// Bumped when the shape changes (mesh colliders cache their world triangles).
		internal int m_version;

		public Mesh() { }

		private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		// The getters and setters copy, as Unity's do.
		public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); m_version++; RecalculateBounds(); } }
		public int[] triangles { get { return Copy(m_triangles); } set { m_triangles = Copy(value); m_version++; RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds();
				return;
			}
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_bounds = new Bounds();
			m_bounds.SetMinMax(min, max);
		}

		// Per vertex: the normalized sum of the face normals normalize(cross(v1 - v0, v2 - v0)) of its
		// triangles, so a counter-clockwise triangle in XY gives z = +1.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
				Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]).normalized;
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_normals = n;
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_mesh;
		[NonSerialized] private bool m_ownMesh;

		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_ownMesh = false; } }
		// The first access copies the shared mesh; later ones return that copy.
		public Mesh mesh
		{
			get
			{
				if (!m_ownMesh)
				{
					if (m_mesh == null)
						m_mesh = new Mesh();
					else
					{
						Mesh copy = (Mesh)m_mesh.CloneAsset();
						copy.name = m_mesh.name + " Instance";
						m_mesh = copy;
					}
					m_ownMesh = true;
				}
				return m_mesh;
			}
			set { m_mesh = value; m_ownMesh = false; }
		}
	}

	public class Renderer : Component
	{
		private bool m_enabled = true;
		private Material[] m_materials = new Material[0];
		// Which slots hold this renderer's own copy (made on the first material/materials read).
		[NonSerialized] private bool[] m_own;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { Set(0, value); } }
		public Material material { get { return m_materials.Length > 0 ? Instance(0) : null; } set { Set(0, value); } }
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
					Instance(i);
				return (Material[])m_materials.Clone();
			}
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_own = null; }
		}

		private Material Instance(int i)
		{
			if (m_own == null || m_own.Length != m_materials.Length)
				m_own = new bool[m_materials.Length];
			if (!m_own[i] && m_materials[i] != null)
			{
				m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
				m_own[i] = true;
			}
			return m_materials[i];
		}

		// Setting a slot keeps it this renderer's own only when it is the same copy.
		private void Set(int i, Material value)
		{
			if (m_materials.Length <= i)
				Array.Resize(ref m_materials, i + 1);
			bool same = ReferenceEquals(m_materials[i], value) && m_own != null && m_own.Length == m_materials.Length && m_own[i];
			m_materials[i] = value;
			if (m_own == null || m_own.Length != m_materials.Length)
				m_own = new bool[m_materials.Length];
			m_own[i] = same;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			renderQueue = source.renderQueue;
			mainTexture = source.mainTexture;
		}
		// Stand-in: a host makes a material by name (Unity makes them from a shader).
		public Material(string name) { this.name = name; }

		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		private Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = Math.Max(width, 1);
			m_height = Math.Max(height, 1);
			m_pixels = new Color[m_width * m_height];
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.m_pixels = (Color[])m_pixels.Clone();
			return copy;
		}

		// Coordinates outside the texture wrap around (Unity's default wrap mode, Repeat).
		private static int Wrap(int i, int size) { return ((i % size) + size) % size; }

		public Color GetPixel(int x, int y) { return m_pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && x < m_width && y >= 0 && y < m_height)
				m_pixels[y * m_width + x] = color;
		}
		public void Apply() { }

		// u, v in 0..1 across the texture; pixel centres at (i + 0.5) / size.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}
	}
}
