using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags the camera across the ground plane with the pointer, and eases toward a target focus when
/// released.
/// </summary>
[RequireComponent(typeof(Camera))]
public class TapDragCamera : MonoBehaviour
{
	public Action OnDragged;

	Camera m_Camera;

	bool m_WasMouseDown;

	Vector3 m_MoveStartMousePosScreen;

	Plane m_InputPlane = new Plane(Vector3.up, 0.0f);
	Vector3 m_PrevMousePosWorld = Vector3.zero;
	Vector3 m_TargetPosition;

	public Camera GetCamera { get { return m_Camera; } }

	/// <summary>
	/// The offset is from camera to the ground point at screen centre, so subtracting it centres
	/// the view on the target.
	/// </summary>
	public void SnapToFocusPosition(Vector3 targetFocusPosition)
	{
		Vector3 offset = FocusPositionOffset();

		m_TargetPosition = targetFocusPosition - offset;

		m_Camera.transform.position = m_TargetPosition;
	}

	public void MoveToFocusPosition(Vector3 targetFocusPosition)
	{
		Vector3 offset = FocusPositionOffset();

		// Just set target position but keep transform position the same until Update to allow for smoothing
		m_TargetPosition = targetFocusPosition - offset;
	}

    // Use this for initialization
    void Awake ()
	{
		m_Camera = GetComponent<Camera>();
		m_TargetPosition = m_Camera.transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		bool isMouseDown = Input.GetMouseButton(0);

		if (!isMouseDown)
		{
			UpdateMoveToTarget();

			m_WasMouseDown = false;
			return;
		}

		// Check if dragging
		float distance;
		Ray screenPosRay = m_Camera.ScreenPointToRay(Input.mousePosition);
		// A pointer ray that misses the ground plane leaves the camera unmoved this frame.
		bool didHit = m_InputPlane.Raycast(screenPosRay, out distance);
		if (!didHit)
		{
			return;
		}

		Vector3 mousePosWorld = screenPosRay.GetPoint(distance);
		if (!m_WasMouseDown)
		{
			// Just clicked
			m_PrevMousePosWorld = mousePosWorld;
			m_MoveStartMousePosScreen = Input.mousePosition;
		}

		// Zero on the first frame of a press, since the previous point was just reset.
		Vector3 delta = mousePosWorld - m_PrevMousePosWorld;

		delta.y = 0.0f;
		m_Camera.transform.position -= delta;

		// Only count as a drag if the pointer moved far enough from the click
		Vector3 relativeDelta = (Input.mousePosition - m_MoveStartMousePosScreen);
		bool dragged = relativeDelta.magnitude > 10.0f;
		if (dragged && OnDragged != null)
		{
			OnDragged();
		}

		// Prepare data for next frame
		m_WasMouseDown = isMouseDown;
		// The camera moved by delta, so the same ground point now lies delta further back in world
		// space.
		m_PrevMousePosWorld = mousePosWorld - delta;

		// Let's travel to mousedown position
		m_TargetPosition = m_Camera.transform.position;
	}

	void UpdateMoveToTarget()
	{
		// Lerp by deltaTime covers a fixed share of the remaining distance each frame, slowing
		// near the target.
		m_Camera.transform.position = Vector3.Lerp(m_Camera.transform.position, m_TargetPosition, 1.0f * Time.deltaTime);
	}

	Vector3 FocusPositionOffset()
	{
		Ray screenPosRay = m_Camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));
		float distance;
		bool didHit = m_InputPlane.Raycast(screenPosRay, out distance);
		if (!didHit)
		{
			// Looking away from the plane, focus falls back to the camera position itself.
			return Vector3.zero;
		}

		Vector3 centerScreenWorld = screenPosRay.GetPoint(distance);
		return centerScreenWorld - m_Camera.transform.position;
	}
}
