/*
 * Starts the game through GameRun and checks its log and scene. The initializers must run in
 * order, and the art swap component must be shared with the game manager. The holiday timestamp
 * override must shift only the overridden clock, and only when both the experiment and a numeric
 * override are present.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartRunsTheInitializersInTheirOrder()
    {
        var run = new GameRun().Start();
        int auth = run.IndexOf("Startup: running SVWellezoAuthInitializer");
        int experiments = run.IndexOf("Startup: ExperimentManager finished");
        int game = run.IndexOf("Startup: running SVGameManager");
        // Authentication must log before the experiment manager finishes, and that must log before
        // the game manager runs; on failure the message dumps the whole log.
        Assert.True(auth >= 0 && auth < experiments && experiments < game, string.Join("\n", run.Log));
        Assert.True(run.IndexOf("Startup: SVGameManager finished") > game);
        Assert.True(run.IndexOf("FacebookAuth: event fb_mobile_complete_registration") > auth);
        Assert.NotNull(GameObject.Find("CastleMobileStartup").GetComponent<GameArtSwap>());
        Assert.Same(SVSingletonBehaviour<SVGameManager>.Instance.ArtSwap, GameObject.Find("CastleMobileStartup").GetComponent<GameArtSwap>());
        run.Quit();
    }

    [Fact]
    public void HolidayTimestampOverrideShiftsTheOverriddenClock()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = new GameRun()
            .Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2}")
            .Service("zrt.json", "{\"TimestampOverride\": \"5000\"}")
            .Start();
        // With variant 2 and an override of 5000, the overridden clock starts at 5000. The
        // 10-second upper bound leaves room for time passing during the start, while the real
        // clock stays within a second of UTC.
        Assert.InRange(SVTime.OverriddenCurrentUnix(), 5000, 5010);
        Assert.InRange(SVTime.CurrentUnix() - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
        run.Quit();
    }

    [Fact]
    public void OverrideAtAnotherVariantOrNotANumberLeavesTheClockAndTheStartGoesOn()
    {
        SVTime.OverrideTimestampDelta = 0;
        var run = new GameRun()
            .Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2}")
            .Service("zrt.json", "{\"TimestampOverride\": \"soon\"}")
            .Start();
        Assert.Equal(0, SVTime.OverrideTimestampDelta);
        Assert.True(run.IndexOf("Startup: SVGameManager finished") >= 0);
        run.Quit();

        // Each of the two settings on its own leaves the delta at 0.
        new GameRun().Service("zrt.json", "{\"TimestampOverride\": \"5000\"}").Start().Quit();
        Assert.Equal(0, SVTime.OverrideTimestampDelta);
        new GameRun().Service("experiments.json", "{\"castlem_override_holiday_timestamps\": 2}").Start().Quit();
        Assert.Equal(0, SVTime.OverrideTimestampDelta);
    }
}
