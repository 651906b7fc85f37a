// Part of the engine stand-in (UnityEngine): rendering types. Nothing is drawn: Camera projects points,
// Texture2D keeps its pixels and encodes PNG; the rest (Renderer, Material, Mesh, Light, ParticleSystem,
// QualitySettings, RenderSettings...) keeps the values set on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		// The first enabled camera tagged "MainCamera" in the scene.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.s_cameras)
					if (!c.m_destroyed && c.enabled && c.m_gameObject.tag == "MainCamera" && c.m_gameObject.activeInHierarchy) return c;
				return null;
			}
		}
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		// Screen points are in pixels from the bottom-left corner; z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hx, hy;
			if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
			else
			{
				float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
				hy = tan * z; hx = hy * aspect;
			}
			return new Vector3((l.x / hx + 1) * 0.5f * Screen.width, (l.y / hy + 1) * 0.5f * Screen.height, l.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
			Quaternion rot = transform.rotation;
			if (orthographic)
			{
				Vector3 o = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(transform.position + rot * o, rot * Vector3.forward);
			}
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 d = new Vector3(nx * tan * aspect, ny * tan, 1);
			return new Ray(transform.position + rot * (d * nearClipPlane), rot * d);
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name yields a Shader, created once and then reused from s_shaders; Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}
		internal override Object CloneAsset() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset
		{
			get { return m_offsets.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.zero; }
			set { m_offsets["_MainTex"] = value; }
		}
		public Vector2 mainTextureScale
		{
			get { return m_scales.TryGetValue("_MainTex", out Vector2 v) ? v : Vector2.one; }
			set { m_scales["_MainTex"] = value; }
		}
		public void SetColor(string property, Color c) { m_colors[property] = c; }
		public Color GetColor(string property) { return m_colors.TryGetValue(property, out Color c) ? c : Color.white; }
		public void SetFloat(string property, float v) { m_floats[property] = v; }
		public void SetTexture(string property, Texture t) { m_textures[property] = t; }
		public Texture GetTexture(string property) { return m_textures.TryGetValue(property, out Texture t) ? t : null; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true, receiveShadows = true;
		Material[] m_materials = new Material[0];
		[NonSerialized] bool m_instanced;

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; } }
		// As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_materials.Clone(); }
			set { sharedMaterials = value; m_instanced = true; }
		}
		void Instance()
		{
			if (m_instanced) return;
			for (int i = 0; i < m_materials.Length; i++)
				if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
			m_instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		/// <summary>
		/// The widths are ignored in this stub, while Unity's LineRenderer stores them for drawing.
		/// </summary>
		public void SetWidth(float start, float end) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		// Appends every instance's vertices (moved by its matrix), uvs and triangles.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> u = new List<Vector2>();
			List<int> t = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int start = v.Count;
				foreach (Vector3 p in ci.mesh.vertices) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
				for (int i = 0; i < ci.mesh.vertices.Length; i++)
				{
					n.Add(i < ci.mesh.normals.Length ? (useMatrices ? ci.transform.MultiplyVector(ci.mesh.normals[i]).normalized : ci.mesh.normals[i]) : Vector3.up);
					u.Add(i < ci.mesh.uv.Length ? ci.mesh.uv[i] : Vector2.zero);
				}
				foreach (int i in ci.mesh.triangles) t.Add(start + i);
			}
			vertices = v.ToArray(); normals = n.ToArray(); uv = u.ToArray(); triangles = t.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh gives the shared mesh itself in this stub, unlike Unity, which gives the
		/// filter its own copy on the first read.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	// Pixels are kept row by row from the bottom (y = 0) up, as in Unity.
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height)
		{
			m_width = width; m_height = height;
			m_pixels = new Color[width * height];
		}
		internal override Object CloneAsset() { Texture2D t = (Texture2D)base.CloneAsset(); t.m_pixels = (Color[])m_pixels.Clone(); return t; }

		// Coordinates outside the texture wrap around (repeat), as with Unity's default wrap mode.
		public Color GetPixel(int x, int y) { return m_pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)]; }
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}
		static int Wrap(int v, int n) { v %= n; return v < 0 ? v + n : v; }
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(m_pixels, (y + j) * m_width + x, result, j * blockWidth, blockWidth);
			return result;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_pixels.Length) throw new ArgumentException("SetPixels: array size " + colors.Length + " does not match the texture (" + m_width + "x" + m_height + ")");
			Array.Copy(colors, m_pixels, colors.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: array is too small for the block");
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, m_pixels, (y + j) * m_width + x, blockWidth);
		}
		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_width || y + h > m_height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + ", " + y + ", " + w + ", " + h + ") for a " + m_width + "x" + m_height + " texture");
		}
		/// <summary>
		/// Apply does nothing in this stub, while Unity uploads the pixel changes to the GPU;
		/// GetPixel and EncodeToPNG read the kept array whether or not Apply was called.
		/// </summary>
		public void Apply() { }

		// A real PNG: 8-bit RGBA, rows from the top down.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + m_width * 4];
				for (int y = m_height - 1; y >= 0; y--)
				{
					for (int x = 0; x < m_width; x++)
					{
						Color32 c = m_pixels[y * m_width + x];
						row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, m_width); BigEndian(header, 4, m_height);
			header[8] = 8; header[9] = 6; // 8 bits, RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] c = new byte[4];
			BigEndian(c, 0, (int)crc);
			s.Write(c, 0, 4);
		}
		static uint[] s_crcTable;
		static uint Crc(uint crc, byte[] data, int start, int count)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_crcTable = table;
			}
			for (int i = start; i < start + count; i++) crc = s_crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
		public float range = 10;
		public LightShadows shadows = LightShadows.None;
		public float shadowSoftness = 4;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public static class QualitySettings
	{
		public static int pixelLightCount = 4;
		public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
		public static int shadowCascades = 1;
		public static float shadowDistance = 150;
		public static int antiAliasing;
		public static int vSyncCount = 1;
		public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
	}

	// Emit adds particles (at the system's position) to a list that Get/SetParticles read and write.
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public Color32 color;
		}
		public float emissionRate = 10;
		public bool enableEmission = true;
		public Color startColor = Color.white;
		[NonSerialized] List<Particle> m_particles = new List<Particle>();

		/// <summary>
		/// Particles get only the position and start colour in this stub, with zero velocity, and
		/// nothing moves or removes them later; Unity also gives them speed, lifetime and size and
		/// simulates them.
		/// </summary>
		public void Emit(int count)
		{
			Vector3 at = transform.position;
			for (int i = 0; i < count; i++)
				m_particles.Add(new Particle { position = at, color = startColor });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_particles.Count);
			m_particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			m_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) m_particles.Add(particles[i]);
		}
	}
}
