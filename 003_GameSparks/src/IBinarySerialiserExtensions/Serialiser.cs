/*
 * Binary serialiser extensions for player details: only the player name is written and read back,
 * a successful read marks the player ready, and a failed read returns false.
 */
namespace IBinarySerialiserExtensions
{
    public static class Serialiser
    {
        public static void Serialise(this IBinarySerialiser serialiser, GameManager.PlayerDetails playerDetails)
        {
            serialiser.Serialise(playerDetails.m_PlayerName );
        }

        public static bool Deserialise(this IBinarySerialiser serialiser, out GameManager.PlayerDetails playerDetails)
        {
            playerDetails = new GameManager.PlayerDetails();

            if (!serialiser.Deserialise(out playerDetails.m_PlayerName))
            {
                return false;
            }

            playerDetails.m_IsReady = true;

            return true;
        }
    }
}
