/*
 * Checks the leaderboard from start to end. Each test edits the shipped prototype database so that
 * one leaderboard's window sits around the current time. It then starts a run with the leaderboard
 * switched on through a service file and checks whether the board is active, the score, the rank
 * and the end-of-season reward. Scores are kept in a server file under the run's data path, so a
 * later start of the same run sees what an earlier one wrote. Each run is quit before it is
 * started again.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// Server file that holds the scoreboards. The first test seeds it with other players' scores
    /// and reads it back to see what the client wrote.
    /// </summary>
    private const string Board = "leaderboards.json";

    private static LeaderboardManager Leaderboards
    {
        get { return SVSingletonBehaviour<LeaderboardManager>.Instance; }
    }

    // The shipped data, with its leaderboard running from startsAgo seconds ago for 1000 seconds.
    private static GameRun StartWithLeaderboard(GameRun run, long startsAgo)
    {
        ProtoDatabase db = DataTests.Shipped();
        var leaderboard = (ProtoLeaderboard)db.datas["lb_wood_2026_12"];
        // The duration is 1000. A startsAgo of 100 leaves the board running with 900 s left. A
        // startsAgo of 2000 puts its end 1000 s in the past, so this one helper builds either an
        // active season or an ended one.
        leaderboard.leaderboardStartTimeStamp = SVTime.CurrentUnix() - startsAgo;
        leaderboard.leaderboardDuration = 1000;
        return DataTests.StartWithData(db, run.Service("zrt.json", "{\"LeaderboardEnabled\": true}"));
    }

    private static bool Active()
    {
        // Asks the expression evaluator whether the board is live, the same way game content asks,
        // with false as the default.
        return new ProtoExpression { expression = "IsLeaderboardActive('lb_wood_2026_12')" }.EvaluateOrDefault(false);
    }

    [Fact]
    public void TheScoreRisesWithTheResourceItCountsAndTheRanksTierIsRewardedOnce()
    {
        // Two other players are seeded with 50 and 5 points. GiftingPlayer is used here, unlike
        // the plain GameRun in the last test, which stays below the level gate.
        GameRun run = GiftTests.GiftingPlayer().Service(Board, "{\"5x6---lb_wood_2026_12/1-1\": {\"2001\": {\"score\": 50}, \"2002\": {\"score\": 5}}}")
            .Service("social.json", "{\"me\": {\"id\": \"fb_me\", \"name\": \"Me Too\"}}");
        StartWithLeaderboard(run, 100);
        Assert.True(Active());
        // Starting during a live season opens exactly one leaderboard message-of-the-day dialog.
        // Single fails if there are none or several.
        LeaderboardMOTD motd = SVUIManager.Instance.GetOpenDialogs().Select(d => d.GetComponent<LeaderboardMOTD>()).Single(m => m != null);
        Assert.Equal("Gather wood this month to climb the leaderboard!", motd.TextLabel.text);
        SVInventoryManager.Instance.Credit("wood", 30, "test");
        // Crediting 30 wood gives a score of 30: one point per unit of the counted resource.
        Assert.Equal(30, Leaderboards.CurrentScore);
        Assert.Contains("\"score\":30", File.ReadAllText(Path.Combine(run.DataPath, "server", Board)));
        // The score shows the player's name and picture on the social network.
        Assert.Contains("fb_me/picture", File.ReadAllText(Path.Combine(run.DataPath, "server", Board)));
        // CurrentRank counts from zero. With 50, 30 and 5 points the player is second, rank 1, and
        // the reward below depends on that standing.
        Assert.Equal(3, Leaderboards.CurrentScoreboard.Count);
        Assert.Equal(1, Leaderboards.CurrentRank);
        run.Quit();

        // Over, the second of three gets the second tier's reward, once.
        StartWithLeaderboard(run, 2000);
        // Restarted with the window ended 1000 s ago, the board is no longer active but still owes
        // the reward for the final rank.
        Assert.False(Active());
        Assert.Equal(LeaderboardManager.State.HasRewardsToShow, Leaderboards.CurrentState);
        Leaderboards.RewardPlayerAndFinishLeaderboard();
        // Two gems is the second tier's reward.
        Assert.Equal(2, GameInventoryManager.Instance.GetCount("currency", "gem"));
        run.Quit();

        // A third start finds the reward already given. The state is Over and the gem count is
        // still 2, so the reward can't be collected twice.
        StartWithLeaderboard(run, 2000);
        Assert.Equal(LeaderboardManager.State.Over, Leaderboards.CurrentState);
        Assert.Equal(2, GameInventoryManager.Instance.GetCount("currency", "gem"));
        run.Quit();
    }

    [Fact]
    public void TheNextSeasonWithoutAScoreCapKeepsNoneOfThePreviousOnes()
    {
        GameRun run = GiftTests.GiftingPlayer();
        StartWithLeaderboard(run, 100);
        run.Quit();
        // The season played has ended with a cap of 10 points; the next runs uncapped.
        ProtoDatabase db = DataTests.Shipped();
        var played = (ProtoLeaderboard)db.datas["lb_wood_2026_12"];
        played.leaderboardStartTimeStamp = SVTime.CurrentUnix() - 2000;
        played.leaderboardDuration = 1000;
        played.leaderboardMaxPoints = 10;
        // The new season reuses the old one's tasks and rewards, so it counts the same wood. It
        // sets no leaderboardMaxPoints.
        db.datas["lb_wood_2027_01"] = new ProtoLeaderboard { leaderboardStartTimeStamp = SVTime.CurrentUnix() - 100, leaderboardDuration = 1000,
            leaderboardTasks = played.leaderboardTasks, leaderboardRewards = played.leaderboardRewards };
        DataTests.StartWithData(db, run);
        Leaderboards.RewardPlayerAndFinishLeaderboard();
        Assert.True(new ProtoExpression { expression = "IsLeaderboardActive('lb_wood_2027_01')" }.EvaluateOrDefault(false));
        SVInventoryManager.Instance.Credit("wood", 30, "test");
        // 30 points pass uncapped and the player is not flagged as a cheater, so the old season's
        // cap of 10 is not applied to the new one.
        Assert.Equal(30, Leaderboards.CurrentScore);
        Assert.False(CheatManager.Instance.IsCheater);
        run.Quit();
    }

    [Fact]
    public void BelowTheLevelGateNoLeaderboardIsActive()
    {
        // A plain GameRun is below the level gate, so the board is inactive and crediting wood
        // scores nothing.
        var run = StartWithLeaderboard(new GameRun(), 100);
        Assert.False(Active());
        SVInventoryManager.Instance.Credit("wood", 30, "test");
        Assert.Equal(0, Leaderboards.CurrentScore);
        run.Quit();
    }
}
