/*
 * Each time it is enabled, requests the top 100 Elo leaderboard entries from GameSparks. On
 * success it clears the old rows and adds one row per entry. An error response leaves the existing
 * rows as they are.
 */
using BrickWars.Analytics.Events;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class LeaderboardController : MonoBehaviour
{
	public LeaderboardEntry m_LeaderboardEntryPrefab;
	public GameObject m_EntryListRoot;
	
	void OnEnable()
	{
		new LeaderboardDataRequest_EloLeaderboard().SetEntryCount(100)
			.Send((response) =>
		{
			if (response.HasErrors)
				return;

			//clear out the scroll view
			for (int c = 0; c < m_EntryListRoot.transform.childCount; c++)
				Destroy(m_EntryListRoot.transform.GetChild(c).gameObject);

			//Populate with new entries
			bool isEven = true;

			// Destroy is deferred to the end of the frame, so the clearing loop above sees a
			// stable childCount while it runs.
			var user = BrickWarsUser.GetLocalUser();

			foreach (var entry in response.Data)
			{
				// A missing rank becomes 0 and is treated as not on the leaderboard.
				long rank = entry.Rank ?? 0;

				if (rank == 0)//0 signifies they don't appear on the leaderboard - skip
					continue;
					
				int elo = 0;
				if (entry.JSONData.Keys.Contains("LAST-Elo"))
				{
					// LAST-Elo is parsed from its string form; a value that is not an integer
					// makes int.Parse throw inside the callback. A missing or zero Elo skips the
					// row.
					elo = int.Parse(entry.JSONData["LAST-Elo"].ToString());
				}

                if (elo == 0)
                {
					continue;
                }

				var obj = Instantiate<LeaderboardEntry>(m_LeaderboardEntryPrefab, m_EntryListRoot.transform);
				bool highlight = user.PlayerId == entry.UserId;
				//Highlight the entry for the user

				obj.Setup(entry.UserName, rank, elo, highlight, isEven);
				// Flips only for rows actually added, so skipped entries do not break the
				// alternating colours.
				isEven = !isEven;
			}
		});
	}
}
