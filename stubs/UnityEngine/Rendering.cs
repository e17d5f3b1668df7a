// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, shaders, meshes, sprites, textures and particle systems, without drawing anything.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		/// <summary>
		/// Fixed at Unity's default of 0.3 and not settable, while Unity exposes nearClipPlane as a
		/// public property.
		/// </summary>
		const float nearClipPlane = 0.3f;
		public float orthographicSize = 5f;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main {
			get {
				foreach (var go in Host.AllObjects)
					if (go.activeInHierarchy && go.tag == "MainCamera")
						foreach (var c in go.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}
		// Orthographic projection: the screen spans 2*orthographicSize world units vertically, centred on the camera, z = distance along its forward axis.
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			// Every camera is treated as orthographic here, while Unity uses a perspective
			// projection when a camera is not set to orthographic.
			var local = new Vector3((p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (p.y / Screen.height * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
	}

	public class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name yields a shader, created and cached the first time it is asked for, whereas
		/// Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) {
			if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object {
		public Shader shader;
		internal Renderer owner;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { shader = source.shader; name = source.name; mainTexture = source.mainTexture; }
		protected internal override Object CloneObject() => new Material(this) { name = name + "(Clone)" };
	}

	public class Renderer : Component {
		Material[] shared = new Material[0];
		public string sortingLayerName = "Default";
		public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
		// Unity's renderer.material: the first material, copied for this renderer the first time it is asked for.
		public Material material {
			get {
				var m = sharedMaterial;
				if (m == null || m.owner == this) return m;
				var copy = (Material[])shared.Clone();
				copy[0] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
				shared = copy;
				return m;
			}
		}
		protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
		public Bounds bounds => WorldBounds(transform, LocalBounds);
		static Bounds WorldBounds(Transform t, Bounds local) {
			Vector3 min = local.min, max = local.max;
			var b = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return b;
		}
	}

	public class SpriteRenderer : Renderer {
		static Material spritesDefault;
		public Sprite sprite;
		public Color color = Color.white;
		public SpriteRenderer() { sharedMaterial = spritesDefault ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; }
		protected override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
	}

	public class MeshRenderer : Renderer {
		protected override Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? base.LocalBounds;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Returns and replaces the shared mesh itself, whereas Unity's mesh getter first makes a
		/// copy for this filter.
		/// </summary>
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}

	public class Mesh : Object {
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[][] subs = { new int[0] };
		public Bounds bounds;
		public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
		/// <summary>
		/// Read-only here, so normals come only from RecalculateNormals, while Unity also lets
		/// callers assign them.
		/// </summary>
		public Vector3[] normals => (Vector3[])norms.Clone();
		public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
		public int subMeshCount {
			get => subs.Length;
			set { var s = new int[value][]; for (int i = 0; i < value; i++) s[i] = i < subs.Length ? subs[i] : new int[0]; subs = s; }
		}
		public void SetTriangles(int[] tris, int submesh) {
			foreach (int i in tris) if (i < 0 || i >= verts.Length) throw new ArgumentException("Mesh.SetTriangles: index " + i + " out of range of " + verts.Length + " vertices");
			var s = (int[][])subs.Clone();
			s[submesh] = (int[])tris.Clone();
			subs = s;
			RecalculateBounds();
		}
		public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
		public void RecalculateBounds() {
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}
		// Area-weighted face normals summed at each vertex.
		public void RecalculateNormals() {
			var n = new Vector3[verts.Length];
			foreach (var s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3) {
					var f = Vector3.Cross(verts[s[i + 1]] - verts[s[i]], verts[s[i + 2]] - verts[s[i]]);
					n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
		internal IEnumerable<(Vector3, Vector3, Vector3)> Triangles() {
			foreach (var s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3) yield return (verts[s[i]], verts[s[i + 1]], verts[s[i + 2]]);
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		Vector2 pivot;
		float pixelsPerUnit;
		// pivot is given normalised (0..1 of the rect) and kept in pixels.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name };
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		Color[] store;
		Color[] pixels => store ??= new Color[width * height];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Reads the size from a PNG (IHDR) or JPEG (SOFn) header; the pixels are not decoded.
		internal static Texture2D FromImage(byte[] data, string name) {
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) { name = name };
			for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;) {
				if (data[i] != 0xFF) return null;
				byte m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					return new Texture2D((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]) { name = name };
				i += 2 + ((data[i + 2] << 8) | data[i + 3]);
			}
			return null;
		}
		static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
		// Coordinates outside the texture wrap around (Unity's default wrap mode, Repeat).
		int Index(int x, int y) => ((y % height + height) % height) * width + ((x % width + width) % width);
		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color c) => pixels[Index(x, y)] = c;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Only sets a flag on this system and its children; no particles are emitted or simulated,
		/// unlike Unity.
		/// </summary>
		public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
		public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }
	}
}
