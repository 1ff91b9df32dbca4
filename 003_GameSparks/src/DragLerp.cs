/*
 * Shows a looping drag hint by spawning a pointer on a canvas and tweening it without end from
 * Start to Finish in screen space. Finish can instead be board cell (x, z). DestroyStep stops the
 * tween and removes the pointer.
 */
using UnityEngine;
using DG.Tweening;

public class DragLerp : TutorialStep {

    public GameObject   PointerPrefab;
    public Canvas       TargetCanvas;

    public Transform    Start;
	public Transform    Finish;

    [Tooltip("Use this if the destination is a cell on the board")]
    public bool		ToCell;
	[ConditionalHide("ToCell")] public int x;
	[ConditionalHide("ToCell")] public int z;

    public float        LerpTime = 1f;

    private Vector3     m_startScreen;
    private Vector3     m_finishScreen;
    private GameObject  m_spawnedObject;

    private Tweener     m_tween;

    public override void PerformStep() {

        //Configure target (if necessary)
        if(ToCell) {
            GameBoard board = GameBoard.s_Instance;
            BoardCell cell = board.GetCell(x, z);
            // This replaces any Finish set in the inspector, and the cell is used directly, so x
            // and z must name a cell that exists.
            Finish = cell.transform;
        }

        //Convert positions if required
        m_startScreen  = ((Start is RectTransform) == false) ? Camera.main.WorldToScreenPoint(Start.position) : Start.position;
        m_finishScreen = ((Finish is RectTransform) == false) ? Camera.main.WorldToScreenPoint(Finish.position) : Finish.position;

        // WorldToScreenPoint puts camera depth in z, so z is set to zero to keep the pointer on
        // the canvas plane.
        m_startScreen.z = 0;
        m_finishScreen.z = 0;

        //Now create the object
        m_spawnedObject = Instantiate(PointerPrefab, TargetCanvas.transform);
        m_spawnedObject.transform.position = m_startScreen;
        m_spawnedObject.transform.SetAsLastSibling();
        // SetLoops(-1) repeats forever, and the default Restart loop type jumps the pointer back
        // to the start position at the end of each pass.
        m_tween = m_spawnedObject.transform.DOMove(m_finishScreen, LerpTime).SetLoops(-1).SetEase(Ease.InOutCubic);
        m_tween.Play();
    }

    public override void DestroyStep() {
        if(m_spawnedObject != null) {
            m_tween.Kill();
            Destroy(m_spawnedObject);
        }
    }
}
