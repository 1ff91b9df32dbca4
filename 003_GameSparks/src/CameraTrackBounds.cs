using UnityEngine;

/// <summary>
/// Drives an orthographic projection in screen pixel units for the match canvas.
/// </summary>
public class CameraTrackBounds : MonoBehaviour 
{
	public Canvas m_MatchCanvas;

	//---------------------------------------------------------------------------
	private Camera m_Camera;

	//---------------------------------------------------------------------------
	private void Awake()
	{
		m_Camera = GetComponent<Camera>();
	}

	//---------------------------------------------------------------------------
	private void LateUpdate()
	{
		// Centres the camera on the screen at z -10 each frame so a resize is picked up.
		transform.position = new Vector3(Screen.width/2.0f, Screen.height/2.0f, -10.0f);

		// The view spans the screen's width either side of the centre; at width 1000, left is -500
		// and right is 500.
		float left = -(Screen.width/2.0f);
        float right = Screen.width/2.0f;
        float top = Screen.height/2.0f;
        float bottom = -(Screen.height / 2.0f);
        float near = m_Camera.nearClipPlane;
        float far = m_Camera.farClipPlane;

        // Calculate projection matrix.
        var projectionMatrix = new Matrix4x4();
        // Standard orthographic matrix built by hand; (right - left) must not be zero, so a
        // zero-width screen would divide by zero.
        projectionMatrix.m00 = 2.0f / (right - left);
        projectionMatrix.m01 = 0;
        projectionMatrix.m02 = 0;
        projectionMatrix.m03 = -((right + left) / (right - left));
        projectionMatrix.m10 = 0;
        projectionMatrix.m11 = 2.0f / (top - bottom);
        projectionMatrix.m12 = 0;
        projectionMatrix.m13 = -((top + bottom) / (top - bottom));
        projectionMatrix.m20 = 0;
        projectionMatrix.m21 = 0;
        // Depth maps near..far using the camera's own clip planes; equal planes would divide by
        // zero.
        projectionMatrix.m22 = -2.0f / (far - near);
        projectionMatrix.m23 = -((far + near) / (far - near));
        projectionMatrix.m30 = 0;
        projectionMatrix.m31 = 0;
        projectionMatrix.m32 = 0;
        projectionMatrix.m33 = 1.0f;

        // Assign matrix.
        m_Camera.projectionMatrix = projectionMatrix;
	}
}
