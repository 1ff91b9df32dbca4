/*
 * Polls the primary mouse button each fixed step and turns presses into gesture events. On
 * release, a swipe event fires when the pointer ended far enough from where it went down along its
 * dominant axis. While the button is held and the pointer has moved more than 5% of screen width
 * from the start, the drag axis is fixed and OnDragBegin fires once. OnDrag then fires every step,
 * and OnDragEnd fires on release.
 */
using UnityEngine;
using DG.Tweening;

public class SwipieController : MonoBehaviour
{
    [Tooltip("How far (as a fraction of screen size) that you need to move your touch to count as a drag")]
    public float m_DragDistanceFrac = 0.15f;

    Vector3 m_LastTouchPos;
    Vector3 m_InitialTouchPos;
    bool m_WasTouchDown;
    bool m_HasDragged;

    public enum DragDir { None, Horizontal, Vertical }
    DragDir m_DragDir;

    bool m_HasBegun;

    public delegate void OnSwipeHoritontalCallback(int direction);
    public event OnSwipeHoritontalCallback OnSwipeHorizontal;

    public delegate void OnSwipeVeticalCallback(int direction);
    public event OnSwipeVeticalCallback OnSwipeVertical;

    public delegate void OnDragCallback(Vector3 deltaFromInitial, Vector3 delta, DragDir dragDirection);
    public event OnDragCallback OnDrag;

    public delegate void OnDragBeginCallback(DragDir dragDirection);
    public event OnDragBeginCallback OnDragBegin;

    public delegate void OnDragEndCallback(DragDir dragDirection);
    public event OnDragEndCallback OnDragEnd;

    void Start()
    {
        // they cant seem to move the values to the inspector because its a prefab :,(
        m_DragDistanceFrac = 0.15f;
    }

    private void FixedUpdate()
    {
        bool touching = Input.GetMouseButton(0);
        // Got a touch (Down)
        bool hadInput_Down = touching && !m_WasTouchDown;
        // Lost a touch (Up)
        bool hadInput_Up = !touching && m_WasTouchDown == true;

        // The press edge resets the start point and drag state for a new gesture.
        if (hadInput_Down)
        {
            m_InitialTouchPos = Input.mousePosition;
            m_LastTouchPos = m_InitialTouchPos;
            m_HasDragged = false;
        }

        if (hadInput_Up)
        {
            // Deltas run start minus end, so a leftward swipe reports +1 and a rightward one -1;
            // likewise a downward swipe reports +1 on the vertical event.
            float dx = m_InitialTouchPos.x - Input.mousePosition.x;
            float dy = m_InitialTouchPos.y - Input.mousePosition.y;
            // Normalised per axis by screen size: on a 1000 px wide screen, 200 px sideways is
            // 0.2, past the 0.15 default.
            float absDragX = Mathf.Abs(dx) / Screen.width;
            float absDragY = Mathf.Abs(dy) / Screen.height;

            // The dominant axis must win strictly, so an exact diagonal fires neither event.
            bool swiped_Horizontal = absDragX > absDragY && absDragX >= m_DragDistanceFrac;
            bool swiped_Vertical = absDragY > absDragX && absDragY >= m_DragDistanceFrac;

            if (swiped_Horizontal || swiped_Vertical)
            {
                if (swiped_Horizontal)
                {
                    if (OnSwipeHorizontal != null)
                    {
                        OnSwipeHorizontal(dx < 0 ? -1 : 1);
                    }
                }

                if (swiped_Vertical)
                {
                    if (OnSwipeVertical != null)
                    {
                        OnSwipeVertical(dy < 0 ? -1 : 1);
                    }
                }

            }

            // OnDragEnd pairs with an earlier OnDragBegin; a press that never passed the drag
            // threshold ends with no drag event.
            if (m_DragDir != DragDir.None)
            {
                if(m_HasDragged == true && m_HasBegun == true)
                {
                    if (OnDragEnd != null)
                    {
                        OnDragEnd(m_DragDir);
                    }
                }

                m_HasBegun = false;
                m_HasDragged = false;
            }

            m_DragDir = DragDir.None;
        }

        if (touching)
        {
            Vector3 deltaFromInitial = Input.mousePosition - m_InitialTouchPos;
            // delta is movement since the previous fixed step, while deltaFromInitial is movement
            // since the press.
            Vector3 delta = Input.mousePosition - m_LastTouchPos;

            float deltaMagnitude = deltaFromInitial.magnitude;
            // The drag threshold is 5% of screen width as straight-line distance in any direction,
            // separate from the swipe fraction.
            if (deltaMagnitude > (0.05f * Screen.width))
            {
                // The axis is fixed at the first crossing and kept until release, even if the
                // pointer turns.
                if (m_DragDir == DragDir.None)
                {
                    if (Mathf.Abs(deltaFromInitial.x) > Mathf.Abs(deltaFromInitial.y))
                    {
                        m_DragDir = DragDir.Horizontal;
                    }
                    else
                    {
                        m_DragDir = DragDir.Vertical;
                    }
                }

                if (m_HasBegun == false)
                {
                    if (OnDragBegin != null)
                    {
                        OnDragBegin(m_DragDir);
                    }
                }

                m_HasDragged = true;
                m_HasBegun = true;
            }

            // This also runs on the step the drag begins, so OnDrag follows OnDragBegin
            // immediately.
            if (m_HasDragged == true && m_HasBegun == true)
            {
                if (OnDrag != null)
                {
                    OnDrag(deltaFromInitial, delta, m_DragDir);
                }
            }

            m_LastTouchPos = Input.mousePosition;
        }

        // Stored last so the next step can detect press and release edges.
        m_WasTouchDown = touching;
    }
}
