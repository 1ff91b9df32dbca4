/*
 * Turns horizontal drags from the SwipieController on the same object into a paged, side-by-side
 * layout of the pages added under m_ContentRoot. Drag callbacks move the float m_CurrentPage
 * directly and log its velocity. On release, the sign of that velocity picks the page before or
 * after the drag's starting page as m_TargetPage. Every frame, Update lays the pages out from
 * m_CurrentPage. While the mouse button is up, it also eases toward m_TargetPage and raises
 * OnActivePageChanged when the rounded page changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SwipieController))]
public class Swipie : MonoBehaviour
{
    [Header("Configuration")]
    public GameObject m_ContentRoot;    // If this is an empty game object it wont snap-to-page anywhere.  Needs to be a graphics component.

    private SwipieController m_SwipeController;
    private RectTransform m_ContentRootTransform;

    /// <summary>
    /// Ring buffer of per-step drag velocities in pages per second. The cursor counts every sample
    /// since the drag began and wraps by modulo when writing; a positive value means m_CurrentPage
    /// was falling.
    /// </summary>
    private float[] m_VelocityHistory = new float[16];
    private int m_VelocityHistoryCursor = 0;

    private float m_CurrentPage;            // A float representation of the current page. 0-lowest index
    private float m_TargetPage;             // Where were snapping to. Currentpage will interpolate towards targetpage.
    private List<Page> m_Pages = new List<Page>();

    [SerializeField]
    public bool m_InputEnabled;             // read-only please
    public bool InputEnabled
    {
        get
        {
            return m_InputEnabled;
        }

        set
        {
            m_InputEnabled = value;
        }
    }

    private float m_DragBeginPage;          // The active page when the drag begins

    public delegate void OnActivePageChangedCallback(int fromPage, int toPage);
    public event OnActivePageChangedCallback OnActivePageChanged;

    public Action<int> OnBeginPageChange;

    private int m_ActivePage;               // Desired page.  Never lower than 0.

    public float CurrentPage
    {
        get
        {
            return m_CurrentPage;
        }
    }

    public int ActivePage
    {
        get
        {
            // The upper clamp is the last page index, so a position dragged past the last page
            // still reports an existing page.
            int pageIndex = Mathf.Clamp((int)System.Math.Round(m_CurrentPage), 0, Mathf.Max(m_Pages.Count - 1, 0));
            return pageIndex;
        }
    }

    public int TargetPage
    {
        get
        {
            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            int pageIndex = (int)System.Math.Round(m_TargetPage);
            return pageIndex;
        }

        set
        {
            if (m_InputEnabled == true)
            {
                m_TargetPage = value;
            }
        }
    }

    private float ContentRootWidth
    {
        get
        {
            return m_ContentRootTransform.rect.width;
        }
    }

    public class Page
    {
        public int m_Index;
        public GameObject m_Content;
        public RectTransform m_RectTransform;
        public FrameContent m_FrameContent;
    }

    public void AddPage(GameObject pageObject, string pageName, bool worldPositionStays, bool fixAnchoring)
    {
        // The number comes from the root's child count taken before reparenting, so the first page
        // added to an empty root is Content_0.
        pageObject.gameObject.name = "Content_" + m_ContentRoot.transform.childCount + " [" + pageName + "]";
        pageObject.transform.SetParent(m_ContentRoot.transform, worldPositionStays);

        Page page = new Page();
        page.m_Content = pageObject;
        page.m_Index = m_Pages.Count;
        page.m_RectTransform = pageObject.GetComponent<RectTransform>();
        page.m_FrameContent = pageObject.GetComponent<FrameContent>();

        // Stretches the page to the root's full height while keeping its horizontal anchors and
        // offsets.
        if (fixAnchoring == true)
        {
            page.m_RectTransform.anchorMin = new Vector2(page.m_RectTransform.anchorMin.x, 0.0f);   
            page.m_RectTransform.anchorMax = new Vector2(page.m_RectTransform.anchorMax.x, 1.0f);   
            page.m_RectTransform.offsetMin = new Vector2(page.m_RectTransform.offsetMin.x, 0.0f);   
            page.m_RectTransform.offsetMax = new Vector2(page.m_RectTransform.offsetMax.x, 0.0f);   
        }

        m_Pages.Add(page);
    }

    public void SnapToPage(int pageIndex)
    {
        pageIndex = Mathf.Clamp(pageIndex, 0, m_Pages.Count - 1);

        if (OnActivePageChanged != null)
        {
            // The event receives the old rounded page as its from value, before the position
            // jumps.
            OnActivePageChanged(ActivePage, pageIndex);
        }

        // Setting both values leaves nothing for Update to ease, so the move is instant.
        m_CurrentPage = pageIndex;
        m_TargetPage = m_CurrentPage;
    }

    public Page GetPage(int index)
    {
        if (index < 0 || index >= m_Pages.Count)
        {
            return null;
        }

        return m_Pages[index];
    }

    void Start()
    {
        m_InputEnabled = true;

        m_SwipeController = GetComponent<SwipieController>();
        m_ContentRootTransform = m_ContentRoot.GetComponent<RectTransform>();

        m_SwipeController.OnDrag += OnInputDragged;
        m_SwipeController.OnDragBegin += OnInputDragBegin;
        m_SwipeController.OnDragEnd += OnInputDragEnd;
    }

    float GetAverageInputVelocity()
    {
        float totalDelta = 0;
        foreach (var f in m_VelocityHistory)
        {
            totalDelta += f;
        }

        // Averages over the samples actually recorded, at most 16, then scales back by the frame
        // time; OnInputDragEnd uses only the sign.
        return (totalDelta / Mathf.Min(m_VelocityHistory.Length, m_VelocityHistoryCursor)) * Time.deltaTime;
    }

    void OnInputDragBegin(SwipieController.DragDir dragDirection)
    {
        if (m_InputEnabled == false)
        {
            return;
        }

        if(dragDirection != SwipieController.DragDir.Horizontal)
        {
            return;
        }

        // Clears the last gesture's samples so the end-of-drag average reflects only this one.
        for(int i=0; i<m_VelocityHistory.Length; ++i)
        {
            m_VelocityHistory[i] = 0;
        }
        m_VelocityHistoryCursor = 0;

        // The page rounded at drag start is the base that OnInputDragEnd steps one page away from.
        m_DragBeginPage = ActivePage;

        if(OnBeginPageChange != null)
        {
            OnBeginPageChange.Invoke(ActivePage);
        }
    }

    void OnInputDragged(Vector3 deltaFromInitial, Vector3 delta, SwipieController.DragDir dragDirection)
    {
        if (m_InputEnabled == false)
        {
            return;
        }

        if (dragDirection != SwipieController.DragDir.Horizontal)
        {
            return;
        }

        // The sign is kept apart because the conversion below works on absolute values, turning
        // the step into a fraction of the root's width.
        float UISpaceMove = Mathf.Sign(delta.x);

        Vector2 localDragUnnormalised;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ContentRootTransform, new Vector2(Mathf.Abs(delta.x), Mathf.Abs(delta.y)), m_ContentRootTransform.GetComponentInParent<Canvas>().worldCamera, out localDragUnnormalised);
        Vector2 localDrag = Rect.PointToNormalized(m_ContentRootTransform.rect, localDragUnnormalised);

        float modifiedMove = localDrag.x * UISpaceMove;
        // Subtracting means a rightward drag (positive x) lowers the page index and a leftward
        // drag raises it.
        m_CurrentPage -= modifiedMove;

        m_VelocityHistory[m_VelocityHistoryCursor++ % m_VelocityHistory.Length] = modifiedMove / Time.deltaTime;
    }

    void OnInputDragEnd(SwipieController.DragDir dragDirection)
    {
        if (m_InputEnabled == false)
        {
            return;
        }

        if (dragDirection != SwipieController.DragDir.Horizontal)
        {
            return;
        }

        const float pageEndVelocityThresold = 0.6f;

        float averageInputVelocity = GetAverageInputVelocity();
        // A positive average means the page was falling. From a starting page of 2 the target
        // becomes 1.4, rounding to 1. A negative average gives 2.6, rounding to 3, and zero leaves
        // the target as it was.
        if (averageInputVelocity > 0)
        {
            m_TargetPage = m_DragBeginPage - pageEndVelocityThresold;
        }
        else if (averageInputVelocity < 0)
        {
            m_TargetPage = m_DragBeginPage + pageEndVelocityThresold;
        }

        // Only allow moving 1 page at a time (snaps to nearest rather than to any neighbour) - because i was lazy
        m_TargetPage = Mathf.Clamp(m_TargetPage, 0, m_Pages.Count - 1);
        // Rounding after the clamp gives Update an exact whole page to ease toward.
        m_TargetPage = (float)System.Math.Round(m_TargetPage);
    }

    void ApplyOffset(float offset) 
    {
        // Page i ends up at (i - m_CurrentPage) * width. With width 800 and page 1.5, pages 0, 1
        // and 2 sit at -1200, -400 and 400.
        offset = -offset;
        float pageWidth = ContentRootWidth;

        Vector3 xOffset = new Vector3(offset, 0, 0);

        int inputLeft = ActivePage;
        int inputRight = ActivePage;

        float inputFrac = m_CurrentPage - ActivePage;
        // A position more than 1/512 of a page off ActivePage also shows the neighbour on that
        // side. For example, 1.3 shows pages 1 and 2, and 1.7 shows pages 1 and 2 from the other
        // side.
        float pageCutoff = 0.25f / 128.0f;

        if (inputFrac < -pageCutoff)
        {
            inputLeft--;
        }
        if (inputFrac > pageCutoff)
        {
            inputRight++;
        }

        foreach (Page page in m_Pages)
        {
            bool active = page.m_Index >= inputLeft && page.m_Index <= inputRight;

            // Only page bodies in the visible range stay active; pages without FrameContent are
            // just moved.
            if (page.m_FrameContent != null && page.m_FrameContent.m_BodyGameObject != null)
            {
                page.m_FrameContent.m_BodyGameObject.SetActive(active);
            }       

            page.m_RectTransform.localPosition = xOffset;
            xOffset.x += pageWidth;                 // You want the presentational order (alphabetical) and the real order (sibling index) to match
        }
    }

    void Update()
    {
        // Layout runs before easing, so it uses the position left by the previous frame or drag
        // step.
        ApplyOffset(m_CurrentPage * ContentRootWidth);

        // this code moves us towards target page
        if (Input.GetMouseButton(0) == false)
        {
            // Easing runs only while the button is up, whatever m_InputEnabled holds. Each frame
            // the remaining distance shrinks by 5 * deltaTime of itself, so 1 page at 0.02 s
            // leaves 0.9; once 5 * deltaTime reaches 1 it lands exactly.
            float delta = m_TargetPage - m_CurrentPage;
            float sign = Mathf.Sign(delta);
            float adelta = Mathf.Abs(delta);
            adelta = Mathf.MoveTowards(adelta, 0, adelta * 5.0f * Time.deltaTime);
            delta = adelta * sign;

            m_CurrentPage = m_TargetPage - delta;

            // Fires OnActivePageChanged only when the rounded page differs from the last one
            // recorded here.
            int newActivePage = ActivePage;
            if(m_ActivePage != newActivePage)
            {

                if (OnActivePageChanged != null)
                {
                    OnActivePageChanged(m_ActivePage, newActivePage);
                }

                m_ActivePage = newActivePage;
            }
        }
    }
}
