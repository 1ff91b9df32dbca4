/*
 * Writes the simulation's frame, turn and command counters into debug text fields each frame while
 * a GameManager exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class NetworkDebugWindow : MonoBehaviour
{
    public Text m_LocalSimFrame;
    public Text m_RemoteSimFrame;
    public Text m_RetiredCommands;
    public Text m_ProcessedCommands;
    public Text m_PendingCommands;
    public Text m_UserCommandCount;
    public Text m_NoopCommandCount;
    public Text m_ReceivedUserCommands;

    private void Update()
    {
        if(GameManager.s_Instance == null)
        {
            return;
        }

        m_LocalSimFrame.text = "LocalSim: " + GameManager.s_Instance.m_Simulation.LocalSimFrame.ToString();
        m_RemoteSimFrame.text = "CurrentTurn: " + GameManager.s_Instance.m_Simulation.CurrentTurn.ToString();
        // The labels follow the simulation values, not the field names: this field shows frames
        // spent waiting for a turn, and the user and noop fields below show pending local and
        // remote turns.
        m_RetiredCommands.text = "WaitForTurn: " + GameManager.s_Instance.m_Simulation.WaitingForTurnFramesCount.ToString();
        m_ProcessedCommands.text = "Processed: " + GameManager.s_Instance.m_Simulation.ProcessedCommandCount.ToString();
        m_PendingCommands.text = "PendingCommands: " + GameManager.s_Instance.m_Simulation.PendingCommandsCount.ToString();
        m_UserCommandCount.text = "PendingLocal: " + GameManager.s_Instance.m_Simulation.PendingLocalTurns.ToString();
        m_NoopCommandCount.text = "PendingRemote: " + GameManager.s_Instance.m_Simulation.PendingRemoteTurns.ToString();
        m_ReceivedUserCommands.text = "Recv'd Turns: " + GameManager.s_Instance.m_Simulation.ReceivedTurns.ToString();
    }

}
