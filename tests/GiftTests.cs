/*
 * Tests friend gifting against a social network fed from the social.json service. App requests
 * turn into inbox gifts, the inbox dialog lists and accepts them, and sending is limited by a
 * per-friend cooldown. GiftingPlayer saves a player at the gifting level and returns the quit run,
 * so each test restarts it with its own service files. The tests also read and edit the
 * server-side user blob files the run writes, to check what was sent and that an expired gift is
 * dropped on load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class GiftTests
{
    // The social network's stand-in: the player, three friends (two play the game) and two of
    // their app requests, each a gift of a potion.
    private const string Social = @"{
        ""me"": { ""id"": ""fb_me"", ""name"": ""Me"" },
        ""friends"": [
            { ""id"": ""fb_ann"", ""name"": ""Ann"", ""playerId"": ""1001"", ""appUser"": true, ""level"": 3 },
            { ""id"": ""fb_bob"", ""name"": ""Bob"", ""playerId"": ""1002"", ""appUser"": true, ""level"": 3 },
            { ""id"": ""fb_cid"", ""name"": ""Cid"", ""apps"": [""Farmville""] } ],
        ""apprequests"": [
            { ""id"": ""r1"", ""from"": { ""id"": ""1001"" }, ""created_time"": ""2026-12-01T10:00:00+0000"", ""data"": ""{\""type\"":\""gift\"",\""item\"":\""potion\"",\""count\"":\""1\""}"" },
            { ""id"": ""r2"", ""from"": { ""id"": ""1002"" }, ""created_time"": ""2026-12-01T11:00:00+0000"", ""data"": ""{\""type\"":\""gift\"",\""item\"":\""potion\"",\""count\"":\""1\""}"" } ]
    }";

    private static GiftInboxManager Inbox
    {
        // This is the running game's single GiftInboxManager, so it is only meaningful while a run
        // is started.
        get { return SVSingletonBehaviour<GiftInboxManager>.Instance; }
    }

    // A player at the level where gifts open up.
    internal static GameRun GiftingPlayer()
    {
        var run = new GameRun().Start();
        // 100 experience raises the player's level, and quitting saves it for the next start.
        SVInventoryManager.Instance.Credit(SVLevelManager.ExperienceCurrency, 100, "test");
        run.Quit();
        return run;
    }

    [Fact]
    public void FriendsRequestsBecomeGiftsThatTheInboxListsAndAccepts()
    {
        var run = GiftingPlayer().Service("social.json", Social).Start();
        // The requests are consumed on load: none remain, and each became one potion gift.
        Assert.Empty(Wellezo.Zdk.SocialNetwork.AppRequests);
        Assert.Equal(2, Inbox.CountGifts("potion"));
        Assert.True(new ProtoExpression { expression = "hasReceivedAnyGifts()" }.EvaluateOrDefault(false));

        GiftInboxDialog dialog = GiftInboxDialog.Open(GiftInboxDialog.GiftInboxMode.Inbox);
        EngineLoop.RunFrames(1);
        FriendCell[] cells = dialog.itemGrid.gameObject.GetComponentsInChildren<FriendCell>();
        Assert.Equal(new[] { "Ann", "Bob" }, cells.Select(c => c.NameLabel.text));
        Assert.Equal("2 Potion from your friends", dialog.lblinboxTop.text);

        // Accepting one gift marks its cell, adds 1 potion to the inventory and leaves 1 gift in
        // the inbox.
        cells[0].AcceptButton.GetComponent<SVButtonCallDelegate>().Activate();
        Assert.True(cells[0].AcceptedState.activeSelf);
        Assert.Equal((1, 1), (Count("potion"), Inbox.CountGifts("potion")));
        // Accepting thanks the sender with the same gift.
        Assert.Contains("potion", Wellezo.Zdk.UserBlobService.ReadAppended("gift_inbox", "1001", false));
        run.Quit();

        run.Start();
        Assert.Equal(1, Inbox.CountGifts("potion"));
        dialog = GiftInboxDialog.Open(GiftInboxDialog.GiftInboxMode.Inbox);
        EngineLoop.RunFrames(1);
        // Accept all takes the last gift, giving 1 + 1 = 2 potions and an empty inbox.
        dialog.acceptAllButton.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        Assert.Equal((2, 0), (Count("potion"), Inbox.CountGifts()));
        run.Quit();
    }

    [Fact]
    public void AGiftIsSentToAFriendOnceInItsCooldownAndAnExpiredGiftIsDropped()
    {
        var run = GiftingPlayer().Service("social.json", Social).Start();
        GiftInboxDialog dialog = GiftInboxDialog.Open(GiftInboxDialog.GiftInboxTab.SpeedUp);
        EngineLoop.RunFrames(1);
        // Only the two friends who play the game are listed.
        Assert.Equal(new[] { "Ann", "Bob" }, dialog.itemGrid.gameObject.GetComponentsInChildren<FriendCell>().Select(c => c.NameLabel.text));
        // Sending gives the speed-up gift. The friend with player id 1002 receives it in their
        // blob, and a second send to them is refused within the cooldown.
        dialog.sendButton.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        Assert.Contains("Boost_POI_Speedup", Wellezo.Zdk.UserBlobService.ReadAppended("gift_inbox", "1002", false));
        Assert.False(Inbox.CanSendGift("Boost_POI_Speedup", "1002"));
        Assert.Empty(dialog.itemGrid.gameObject.GetComponentsInChildren<FriendCell>());
        Assert.Equal("You have sent gifts to all your friends today.", dialog.lblGeneral.text);

        // A friend who joins the game shows once the friends are fetched again.
        run.Service("social.json", Social.Substring(0, Social.IndexOf(",\n        \"apprequests\"")).Replace("\"friends\": [",
            "\"friends\": [ { \"id\": \"fb_dee\", \"name\": \"Dee\", \"playerId\": \"1004\", \"appUser\": true, \"level\": 3 },") + "}");
        bool? failed = null;
        // failed.Value would throw if this callback had not run, so the assert proves the fetch
        // reported before the call returned.
        System.Action<bool, int, string> fetched = (error, code, message) => failed = error;
        SVEngineNotifications.FriendsDataUpdated += fetched;
        SocialManager.Instance.GetFBFriends();
        SVEngineNotifications.FriendsDataUpdated -= fetched;
        Assert.False(failed.Value);
        // After 70 frames the list has refreshed and shows only the new friend, since the others
        // are still on cooldown.
        EngineLoop.RunFrames(70);
        Assert.Equal(new[] { "Dee" }, dialog.itemGrid.gameObject.GetComponentsInChildren<FriendCell>().Select(c => c.NameLabel.text));
        run.Quit();

        // A gift past its expiry leaves the inbox when the game loads.
        string save = Directory.GetFiles(Path.Combine(run.DataPath, "server"), "userblob-*").Single();
        var blob = (Dictionary<string, object>)Wellezo.Zdk.ZMiniJSON.Json.Deserialize(File.ReadAllText(save));
        var senders = (Dictionary<string, object>)((Dictionary<string, object>)blob["GiftInboxManager"])["gift_senders"];
        ((Dictionary<string, object>)senders["0"])["expires"] = 1L;
        File.WriteAllText(save, Wellezo.Zdk.ZMiniJSON.Json.Serialize(blob));
        run.Start();
        // One of the two potion gifts is left, and the cooldown from the earlier send still holds.
        Assert.Equal(1, Inbox.CountGifts("potion"));
        Assert.False(Inbox.CanSendGift("Boost_POI_Speedup", "1002"));
        run.Quit();
    }
}
