using UnityEngine;

/// <summary>
/// Deploys a unit for the AI player at cell (x, z) through the same command path used by deploy
/// buttons.
/// </summary>
public class DeployUnit : TutorialStep {

	public int CardId;
	public int x;
	public int z;

    public override void PerformStep() {
        //Perform role of 'DeployButton' - building a command and submitting it to the simulation
        UserCommand command = new UserCommand();
        command.m_Type = UserCommand.Type.Unit;
        command.m_CellX = x;
        command.m_CellZ = z;
        command.m_CardId = CardId;
        // Level 1 ensures the card can be set up regardless of the player's real progress.
        command.m_CardLevel = 1;                                //Level of 1 just so that we know the card will be initialized anyhow
        command.m_PlayerId = Player.GetAIPlayer().PlayerID;     //AI player will always be deploying
        // A marker id of -1 means no deploy marker is tied to this command.
        command.m_MarkerId = -1;                                //Disables the deploy marker being removed, that kind of thing. We don't need this
                                                                //Since we're systems level

        //Send command to simulation
        GameManager.s_Instance.m_Simulation.AddUserCommand(command);
    }

    public override void DestroyStep() { }
}
