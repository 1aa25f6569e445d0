// Stand-in for the Unity engine's colliders, physics queries (axis-aligned boxes only) and cameras: only what the game's scripts and the host call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Bounds bounds { get { return WorldBox(); } }
		internal virtual Bounds WorldBox() { return new Bounds(transform.position, Vector3.zero); }
		internal bool Live { get { return enabled && !destroyed && go != null && !go.template && go.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		/// <summary>
		/// Rotation is ignored: the box stays axis-aligned with the scaled size and a scaled centre
		/// offset. Unity's collider turns with its transform.
		/// </summary>
		internal override Bounds WorldBox()
		{
			Vector3 s = transform.lossyScale, z = Vector3.Scale(size, s);
			return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
		}
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4, AllLayers = -1, IgnoreRaycastLayer = 4;
		static readonly Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		internal static void Clear() { touching.Clear(); }

		static List<Collider> Live(int mask)
		{
			List<Collider> l = new List<Collider>();
			foreach (Component c in Engine.all) { Collider k = c as Collider; if (k != null && k.Live && (mask & (1 << k.go.layer)) != 0) l.Add(k); }
			return l;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.WorldBox();
				if (b.Contains(ray.origin)) continue;
				float t;
				if (Slab(ray, b, out t) && t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Distance along the ray to where it enters the box.
		static bool Slab(Ray r, Bounds b, out float tmin)
		{
			tmin = 0;
			float tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = r.origin[i], d = r.direction[i], t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
				if (d == 0) { if (o < b.min[i] || o > b.max[i]) return false; continue; }
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Live(layerMask).FindAll(c => c.WorldBox().SqrDistance(position) <= radius * radius).ToArray();
		}

		// Trigger enter/exit between pairs of live colliders where one is a trigger (not within one object).
		internal static void UpdateTriggers()
		{
			// No Rigidbody is needed for a pair to report, unlike Unity, where a trigger message
			// needs a Rigidbody on one of the two objects.
			List<Collider> live = Live(AllLayers);
			Bounds[] box = new Bounds[live.Count];
			for (int i = 0; i < live.Count; i++) box[i] = live[i].WorldBox();
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				if (!live[i].isTrigger) continue;
				for (int j = 0; j < live.Count; j++)
				{
					if (i == j || (live[j].isTrigger && j < i) || live[i].go == live[j].go || !box[i].Intersects(box[j])) continue;
					Collider a = live[i], b = live[j];
					if (a.id > b.id) { Collider x = a; a = b; b = x; }
					now[((long)a.id << 32) | (uint)b.id] = new[] { a, b };
				}
			}
			List<Collider[]> enter = new List<Collider[]>(), exit = new List<Collider[]>();
			foreach (KeyValuePair<long, Collider[]> p in now) if (!touching.ContainsKey(p.Key)) enter.Add(p.Value);
			foreach (KeyValuePair<long, Collider[]> p in touching) if (!now.ContainsKey(p.Key)) exit.Add(p.Value);
			touching.Clear();
			foreach (KeyValuePair<long, Collider[]> p in now) touching[p.Key] = p.Value;
			foreach (Collider[] p in exit) { Tell(p[0], p[1], "OnTriggerExit"); Tell(p[1], p[0], "OnTriggerExit"); }
			foreach (Collider[] p in enter) { Tell(p[0], p[1], "OnTriggerEnter"); Tell(p[1], p[0], "OnTriggerEnter"); }
		}
		static void Tell(Collider self, Collider other, string msg)
		{
			if (self.destroyed || self.go.destroyed || !self.go.activeInHierarchy) return;
			foreach (Component c in self.go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && c.awoken) Engine.Send(c, msg, other);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public int cullingMask = -1;

		public static Camera[] allCameras
		{
			get { return Engine.FindComponents(typeof(Camera)).ConvertAll(c => (Camera)c).FindAll(c => c.enabled).ToArray(); }
		}
		/// <summary>
		/// Always the screen's width over its height, with no setter; in Unity a camera's aspect
		/// can be set and follows its viewport rectangle.
		/// </summary>
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		// Half extents of the view at distance 1 (perspective) or of the box (orthographic).
		Vector2 Half()
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * aspect, h);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector2 h = Half();
			float sx = (2 * v.x - 1) * h.x, sy = (2 * v.y - 1) * h.y;
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.rotation * new Vector3(sx, sy, nearClipPlane), t.forward);
			Vector3 d = t.rotation * new Vector3(sx, sy, 1);
			return new Ray(t.position + d * nearClipPlane, d);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half();
			float k = orthographic ? 1 : (Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
			return new Vector3(l.x / k / h.x * 0.5f + 0.5f, l.y / k / h.y * 0.5f + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 h = Half();
			float k = orthographic ? 1 : v.z;
			Vector3 l = new Vector3((2 * v.x - 1) * h.x * k, (2 * v.y - 1) * h.y * k, v.z);
			return transform.position + transform.rotation * l;
		}
	}
}
