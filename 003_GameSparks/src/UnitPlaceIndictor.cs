using UnityEngine;

using GameSparks.Core;

/// <summary>
/// This is the temporary object that moves with the mouse while you're holding down a deployment button, and is used to create the transparent preview
/// </summary>
public class UnitPlaceIndictor : MonoBehaviour
{
    private UnitButton m_UnitButton;

    /// <summary>
    /// Cached instance; Start assigns it, and the getter falls back to a scene search if it is read
    /// before Start has run.
    /// </summary>
    private static UnitPlaceIndictor _Instance;
    public static UnitPlaceIndictor s_Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = GameObject.FindObjectOfType<UnitPlaceIndictor>();
            return _Instance;
        }
    }

    public Transform m_OffsetTransform;
    private GameObject m_PreviewObject;

    public Vector3 m_Offset = Vector3.zero;

    public ISound m_PlacementSound;

    private void Start()
    {
        _Instance = this;
    }

    public void Cancel()
    {
        gameObject.SetActive(false);

        if (m_PreviewObject != null)
        {
            Destroy(m_PreviewObject);
        }
    }

    /// <summary>
    /// Makes an inert, desaturated copy of the card's preview prefab under parentTransform, facing
    /// the local player's forward. It returns null if instantiation gave nothing, and the caller
    /// owns the result.
    /// </summary>
    public static GameObject MakePreviewObject(Deck.Card deckCard, Transform parentTransform)
    {
        // instantiate the preview prefab
        GameObject prefabInstance = null;
        prefabInstance = GameObject.Instantiate(deckCard.Details.PreviewPrefab, parentTransform);

        if (prefabInstance == null)
            return null;

        // remove it from the layer and tag such that it cannot be attacked
        prefabInstance.layer = 0;
        prefabInstance.tag = "Untagged";

        // remove the healthbar from the preview
        var unit = prefabInstance.GetComponent<Unit>();
        if (unit)
            unit.m_WantHealthbar = false;

        prefabInstance.transform.localPosition = new Vector3(0, 0, 0);

        // the bottom player has to face the other way
        if (GameManager.s_LocalPlayerID == Player.PlayerBottom)
        {
            prefabInstance.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
        else
        {
            prefabInstance.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }




        // disable the FixedTransform - it's used for fixed point position which conversely is never used in scripts requiring the placement indicator
        var fixedTransform = prefabInstance.GetComponent<FixedTransform>();
        if (fixedTransform != null)
        {
            fixedTransform.enabled = false;
        }

        // make the unit behaviour use transforms instead of fixed transforms, and not hide for fog of war
        var unitBehaviour = prefabInstance.GetComponent<UnitBehaviour>();
        if (unitBehaviour)
        {
            // Switches the behaviour to plain transforms and disables it, so the preview neither
            // simulates nor hides in fog of war.
            unitBehaviour.SetIsPlacementIndicator(true);
            unitBehaviour.enabled = false;


            unitBehaviour.SetRotationForPlayerId(GameManager.s_LocalPlayerID);
        }

        // drain the saturation on the preview
        var skinnedRenderer = prefabInstance.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedRenderer)
        {
            // Renderer.materials returns per-renderer instances, so the desaturation does not
            // change the shared material.
            foreach (var tempMaterial in skinnedRenderer.materials)
            {
                tempMaterial.SetFloat("_Desaturate", 1f);
            }
        }

        return prefabInstance;
    }

    /// <summary>
    /// Shows the indicator for a unit button, only while the game state is GAME. It replaces any
    /// earlier preview and positions it at once.
    /// </summary>
    public void Init(UnitButton button)
    {
        // turn on render and init timer int
        if (GameManager.s_Instance.CurrentGamestate == GameManager.GameState.GAME)
        {
            m_UnitButton = button;

            // show
            gameObject.SetActive(true);

            if (m_OffsetTransform)
            {
                // rotate 180 as it's now always facing the top.
                if (GameManager.s_LocalPlayerID == Player.PlayerBottom)
                {
                    m_OffsetTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                }
                else
                {
                    m_OffsetTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                }
            }
            

            // set up the cost indicator
            CostIndicator costIndicator = GetComponentInChildren<CostIndicator>();
            if (costIndicator)
            {
                costIndicator.Init(Player.GetLocalPlayer(), m_UnitButton.m_DeckCard);
            }


            // reset old prefab if it exists
            if (m_PreviewObject != null)
            {
                Destroy(m_PreviewObject);
            }

            m_PreviewObject = MakePreviewObject(m_UnitButton.m_DeckCard, this.transform);
            // Calling Update here places the preview under the pointer on the same frame, instead
            // of at its old spot for one frame.
            Update(); // ensure to move it instantly to correct position
        }
    }
    

    /// <summary>
    /// While held, the preview follows the pointer. On release the unit placement is tried once and
    /// the indicator hides.
    /// </summary>
    private void Update()
    {
        // not holding down the mouse click
        if (!Input.GetMouseButton(0))
        {
            // Without any of these the release does nothing, and the indicator stays visible.
            if (GameInputManager.Instance == null || Player.GetLocalPlayer() == null || m_UnitButton == null || m_PreviewObject == null)
                return;

            // button was released
            bool placed = GameInputManager.Instance.TryPlaceUnit(Player.GetLocalPlayer(), transform.position, m_UnitButton.m_DeckCard, m_PreviewObject);
            
            if (placed)
            {
                m_UnitButton.OnUsed();

                // play sound
                if (m_PlacementSound != null)
                {
                    m_PlacementSound.Play(AudioManager.Instance, transform.position);
                }

                // The deploy marker now owns the preview, so the reference is cleared to stop
                // Cancel from destroying it.
                m_PreviewObject = null;
            }

            // hide
            Cancel();

            return;
        }

        if (Camera.main == null)
        {
            return;     // sometimes hitting end scene can break stuff
        }


        var deckCard = m_UnitButton.m_DeckCard;

        // move to the mouse
        Vector3 mouseScreenOffset = m_Offset;
        mouseScreenOffset.x *= Screen.width;
        mouseScreenOffset.y *= Screen.height;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition + mouseScreenOffset);

        RaycastHit hit;
        int layer = 1 << LayerMask.NameToLayer("InputPlane"); // only hit input plane

        // The debug option treats every card as placeable on the enemy side while aiming.
        var toEnemySide = deckCard.Details.PlacementOptions.m_CanPlaceOnEnemySide || GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyUnits;

        if (Physics.Raycast(ray, out hit, 200, layer))
        {
            bool constructForOpponent = (GameManager.s_LocalPlayerID == Player.PlayerTop);

            // can this spawn on the front?
            if (toEnemySide)
            {
                constructForOpponent = !constructForOpponent;
            }

            bool onlyPlayerSide = true;

            // if you can place on both sides, never limit the location
            if (toEnemySide && deckCard.Details.PlacementOptions.m_CanPlaceOnOwnSide)
            {
                onlyPlayerSide = false;
            }

            // optionally required to be in the centre
            Vector3 hitPosition = hit.point;
            if (deckCard.Details.PlacementOptions.m_PlaceInHorzCentreOnly)
            {
                Vector3 boardPos = GameBoard.s_Instance.transform.position;
                hitPosition.x = boardPos.x;
            }

            // Extents of zero mean only the single cell under the pointer has to fit.
            var cell = GameBoard.s_Instance.GetClampPositionCell(FixVector3.FromVector3(hitPosition), onlyPlayerSide, constructForOpponent, 0, 0, 0, 0);
            if (cell)
            {
                // Looks down from 10 units above the cell at either player's blocks or the cell
                // surface, to find the height to stand on.
                int putLayersWantBlocksMask = 1 << LayerMask.NameToLayer("Player0_Blocks") | 1 << LayerMask.NameToLayer("Player1_Blocks") | 1 << LayerMask.NameToLayer("Cell");
                Ray blocksRaycast = new Ray(cell.transform.position + new Vector3(0, 10f, 0), Vector3.down);
                RaycastHit lastHit;

                // if option enabled then put the unit on top of blocks
                if (deckCard.Details.PlacementOptions.m_PutPlacementIndicatorOnTopOfBlocks &&
                    Physics.Raycast(blocksRaycast, out lastHit, 200, putLayersWantBlocksMask))
                {
                    // put on top of block cell
                    var localPos = m_PreviewObject.transform.localPosition;
                    // Uses the world-space hit height as the local Y, which assumes the
                    // indicator's own height is zero.
                    localPos.y = lastHit.point.y;
                    m_PreviewObject.transform.localPosition = localPos;
                }
                else
                {
                    // put on top of board surface level
                    m_PreviewObject.transform.localPosition = Vector3.zero;
                }

                transform.position = cell.transform.position;
            }


            // The preview is hidden over cells with cast disablers and when no cell was found,
            // matching the rejection rules used on release.
            m_PreviewObject.SetActive((cell) && (cell.m_CastDisablers.Count == 0));
        }
        else
        {
            // Off the plane, the indicator floats 2 units in front of the camera, and its
            // cell-based visibility is left unchanged.
            transform.position = ray.origin + ray.direction * 2;
        }
    }


}
