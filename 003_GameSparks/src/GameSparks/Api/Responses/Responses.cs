/*
 * Typed views over EloLeaderboard replies. The entry wrapper adds a read of the LAST-Elo number to
 * the base leaderboard row. The two response classes expose a reply's data, first and last lists
 * as sequences of those entries.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Collections.Generic;

namespace GameSparks.Api.Responses
{
    //// The response for entries in the EloLeaderboard leaderboard
	public class _LeaderboardEntry_EloLeaderboard : LeaderboardDataResponse._LeaderboardData {
		
		public _LeaderboardEntry_EloLeaderboard(GSData data) : base(data){}
        /// <summary>
        /// The reply key contains a hyphen, which an identifier cannot, hence the underscore in the
        /// property name; the long? type means callers must handle a null result.
        /// </summary>
        public long? LAST_Elo{
            get {
                return response.GetNumber("LAST-Elo");
            }
		}
	}
	
	public class LeaderboardDataResponse_EloLeaderboard : LeaderboardDataResponse {
		
		public LeaderboardDataResponse_EloLeaderboard(GSData data) : base(data){}
		/// <summary>
		/// Each get builds a fresh GSEnumerable over the data list with a converter that wraps
		/// every element in an entry; an element that is not GSData reaches the entry constructor
		/// as null through the as cast.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> Data_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("data"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

		/// <summary>
		/// Same construction over the first list.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> First_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("first"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> Last_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("last"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

	}
	
	public class AroundMeLeaderboardResponse_EloLeaderboard : AroundMeLeaderboardResponse {
		
		public AroundMeLeaderboardResponse_EloLeaderboard(GSData data) : base(data){}
		/// <summary>
		/// Mirrors the LeaderboardDataResponse version, but sits on an AroundMeLeaderboardResponse
		/// base.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> Data_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("data"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> First_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("first"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

		public GSEnumerable<_LeaderboardEntry_EloLeaderboard> Last_EloLeaderboard{
			get {
				return new GSEnumerable<_LeaderboardEntry_EloLeaderboard>((List<object>)response.GetObjectList("last"), (data) => {
					return new _LeaderboardEntry_EloLeaderboard(data as GSData);
				});
			}
		}

	}

}
