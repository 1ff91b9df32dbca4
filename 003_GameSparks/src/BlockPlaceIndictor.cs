/*
 * Shows a block formation that follows the pointer while the mouse button is held, then tries to
 * place it on release. Init stores the source button and, in the GAME state, shows this object and
 * configures m_Formation; it also starts a child timer display. Each frame Update raycasts onto
 * the input plane, snaps to a board cell and stores it in m_Cell. When the button is up, m_Cell is
 * passed to GameInputManager.TryPlaceBlocks, and the object hides itself whether or not placement
 * worked.
 */
using UnityEngine;
using GameSparks.Core;
using UnityEngine.EventSystems;

/// <summary>
/// This behaviour is a temporary object that follows the mouse during block placement,
/// showing which cells will be selected when the mouse is released
/// </summary>
public class BlockPlaceIndictor : MonoBehaviour
{
    /// <summary>
    /// The cell under the pointer on the last held frame. It is null when the ray missed or no cell
    /// was found, and then release places nothing.
    /// </summary>
    private BoardCell m_Cell;
    public BlockFormation m_Formation;

    private static BlockPlaceIndictor _Instance;
    public static BlockPlaceIndictor s_Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = GameObject.FindObjectOfType<BlockPlaceIndictor>();
            return _Instance;
        }
    }

    // instance of the GameObject you clicked. public:
    private BlockButton m_SourceButton;

    /// <summary>
    /// Fractions of the screen size, not pixels: on a 1920x1080 screen, an offset of (0, 0.1) moves
    /// the ray 108 pixels up.
    /// </summary>
    public Vector3 m_Offset = Vector3.zero;

    public ISound m_PlaceSound;


    private void Start()
    {
        _Instance = this;
    }
    
    public void Init(int[] data, BlockButton sourceButton)
    {
        m_SourceButton = sourceButton;
        // The timer setup below still runs when the game is not in the GAME state.
        if (GameManager.s_Instance.CurrentGamestate == GameManager.GameState.GAME)
        {
            // show
            gameObject.SetActive(true);
            // Without this reset, a release before the first held frame would place at the cell
            // left over from the previous drag.
            m_Cell = null;
            m_Formation.Configure(data, GameManager.s_LocalPlayerID == Player.PlayerTop, true);
        }

        // set the time to cast indicator
        var timeToCast = GetComponentInChildren<BlockTimeToCastIndicator>();
        // The timer is given the local player, even though m_Formation is set up from data passed
        // in by the caller.
        if (timeToCast)
            timeToCast.Init(Player.GetLocalPlayer());
    }

    public void Cancel()
    {
        // hide
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // not holding down the mouse click
        if (!Input.GetMouseButton(0))
        {
            // button was released. Place blocks
            if (m_Cell != null)
            {
                // try place
                var success = GameInputManager.Instance.TryPlaceBlocks(Player.GetLocalPlayer(), m_Cell, m_Formation.m_Layout);

                if (success)
                {
                    if (m_SourceButton != null)
                        m_SourceButton.OnUsed();

                    // play sound
                    if (m_PlaceSound != null)
                    {
                        m_PlaceSound.Play(AudioManager.Instance, transform.position);
                    }
                }
            }

            // hide
            gameObject.SetActive(false);
        }
        else
        {
            // move to the mouse
            Vector3 mouseScreenOffset = m_Offset;
            mouseScreenOffset.x *= Screen.width;
            mouseScreenOffset.y *= Screen.height;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition + mouseScreenOffset);

            RaycastHit hit;
            int layer = 1 << LayerMask.NameToLayer("InputPlane"); // only hit input plane
            // Only the "InputPlane" layer is hit, within 200 units of the camera.
            if (Physics.Raycast(ray, out hit, 200, layer))
            {
                bool constructForOpponent = (GameManager.s_LocalPlayerID == Player.PlayerTop);

                // The layout's min extents are negated and the max extents passed as is. For
                // example, MinX -1 and MaxX 2 give margins of 1 to the left and 2 to the right, so
                // the clamp takes the formation's size into account.
                int leftRange = m_Formation.m_Layout.m_MinX;
                int rightRange = m_Formation.m_Layout.m_MaxX;
                int backRange = m_Formation.m_Layout.m_MinZ;
                int frontRange = m_Formation.m_Layout.m_MaxZ;

                var cell = GameBoard.s_Instance.GetClampPositionCell(FixVector3.FromVector3(hit.point), true, constructForOpponent, 
                    -leftRange, rightRange, -backRange, frontRange);

                // With this debug flag, the clamped cell is replaced by the raw cell under the hit
                // point, so either side of the board can be chosen.
                if (GlobalConfig.Debug.AllowPlacingEnemyBlocks)
                    cell = GameBoard.s_Instance.GetCellForPosition(FixVector3.FromVector3(hit.point));

                if (cell)
                {
                    transform.position = cell.transform.position;
                }

                // This can store null, which cancels placement on release.
                m_Cell = cell;
            }
            else
            {
                // On a miss, the indicator floats 2 units along the ray in front of the camera.
                transform.position = ray.origin + ray.direction * 2;

                m_Cell = null;
            }
            

            m_Formation.UpdatePlacement(m_Cell);
        }
    }
}
