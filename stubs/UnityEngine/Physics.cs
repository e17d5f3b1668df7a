// Stand-in for the Unity engine (UnityEngine): mesh and box colliders and Physics.Raycast against them, using the transforms.
namespace UnityEngine {
	public abstract class Collider : Component {
		public bool enabled { get; set; } = true;
		// Distance along the (normalised) world ray to the first hit, or null. The ray is taken into the collider's local space:
		// the map is affine, so the ray parameter is the same in both spaces.
		internal float? Cast(Ray ray) {
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			return LocalCast(o, d);
		}
		protected abstract float? LocalCast(Vector3 o, Vector3 d);
	}

	// Both sides of each triangle are hit: a convex collider is a solid, and the pieces are closed shells.
	public class MeshCollider : Collider {
		Mesh mesh;
		public bool convex;
		public Mesh sharedMesh { get => mesh ??= GetComponent<MeshFilter>()?.sharedMesh; set => mesh = value; }
		protected override float? LocalCast(Vector3 o, Vector3 d) {
			float? best = null;
			if (sharedMesh == null) return null;
			foreach (var (a, b, c) in sharedMesh.Triangles()) {
				Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f) continue;
				Vector3 s = o - a, q = Vector3.Cross(s, e1);
				float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
				if (u >= 0 && v >= 0 && u + v <= 1 && t >= 0 && (best == null || t < best)) best = t;
			}
			return best;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		protected override float? LocalCast(Vector3 o, Vector3 d) {
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float c = Axis(center, i), h = Axis(size, i) / 2f, oi = Axis(o, i), di = Axis(d, i);
				if (Mathf.Abs(di) < 1e-12f) { if (oi < c - h || oi > c + h) return null; continue; }
				float t1 = (c - h - oi) / di, t2 = (c + h - oi) / di;
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax) return null;
			}
			return tmin >= 0 ? tmin : null; // a ray starting inside the box does not hit it, as in Unity
		}
		static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public static class Physics {
		// The nearest hit among enabled colliders on active objects.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
			hitInfo = default;
			float best = maxDistance;
			bool hit = false;
			foreach (var go in Host.AllObjects) {
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.GetComponents<Collider>()) {
					if (!c.enabled || !(c.Cast(ray) is float t) || t > best) continue;
					best = t; hit = true;
					hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
				}
			}
			return hit;
		}
	}
}
