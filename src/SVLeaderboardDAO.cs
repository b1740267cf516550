using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk;

/// <summary>
/// One leaderboard of the leaderboard service, in the player's tier: the player's score goes to
/// it with the player's extra data (name, level, picture), and the board, its size and the scores
/// of chosen players come back.
/// </summary>
public class SVLeaderboardDAO
{
	private readonly Func<string> _extra;

	public SVLeaderboardDAO(string leaderboardName, string tier, Func<string> extra)
	{
		LeaderboardName = leaderboardName;
		Tier = tier;
		_extra = extra;
	}

	public string LeaderboardName { get; private set; }

	public string Tier { get; private set; }

	/// <summary>
	/// How many players the board holds, as of the last board that came back.
	/// </summary>
	public long Cardinality { get; private set; }

	/// <summary>
	/// Sends the player's score; the service takes every score it is sent, so bypassTimeCheck
	/// changes nothing here.
	/// </summary>
	public void SetScore(long score, Action<bool> callback, bool bypassTimeCheck)
	{
		LeaderboardsV2Service.SetScore(LeaderboardName, Tier, SVGameManager.PlayerID.ToString(), score, _extra());
		callback(true);
	}

	/// <summary>
	/// The board, ranked; the rank percentiles of the reward tiers are the rows the game asks
	/// for, and the service here gives every row.
	/// </summary>
	public void GetScoreboardData(List<float> rankPercentiles, Action<bool, List<LeaderboardsV2Model.LeaderboardPlayerData>> callback)
	{
		List<LeaderboardsV2Model.LeaderboardPlayerData> board = LeaderboardsV2Service.GetScores(LeaderboardName, Tier);
		Cardinality = board.Count;
		callback(true, board);
	}

	public void GetScoresForPlayers(List<string> playerIds, Action<bool, List<LeaderboardsV2Model.LeaderboardPlayerData>> callback)
	{
		callback(true, LeaderboardsV2Service.GetScores(LeaderboardName, Tier).Where(p => playerIds.Contains(p.PlayerId)).ToList());
	}
}
