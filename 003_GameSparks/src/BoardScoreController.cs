/*
 * Lights a lane marker on the score board by finding the child scoreFlash/player or
 * scoreFlash/opponent, then laneSquareSingle_N under it, and activating that object.
 */
using UnityEngine;

public class BoardScoreController : MonoBehaviour 
{
    private static BoardScoreController _Instance;
    public static BoardScoreController s_Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = GameObject.FindObjectOfType<BoardScoreController>();
            }
            return _Instance;
        }
    }

    public void FlashBoard(int playerId, int laneNumber)
    {
        // Player 0 maps to "player" and any other id maps to "opponent".
        string playerName = playerId == 0 ? "player" : "opponent";
        GameObject go = transform.Find("scoreFlash").transform.Find(playerName).Find("laneSquareSingle_"+laneNumber).gameObject;
        if (go)
            go.SetActive(true);
    }
}
