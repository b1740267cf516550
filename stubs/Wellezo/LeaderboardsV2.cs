// Stand-in for the vendor's leaderboard service: leaderboards.json of the service folder keeps,
// per leaderboard and tier ("<leaderboard>/<tier>"), each player's score and extra data
// ({"<player>": {"score": 120, "extra": "..."}}); players are ranked by score, highest first,
// rank 0 at the top.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk
{
    public static class LeaderboardsV2Model
    {
        public class LeaderboardPlayerData
        {
            public string PlayerId { get; internal set; }

            public long Score { get; internal set; }

            public long Rank { get; internal set; }

            public string Extra { get; internal set; }
        }
    }

    public static class LeaderboardsV2Service
    {
        private const string FileName = "leaderboards.json";

        public static void SetScore(string leaderboard, string tier, string playerId, long score, string extra)
        {
            Dictionary<string, object> state = ServiceFolder.ReadObject(FileName);
            Dictionary<string, object> board = state.GetDictionary(leaderboard + "/" + tier) ?? new Dictionary<string, object>();
            board[playerId] = new Dictionary<string, object> { { "score", score }, { "extra", extra } };
            state[leaderboard + "/" + tier] = board;
            ServiceFolder.WriteObject(FileName, state);
        }

        // Every player of the board, ranked.
        public static List<LeaderboardsV2Model.LeaderboardPlayerData> GetScores(string leaderboard, string tier)
        {
            Dictionary<string, object> board = ServiceFolder.ReadObject(FileName).GetDictionary(leaderboard + "/" + tier) ?? new Dictionary<string, object>();
            List<LeaderboardsV2Model.LeaderboardPlayerData> ranked = board
                .Select(p => new LeaderboardsV2Model.LeaderboardPlayerData
                {
                    PlayerId = p.Key,
                    Score = (p.Value as Dictionary<string, object>).GetOrDefault("score", 0L),
                    Extra = (p.Value as Dictionary<string, object>).GetOrDefault<string>("extra", null),
                })
                .OrderByDescending(p => p.Score).ThenBy(p => p.PlayerId, StringComparer.Ordinal).ToList();
            for (int i = 0; i < ranked.Count; i++)
                ranked[i].Rank = i;
            return ranked;
        }
    }
}
