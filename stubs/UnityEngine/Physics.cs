// Stand-in for the engine's physics queries (Ray, Plane, RaycastHit, Physics, LayerMask, and the box
// collider the scenes place), written from the game's calls. Physics.Raycast tests the ray against
// every enabled box collider on an active object whose layer is in the mask, and reports the
// nearest; the layer table and the layer collision matrix are kept. No bodies are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A half-line from an origin along a unit direction.</summary>
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
		public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
	}

	/// <summary>An infinite plane given by a unit normal and the distance from the origin.</summary>
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
		public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		/// <summary>Distance along the ray to the plane; false when parallel or behind the origin (enter is then 0, or negative when behind).</summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	/// <summary>What a ray hit.</summary>
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get; internal set; }
		public Collider collider { get; internal set; }
	}

	/// <summary>A shape rays can hit.</summary>
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>Distance along the ray to the shape's surface, or false when the ray misses it.</summary>
		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
	}

	/// <summary>A box in the object's space, scaled, turned and moved with its transform.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The slab test in the box's own space; the hit is taken back to world space for the distance.</summary>
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; axis = i; }
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			if (far < 0f) return false;
			float along = Math.Max(near, 0f);
			Vector3 local = o + d * along;
			distance = Vector3.Distance(ray.origin, transform.TransformPoint(local));
			if (axis >= 0)
			{
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0 ? -1f : 1f;
				normal = transform.TransformDirection(n).normalized;
			}
			return true;
		}
	}

	/// <summary>Physics queries against the scene's colliders.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var collider in Object.FindObjectsOfType<Collider>())
			{
				float distance;
				Vector3 normal;
				if (!collider.enabled || !collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				if (!collider.Intersect(ray, out distance, out normal) || distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, transform = collider.transform, collider = collider };
				found = true;
			}
			return found;
		}

		static (int, int) Pair(int a, int b) { return a <= b ? (a, b) : (b, a); }
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) s_IgnoredPairs.Add(Pair(layer1, layer2));
			else s_IgnoredPairs.Remove(Pair(layer1, layer2));
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_IgnoredPairs.Contains(Pair(layer1, layer2)); }
	}

	/// <summary>A bit set of layers; the layer names come from a fixed table (the engine's built-in layers and the game's).</summary>
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"InputPlane", "Cell", "Player0_Blocks", "Player1_Blocks", "Player0_Units", "Player1_Units", "Player0_Projectiles", "Player1_Projectiles",
			"BlockPreviewScene", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		};

		[SerializeField] int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(s_Names, layerName);
		}
	}
}
