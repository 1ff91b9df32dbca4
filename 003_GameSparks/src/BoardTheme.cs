/*
 * Base hook for styling a freshly built board per arena; does nothing.
 */
using UnityEngine;

public class BoardTheme : MonoBehaviour {
    virtual public void ApplyTheme(int arenaId, ref BoardCell[,] cells) {

    }
}
