// Stand-in for the engine's rendering side (Camera, Canvas, CanvasGroup, Material, Shader, the
// renderers, Sprite, Texture/Texture2D, RenderSettings, QualitySettings, Gizmos), written from the
// game's calls. Nothing is drawn: these hold the values the code sets and reads. The Camera does
// its projection maths for real so screen points and rays are right.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A view into the scene: projection maths between screen, viewport and world; Render draws nothing.</summary>
	public class Camera : Behaviour
	{
		bool m_CustomProjection;
		Matrix4x4 m_Projection;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
		}

		/// <summary>Set by the code, or built from the field of view / orthographic size and the clip planes.</summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; m_CustomProjection = true; }
		}

		/// <summary>World to view space; the view looks down its -z axis.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public void Render() { }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w == 0 ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f * pixelWidth, (clip.y / w + 1f) * 0.5f * pixelHeight, -view.z);
		}

		/// <summary>The ray in view space through a screen point: starting on the near plane, pointing away from the camera.</summary>
		void ViewRay(Vector3 screen, out Vector3 origin, out Vector3 direction)
		{
			float nx = screen.x / pixelWidth * 2f - 1f, ny = screen.y / pixelHeight * 2f - 1f;
			Matrix4x4 inv = projectionMatrix.inverse;
			Vector3 p0 = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 p1 = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
			direction = (p1 - p0).normalized;
			if (direction.z > 0) direction = -direction;
			if (direction.sqrMagnitude < 1e-10f) direction = new Vector3(0, 0, -1);
			origin = Math.Abs(direction.z) > 1e-6f ? p0 + direction * ((-nearClipPlane - p0.z) / direction.z) : p0;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o, d;
			ViewRay(position, out o, out d);
			Matrix4x4 toWorld = cameraToWorldMatrix;
			return new Ray(toWorld.MultiplyPoint3x4(o), toWorld.MultiplyVector(d));
		}
		public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z)); }

		/// <summary>The world point at the screen point, position.z world units in front of the camera.</summary>
	}


	/// <summary>The root of a UI: how it is placed and sorted.</summary>
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	/// <summary>Alpha and input settings shared by a UI subtree.</summary>
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	/// <summary>A shader by name; only the name is kept.</summary>
	public sealed class Shader : Object
	{
		internal Shader() { }
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>A material: a shader name and the property values set on it.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
			foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
			foreach (var kv in source.m_Scales) m_Scales[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale
		{
			get { Vector2 s; return m_Scales.TryGetValue("_MainTex", out s) ? s : Vector2.one; }
			set { m_Scales["_MainTex"] = value; }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
	}

	/// <summary>Base of the renderers: the materials they use (an instance is made on first access to material/materials, as the engine does).</summary>
	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				var list = m_SharedMaterials.Length == 0 ? new Material[1] : (Material[])m_SharedMaterials.Clone();
				list[0] = value;
				m_SharedMaterials = list;
				m_Instanced = false;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; }
		}
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			m_SharedMaterials = m_SharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
		}
	}

	/// <summary>Draws a mesh (nothing is drawn).</summary>
	public class MeshRenderer : Renderer { }

	/// <summary>Draws a skinned mesh (nothing is drawn).</summary>
	public class SkinnedMeshRenderer : Renderer { }

	/// <summary>Draws a sprite (nothing is drawn).</summary>
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

	/// <summary>Base of the textures: size and sampling settings.</summary>
	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>A 2D texture: its size (no pixels are kept).</summary>
	public sealed class Texture2D : Texture
	{
		internal Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
	}

	/// <summary>Image decoding: the stand-in reads only the size from PNG and JPEG data.</summary>
	public static class ImageConversion
	{
		public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }
		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
		{
			int w, h;
			if (data == null || !(PngSize(data, out w, out h) || JpegSize(data, out w, out h)))
			{
				tex.m_Width = tex.m_Height = 8;
				return false;
			}
			tex.m_Width = w;
			tex.m_Height = h;
			return true;
		}

		static int BigEndian(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }

		static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P' || d[2] != (byte)'N' || d[3] != (byte)'G') return false;
			w = BigEndian(d, 16, 4);
			h = BigEndian(d, 20, 4);
			return w > 0 && h > 0;
		}

		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) return false;
				byte marker = d[i + 1];
				int len = BigEndian(d, i + 2, 2);
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = BigEndian(d, i + 5, 2);
					w = BigEndian(d, i + 7, 2);
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	/// <summary>A rectangle of a texture used as a 2D image.</summary>
	public sealed class Sprite : Object
	{
		internal Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	/// <summary>Scene lighting settings.</summary>
	public static class RenderSettings
	{
		public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
		public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
	}

	/// <summary>Rendering quality settings.</summary>
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	/// <summary>Editor debug drawing (nothing is drawn).</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
