/*
 * Checks saving. The fake account gives player id 42, so the managers write userblob-42.json under
 * the run's data path on quit and read it back on start. Tests seed that file to stand for an
 * earlier session, a clock turned back, a damaged blob or an entry that can't be read. They then
 * check how each manager restores.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    private const string Account = "{\"playerId\": 42}";

    private static string SavePath(GameRun run)
    {
        return Path.Combine(run.DataPath, "server", "userblob-42.json");
    }

    [Fact]
    public void WhatTheManagersKeepComesBackAtTheNextStart()
    {
        // The day-night experiment is switched on so that the particle setting is kept.
        var run = new GameRun().Service("account.json", Account).Service("experiments.json", "{\"castlem_daynight_onoff\": 1}").Start();
        GameInventoryManager.Instance.SetFlag("tutorial_done", 3);
        SVGameNotifications.RaiseCheatDetected(CheatManager.CheatTypes.TimeAdvance);
        A2UManager.Instance.SetRewardClaimed();
        SVParticleEffectManager.Instance.SetDayNightParticleEnabled(true);
        run.Quit();

        run.Start();
        Assert.Equal(3, GameInventoryManager.Instance.GetFlag("tutorial_done"));
        Assert.True(CheatManager.Instance.IsCheater);
        // The restart follows at once, so the time since the claim is 0 to 5 s.
        Assert.InRange((long)A2UManager.timeElapsedSinceLastRewardClaim(null), 0, 5);
        Assert.True(SVParticleEffectManager.Instance.GetDayNightParticleEnabled());
        // Two sessions today: the first start and this one.
        Assert.Equal(2, SessionManager.Instance.SessionCountToday());
        Assert.Equal(0, SessionManager.Instance.GetNumberOfDaysLapsed());
        run.Quit();
    }

    [Fact]
    public void AClockTurnedBackMoreThanThreeHoursIsCountedAsACheat()
    {
        // The saved last timestamp is 4 hours ahead of now, so the clock looks turned back by more
        // than three hours.
        long later = SVTime.CurrentUnix() + 4 * 3600;
        var run = new GameRun().Service("account.json", Account)
            .Service("userblob-42.json", "{\"CheatManager\": {\"lastRecordedTimestamp\": " + later + "}}")
            .Start();
        Assert.False(CheatManager.Instance.IsCheater);
        // The player is not flagged at start. 61 seconds of frames, divided by the frame length,
        // give the check time to run.
        EngineLoop.RunFrames((int)(61 / EngineLoop.FrameSeconds));
        Assert.True(CheatManager.Instance.IsCheater);
        Assert.True(new ProtoExpression { expression = "IsCheater('TimeAdvance')" }.EvaluateOrDefault(false));
        run.Quit();
    }

    [Fact]
    public void DayNightParticlesStayOffOutsideTheExperiment()
    {
        var run = new GameRun().Service("account.json", Account).Start();
        SVParticleEffectManager.Instance.SetDayNightParticleEnabled(true);
        run.Quit();
        run.Start();
        // Without the experiment service, the enabled setting doesn't come back after the restart.
        Assert.False(SVParticleEffectManager.Instance.GetDayNightParticleEnabled());
        run.Quit();
    }

    [Fact]
    public void DamagedSaveStartsANewPlayer()
    {
        // The blob stops in the middle of an array, so it can't be parsed.
        var run = new GameRun().Service("account.json", Account).Service("userblob-42.json", "{\"SessionManager\": [1, 2");
        run.Start();
        // run.IndexOf searches the run's log for the message.
        Assert.True(run.IndexOf("starting a new game") >= 0);
        Assert.Equal(1, SessionManager.Instance.SessionCountToday());
        Assert.Equal(0, GameInventoryManager.Instance.GetFlag("tutorial_done"));
        run.Quit();
        // On quit, a newly written save with a SessionManager entry replaces the damaged one.
        Assert.Contains("\"SessionManager\"", File.ReadAllText(SavePath(run)));
    }

    [Fact]
    public void ASessionOfYesterdayMakesOneDayLapsed()
    {
        // The session lies 86400 + 60 s before now, more than a full day back.
        long yesterday = SVTime.CurrentUnix() - 86400 - 60;
        var run = new GameRun().Service("account.json", Account)
            .Service("userblob-42.json", "{\"SessionManager\": {\"ses\": [{\"pl\": \"ios\", \"ts\": " + yesterday + ", \"tse\": " + yesterday + "}]}}")
            .Start();
        Assert.Equal(1, SessionManager.Instance.GetNumberOfDaysLapsed());
        Assert.Equal(1, SessionManager.Instance.SessionCountToday());
        // Today's one session is the current start. The seeded iOS session isn't from today, so
        // the iOS count is 0.
        Assert.Equal(0, SessionManager.Instance.SessionCountToday(SessionManager.PLATFORM_IOS));
        run.Quit();
    }

    [Fact]
    public void AComponentThatCannotRestoreIsLoggedAndTheOthersRestore()
    {
        // An empty A2UManager entry fails to restore. The failure is logged and the inventory
        // flags still come back.
        var run = new GameRun().Service("account.json", Account)
            .Service("userblob-42.json", "{\"A2UManager\": {}, \"GameInventoryManager\": {\"flags\": {\"seen\": 1}}}")
            .Start();
        Assert.True(run.IndexOf("Could not restore A2UManager") >= 0);
        Assert.Equal(1, GameInventoryManager.Instance.GetFlag("seen"));
        run.Quit();
    }
}
