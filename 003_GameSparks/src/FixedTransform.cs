/*
 * Copies the fixed-point position into the Unity transform every frame.
 */
using UnityEngine;

public class FixedTransform : MonoBehaviour
{
    public FixVector3 m_Position;

    private void Update()
    {
        transform.position = m_Position.ToVector3();
    }
}
