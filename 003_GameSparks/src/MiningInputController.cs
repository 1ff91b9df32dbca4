/*
 * Turns a press and release of the primary mouse button over the same collider into an
 * OnMiningInputTapped message to that GameObject. The press records the object hit by a camera
 * raycast. The release raycasts again and sends the message only if it hits the same object. A
 * drag reported by the TapDragCamera on this object clears the record, so drags never count as
 * taps.
 */
using UnityEngine;

public class MiningInputController : MonoBehaviour
{
	private Camera m_Camera;
	private TapDragCamera m_TapDragCamera;
	private GameObject m_MouseDownObject;
	private bool m_TouchDown;
	
	private void Awake()
	{
		m_TapDragCamera = GetComponent<TapDragCamera>();
		if( m_TapDragCamera )
		{
			m_TapDragCamera.OnDragged += OnCameraDragged; 
			// The raycast camera is only assigned when a TapDragCamera is on this object.
			m_Camera = m_TapDragCamera.GetComponent<Camera>();
		}
	}
	
	private void OnDestroy()
	{
		if( m_TapDragCamera )
		{
			m_TapDragCamera.OnDragged -= OnCameraDragged;
		}
	}
	
	private void OnCameraDragged()
	{
		m_MouseDownObject = null;
	}
	
	private void Update()
	{
		bool previousTouchDown = m_TouchDown;
		bool currentTouchDown = Input.GetMouseButton( 0 );
		
		if( currentTouchDown && !previousTouchDown )
		{
			m_MouseDownObject = GetTouchedObject( Input.mousePosition );
		}
		if( !currentTouchDown )
		{
			if( previousTouchDown && m_MouseDownObject != null )
			{
				var touchUpObject = GetTouchedObject( Input.mousePosition );
				if( m_MouseDownObject == touchUpObject )
				{
					m_MouseDownObject.SendMessage( "OnMiningInputTapped", SendMessageOptions.DontRequireReceiver );
					m_MouseDownObject = null;
				}
			}
		}
		m_TouchDown = currentTouchDown;
	}
	
	private GameObject GetTouchedObject( Vector3 screenPos )
	{
		// Raycast through mouse position
		Ray ray = m_Camera.ScreenPointToRay( screenPos );
		RaycastHit hit;
		bool hitSomething = Physics.Raycast( ray, out hit );
		
		if( !hitSomething )
		{
			return null;
		}
		
		return hit.transform.gameObject;
	}
}
