// Stand-in for the engine's UI components (UnityEngine.UI: Graphic, Image, RawImage, Text,
// Selectable, Button, Toggle, ScrollRect, the layout groups, LayoutRebuilder, VertexHelper) and
// RectTransformUtility, written from the game's calls. Nothing is drawn or laid out: the
// components hold the values the code sets and reads; a Graphic's mesh can be built on request.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>Screen/rectangle conversions for RectTransforms. With no camera (screen-space overlay) world space is screen space.</summary>
	public static class RectTransformUtility
	{
		static Ray ScreenRay(Camera cam, Vector2 screenPos)
		{
			return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenRay(cam, screenPoint);
			var plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float enter;
			if (!plane.Raycast(ray, out enter)) return false;
			worldPoint = ray.GetPoint(enter);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
		}
	}

	/// <summary>One vertex of a UI mesh.</summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
	}
}

namespace UnityEngine.UI
{
	/// <summary>Collects the vertices and triangles a Graphic builds for its mesh.</summary>
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Vertices.Count; } }
		/// <summary>The triangle indices, three per triangle.</summary>
		internal IReadOnlyList<int> Indices { get { return m_Indices; } }
		internal IReadOnlyList<UIVertex> Vertices { get { return m_Vertices; } }

		public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
		}
		public void AddVert(UIVertex v) { m_Vertices.Add(v); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
		public void Dispose() { Clear(); }
	}

	/// <summary>Base of the UI visuals: colour, material, raycast target and the mesh it would draw (on a GameObject made with a RectTransform).</summary>
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultMaterial;
		[SerializeField] Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		internal bool m_VerticesDirty = true;
		internal bool m_MaterialDirty = true;

		public static Material defaultGraphicMaterial
		{
			get { return s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
		}
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get; set; } = true;
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; SetMaterialDirty(); } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetVerticesDirty() { m_VerticesDirty = true; }
		public virtual void SetMaterialDirty() { m_MaterialDirty = true; }
		public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(); }

		/// <summary>Fills the mesh: by default a quad over the rectangle in the graphic's colour.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		/// <summary>Builds the mesh the graphic would draw now (what the engine does on a rebuild).</summary>
		internal VertexHelper BuildMesh()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			m_VerticesDirty = false;
			return vh;
		}

		protected override void OnEnable() { SetAllDirty(); }
	}

	/// <summary>A Graphic that masks can clip.</summary>
	public abstract class MaskableGraphic : Graphic
	{
	}

	/// <summary>Shows a sprite.</summary>
	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		[SerializeField] Sprite m_Sprite;
		Sprite m_OverrideSprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetAllDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public Type type { get; set; }
		public override Texture mainTexture { get { var s = overrideSprite; return s != null ? s.texture : null; } }
	}

	/// <summary>Shows a texture through a UV rectangle.</summary>
	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; SetVerticesDirty(); } }
		public override Texture mainTexture { get { return m_Texture; } }
	}

	/// <summary>A text label (the engine's built-in text).</summary>
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public int fontSize { get; set; } = 14;
	}

	/// <summary>The colours of a Selectable's states.</summary>
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color32(255, 255, 255, 255),
					highlightedColor = new Color32(245, 245, 245, 255),
					pressedColor = new Color32(200, 200, 200, 255),
					disabledColor = new Color32(200, 200, 200, 128),
					colorMultiplier = 1f,
					fadeDuration = 0.1f,
				};
			}
		}
	}

	/// <summary>Base of the controls the user interacts with.</summary>
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		/// <summary>Interactable, and no parent CanvasGroup forbids it.</summary>
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled && !g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			}
			return true;
		}
	}

	/// <summary>A push button: its onClick event.</summary>
	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>A click as the pointer would make it: only while active and interactable.</summary>
		internal bool Click()
		{
			if (!IsActive() || !IsInteractable()) return false;
			m_OnClick.Invoke();
			return true;
		}
	}

	/// <summary>An on/off switch.</summary>
	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
	}

	/// <summary>A scrolling view over its content; the position is a held value (nothing moves).</summary>
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { if (m_NormalizedPosition == value) return; m_NormalizedPosition = value; onValueChanged.Invoke(value); }
		}
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
	}

	/// <summary>Base of the layout groups: padding and alignment (no layout is computed).</summary>
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	/// <summary>Lays children out in a row or column.</summary>
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	/// <summary>Lays children out in a column.</summary>
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	/// <summary>Lays children out in a row.</summary>
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	/// <summary>Lays children out in a grid of cells: while enabled, each frame places the active children in
	/// sibling order, in rows as wide as its rectangle allows, from its top left corner.</summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }

		void LateUpdate()
		{
			Rect area = ((RectTransform)transform).rect;
			int columns = Math.Max(1, (int)((area.width - padding.horizontal + spacing.x) / (cellSize.x + spacing.x)));
			int i = 0;
			foreach (Transform child in transform.Children())
			{
				var cell = child as RectTransform;
				if (cell == null || !child.gameObject.activeSelf) continue;
				cell.sizeDelta = cellSize;
				cell.localPosition = new Vector3(area.xMin + padding.left + (i % columns) * (cellSize.x + spacing.x) + cellSize.x / 2,
					area.yMax - padding.top - (i / columns) * (cellSize.y + spacing.y) - cellSize.y / 2, 0);
				i++;
			}
		}
	}

	/// <summary>Size preferences of a layout child.</summary>
	public class LayoutElement : UIBehaviour
	{
	}

	/// <summary>Sizes its RectTransform to its content.</summary>
	public class ContentSizeFitter : UIBehaviour
	{
	}

	/// <summary>Layout rebuild requests; no layout is computed, so these do nothing.</summary>
	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}

namespace UnityEngine
{
	/// <summary>Padding of a layout: left, right, top, bottom.</summary>
	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
