using UnityEngine;

/// <summary>
/// Covers outer board lanes with two blockers, leaving RemainingLanes open in the middle.
/// </summary>
public class ReduceBoardLanes : TutorialStep {

    public int RemainingLanes = 2;
    public bool DestroyOnStepEnd = true;

    //Needed to remove the mask
    public GameObject BlockerPrefab;

    private GameObject m_leftBlocker;
    private GameObject m_rightBlocker;

    private const string ObjectName = "LaneBlocker";

    public override void PerformStep() {

        GameBoard board = GameBoard.s_Instance;

        //Destroy any existing blocker
        Transform existingBlocker = board.transform.Find(ObjectName);
        // Blockers are removed immediately so Find doesn't return the same one forever within this
        // loop.
        while(existingBlocker != null) {
            DestroyImmediate(existingBlocker.gameObject);
            existingBlocker = board.transform.Find(ObjectName);
        }

        // Nothing is covered when the requested lanes meet or exceed the board's.
        if(RemainingLanes >= board.NumLanes) {
            return;
        }

        //We want to try and fill the outer-most lanes first
        int numConcealedLanes = (board.NumLanes / 2) - (RemainingLanes / 2);
        // Depth covers both players' rows plus no-man's land, e.g. 2*4 + 2 = 10.
        int concealedLanesMaxCoord = 2 * board.RowsPerPlayer + board.NoMansDepth;

        // Blocker centre from board centre, e.g. 6 lanes, 2 covered: 3 - 1 = 2 units per side.
        float positionOffset = (board.NumLanes / 2f) - (numConcealedLanes / 2f);

        Vector3 localScale = new Vector3((float)numConcealedLanes, 1, (float)concealedLanesMaxCoord);
        
        m_leftBlocker = Instantiate(BlockerPrefab, board.transform);                    //Create blocker object, on left
        m_leftBlocker.name = ObjectName;
        // The slight drop below zero keeps the blocker just under the board surface.
        m_leftBlocker.transform.localPosition = new Vector3(-positionOffset, -0.49f, 0f);  //Move to offset position
        m_leftBlocker.transform.localScale = localScale;                                //Scale the object to prevent 'stretching' the texture itself
        Material leftBlockerMaterial = m_leftBlocker.GetComponent<MeshRenderer>().material;
        // Texture tiles once per lane and row, e.g. 2 by 10 for the sizes above.
        leftBlockerMaterial.mainTextureScale = new Vector2(1f * numConcealedLanes, 1f * concealedLanesMaxCoord);     //This option conceals the object well, and doesn't appear to have any affect on texture

        //Repeat the texture rather than clamping it
        leftBlockerMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;

        //Repeat on right
        m_rightBlocker = Instantiate(m_leftBlocker, board.transform);                                      //Cninstance left blocker as template
        m_rightBlocker.name = ObjectName;
        m_rightBlocker.transform.localPosition = new Vector3(positionOffset, -0.49f, 0f);   //On right

    }

    public override void DestroyStep() {
        if(DestroyOnStepEnd) {
            if(m_leftBlocker != null) {
                Destroy(m_leftBlocker);
            }

            if(m_rightBlocker != null) {
                Destroy(m_rightBlocker);
            }
        }
    }

}
