/*
 * Creates Prefab as a child of board cell (x, z), or logs an error if that cell does not exist.
 * DestroyStep destroys the new object when DestroyOnStepEnd is true.
 */
using UnityEngine;

public class SpawnPrefabAtCellStep : TutorialStep {

    public GameObject Prefab;
    public int x;
    public int z;

    private GameObject m_objectRef;
    public bool DestroyOnStepEnd = true;
    
    public override void PerformStep() {
        GameBoard board = GameBoard.s_Instance;
        BoardCell cell = board.GetCell(x, z);

        if(cell == null) {
            Debug.LogError("Cannot spawn prefab at invalid cell");
            return;
        }

        m_objectRef = Instantiate(Prefab, cell.transform);
    }

    public override void DestroyStep() {
        if(m_objectRef != null && DestroyOnStepEnd) {
            Destroy(m_objectRef);
        }
    }

}
