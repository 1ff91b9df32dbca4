/*
 * Draws a RawImage as a rounded rectangle using a triangle fan. One vertex sits at the centre,
 * then four quarter-circle arcs follow clockwise from the bottom-left corner. The triangles join
 * the centre to each neighbouring pair of arc vertices, wrapping from the last vertex back to the
 * first. Each corner has its own radius. When clamping is on, a radius is limited to half the
 * shorter side.
 */
using UnityEngine;
using UnityEngine.UI;
 
[AddComponentMenu("UI/Rounded Rectangle")]
public class UIRoundedRectangle : RawImage
{
	[SerializeField]
	private float m_CornerRadiusTL = 10.0f;
	[SerializeField]
	private float m_CornerRadiusTR = 10.0f;
	[SerializeField]
	private float m_CornerRadiusBR = 10.0f;
	[SerializeField]
	private float m_CornerRadiusBL = 10.0f;
 
	[SerializeField]
	private bool m_ClampRadius = true;
 
	private void GetCircleVerts(VertexHelper vh, Vector3 centre, float radius, float startAngleDeg, float endAngleDeg, float angleStepSizeDeg, Rect totalRect)
	{
		float halfWidth = totalRect.width * 0.5f;
		float halfHeight = totalRect.height * 0.5f;
 
		Color col = this.color;

        // A radius under 1 gives a single vertex at the arc centre, which for a zero radius is the
        // rectangle's corner itself. The result is a sharp corner.
        if (radius < 1.0f)
		{
			Vector3 pos = centre;
			Vector2 uv = new Vector2((pos.x - halfWidth) / totalRect.width, (pos.y - halfHeight) / totalRect.height);
			uv.x = (uv.x + 1.0f) * this.uvRect.width;
			uv.y = (uv.y + 1.0f) * this.uvRect.height;
			uv.x += this.uvRect.x;
			uv.y += this.uvRect.y;
 
			vh.AddVert(pos, col, uv);
		}
		else
		{
			// A 90-degree arc with 10-degree steps gives 10 vertices. The angle is shifted by -90
			// degrees and x is negated. So for the bottom-left corner, 0 degrees lands directly
			// below the centre and 90 degrees directly left of it.
			for (float i = startAngleDeg; i <= endAngleDeg; i += angleStepSizeDeg)
			{
				float angRads = (Mathf.Min (i, endAngleDeg) - 90.0f) * Mathf.Deg2Rad;
				Vector3 pos = centre + new Vector3(-Mathf.Cos(angRads) * radius, Mathf.Sin(angRads) * radius, 0.0f);

                // With the rect centred on the origin, x = -width/2 maps to uvRect.x and x =
                // +width/2 maps to uvRect.x + uvRect.width. The y axis works the same way.
                Vector2 uv = new Vector2((pos.x - halfWidth) / totalRect.width, (pos.y - halfHeight) / totalRect.height);
				uv.x = (uv.x + 1.0f) * this.uvRect.width;
				uv.y = (uv.y + 1.0f) * this.uvRect.height;
				uv.x += this.uvRect.x;
				uv.y += this.uvRect.y;

                vh.AddVert(pos, col, uv);
            }
		}
	}
 
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		var tex = mainTexture;
		vh.Clear();
 
		// Without a texture the mesh is left empty, so nothing is drawn.
		if (tex != null)
		{
			var rect = GetPixelAdjustedRect();
 
			float innerRadiusTL = GetUsableCornerRadius(m_CornerRadiusTL);
			// This is the offset from the rect centre to the centre of the corner's arc.
			// Subtracting the radius keeps the arc inside the rect.
			float innerRectWidthTL = rect.width / 2.0f - innerRadiusTL;
			float innerRectHeightTL = rect.height / 2.0f - innerRadiusTL;

			float innerRadiusTR = GetUsableCornerRadius(m_CornerRadiusTR);
			float innerRectWidthTR = rect.width / 2.0f - innerRadiusTR;
			float innerRectHeightTR = rect.height / 2.0f - innerRadiusTR;

			float innerRadiusBR = GetUsableCornerRadius(m_CornerRadiusBR);
			float innerRectWidthBR = rect.width / 2.0f - innerRadiusBR;
			float innerRectHeightBR = rect.height / 2.0f - innerRadiusBR;

			float innerRadiusBL = GetUsableCornerRadius(m_CornerRadiusBL);
			float innerRectWidthBL = rect.width / 2.0f - innerRadiusBL;
			float innerRectHeightBL = rect.height / 2.0f - innerRadiusBL;

			Vector3 rectCentre = rect.center;

			// first vertex is the centre of the ui element
			vh.AddVert(rectCentre, color, new Vector2(0.5f, 0.5f));
 
			// inner bottom left circle
			GetCircleVerts(
				vh,
				rectCentre + new Vector3(-innerRectWidthBL, -innerRectHeightBL),
				innerRadiusBL,
				startAngleDeg: 0.0f,
				endAngleDeg: 90.0f,
				angleStepSizeDeg: 10.0f,
				totalRect: rect
			);
 
			// inner top left circle
			GetCircleVerts(
				vh,
				rectCentre + new Vector3(-innerRectWidthTL, innerRectHeightTL),
				innerRadiusTL,
				startAngleDeg: 90.0f,
				endAngleDeg: 180.0f,
				angleStepSizeDeg: 10.0f,
				totalRect: rect
			);
 
			// inner top right circle
			GetCircleVerts(
				vh,
				rectCentre + new Vector3(innerRectWidthTR, innerRectHeightTR),
				innerRadiusTR,
				startAngleDeg: 180.0f,
				endAngleDeg: 270.0f,
				angleStepSizeDeg: 10.0f,
				totalRect: rect
			);
 
			// inner bottom right circle
			GetCircleVerts(
				vh,
				rectCentre + new Vector3(innerRectWidthBR, -innerRectHeightBR),
				innerRadiusBR,
				startAngleDeg: 270.0f,
				endAngleDeg: 360.0f,
				angleStepSizeDeg: 10.0f,
				totalRect: rect
			);
 
			int totalVertCount = vh.currentVertCount;
			// With every radius at least 1 there are 40 perimeter vertices and 40 triangles. The
			// last triangle's first point wraps back to vertex 1 to close the shape.
			int pointCount = totalVertCount - 1;
			int iter = 1;
			for (int i = 0; i < pointCount; ++i)
			{
				int point1 = iter + 1;
				if (point1 >= totalVertCount)
				{
					point1 = 1;
				}
				vh.AddTriangle(point1, iter, 0);
 
				iter ++;
			}
		}
	}
 
	private float GetUsableCornerRadius(float radius)
	{
		if (m_ClampRadius == false)
			return Mathf.Max(radius, 0.0f);
 
		var rect = GetPixelAdjustedRect();
		// For a 100 by 40 rect the limit is 20, so a radius of 30 becomes 20. Negative radii
		// become 0 in both modes.
		float minRefSize = Mathf.Min(rect.width, rect.height) / 2.0f;
 
		return Mathf.Clamp(radius, 0.0f, minRefSize);
	}
}
