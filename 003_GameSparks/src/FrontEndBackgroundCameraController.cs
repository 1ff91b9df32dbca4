/*
 * Holds only a movement speed setting for the front-end background camera and has no behaviour of
 * its own.
 */
using UnityEngine;

public class FrontEndBackgroundCameraController : MonoBehaviour
{
    [Tooltip("Scales how fast the camera moves based on player dragging the main swipie")]
    public float m_MoveSpeed;
}
