/*
 * Checks dialogs and the back key: about dialogs registered for market buys and for placements,
 * the dialog queue, the MDS dialog, generic messages, the tutorial's forced flow and the leave
 * prompt. Dialogs are found by their instantiated names, which end in (Clone). Back presses Escape
 * and runs two frames so the key is handled and the close completes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    private static SVUIManager UI
    {
        get { return SVUIManager.Instance; }
    }

    private static string[] OpenDialogNames()
    {
        return UI.GetOpenDialogs().Select(d => d.gameObject.name).ToArray();
    }

    private static void Back()
    {
        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void AboutDialogOpensOnTheItemsMarketBuyAndOnItsPlacement()
    {
        var run = new GameRun().Start();
        AboutDialogManager.Instance.RegisterForMarketBuyComplete("potion", "AboutItemDialog");
        AboutDialogManager.Instance.RegisterForPlacementDone("banner", "AboutItemDialog");

        // A buy of an item with no registration opens nothing.
        SVGameNotifications.RaiseMarketBuyComplete("gem", null, "market");
        Assert.Empty(OpenDialogNames());
        SVGameNotifications.RaiseMarketBuyComplete("potion", null, "market");
        Assert.Equal(new[] { "AboutItemDialog(Clone)" }, OpenDialogNames());
        Assert.Equal("About this item", UI.GetOpenDialogs().Single().GetComponentInChildren<UILabel>().text);

        var banner = new GameObject("banner");
        banner.AddComponent<SVDataScript>().ProtoInstanceName = "banner";
        EntityPlacementController.Instance.SelectedEntity = banner;
        // With false no dialog is added. With true the registered dialog opens on top of the one
        // already open.
        EntityPlacementController.Instance.PlacementDone(false);
        Assert.Single(OpenDialogNames());
        EntityPlacementController.Instance.SelectedEntity = banner;
        EntityPlacementController.Instance.PlacementDone(true);
        Assert.Equal(2, OpenDialogNames().Length);
        run.Quit();
    }

    [Fact]
    public void ShowOnceAboutDialogOpensOnceAndStaysShownAfterARestart()
    {
        var run = new GameRun().Start();
        // The third argument, true, makes the dialog show once. The second buy opens nothing, and
        // the shown state outlives a restart.
        AboutDialogManager.Instance.RegisterForMarketBuyComplete("potion", "AboutItemDialog", true);
        SVGameNotifications.RaiseMarketBuyComplete("potion", null, "market");
        SVGameNotifications.RaiseMarketBuyComplete("potion", null, "market");
        Assert.Single(OpenDialogNames());
        run.Quit();

        run.Start();
        AboutDialogManager.Instance.RegisterForMarketBuyComplete("potion", "AboutItemDialog", true);
        SVGameNotifications.RaiseMarketBuyComplete("potion", null, "market");
        Assert.Empty(OpenDialogNames());
        run.Quit();
    }

    [Fact]
    public void QueuedScreensOpenOneAtATime()
    {
        var run = new GameRun().Start();
        var opened = new List<SVDialog>();
        SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName("AboutItemDialog", opened.Add);
        SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName("MDSDialog", opened.Add);
        // Only the first queued dialog opens. The second waits until the first is closed and then
        // opens within one frame.
        EngineLoop.RunFrames(3);
        Assert.Equal(new[] { "AboutItemDialog(Clone)" }, OpenDialogNames());
        Assert.True(SVSingletonBehaviour<DialogManager>.Instance.AnyQueuedDialogs());
        UI.CloseDialog(opened[0].gameObject);
        EngineLoop.RunFrames(1);
        Assert.Equal(new[] { "MDSDialog(Clone)" }, OpenDialogNames());
        Assert.False(SVSingletonBehaviour<DialogManager>.Instance.AnyQueuedDialogs());
        run.Quit();
    }

    [Fact]
    public void MDSDialogShowsItsItemsCallsBackAndCloses()
    {
        var run = new GameRun().Start();
        var answers = new List<bool>();
        MDSDialog dialog = UI.OpenCustomDialog<MDSDialog>();
        dialog.Setup(new Dictionary<string, object> { { "coin", 120 }, { "gem", 3 } }, answers.Add);
        // Three item labels are shown. The third is 0 because the dictionary has no entry for it.
        Assert.Equal(new[] { "120", "3", "0" }, dialog.ItemLabels.Select(l => l.text));

        // Uses SendMessage OnClick, as a click would. RequireReceiver fails if nothing handles the
        // message.
        dialog.YesButton.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        Assert.Equal(new[] { true }, answers);
        Assert.False(UI.AnyOpenDialogs());

        dialog = UI.OpenCustomDialog<MDSDialog>();
        dialog.Setup(null, answers.Add);
        // A null item dictionary shows all three labels as 0.
        Assert.Equal(new[] { "0", "0", "0" }, dialog.ItemLabels.Select(l => l.text));
        dialog.NoButton.Activate();
        Assert.Equal(new[] { true, false }, answers);
        Assert.False(UI.AnyOpenDialogs());
        run.Quit();
    }

    [Fact]
    public void BackButtonClosesTheTopScreenThenAsksToLeave()
    {
        var run = new GameRun().Start();
        UI.OpenCustomDialog<MDSDialog>();
        UI.OpenDialogByName("AboutItemDialog");
        Back();
        Assert.Equal(new[] { "MDSDialog(Clone)" }, OpenDialogNames());
        Back();
        Assert.Empty(OpenDialogNames());

        // With nothing open, back brings up the leave prompt, whose third button is hidden.
        Back();
        var confirm = UI.GetOpenDialogs().Single().GetComponent<SVGenericMultifunctionDialog>();
        Assert.Equal(("Leave the game?", "Leave", "Stay"), (confirm.TitleLabel.text, confirm.ButtonLabels[0].text, confirm.ButtonLabels[1].text));
        Assert.False(confirm.Buttons[2].gameObject.activeSelf);
        // Back on the prompt closes it without leaving, so nothing about the home screen is
        // logged.
        Back();
        Assert.Empty(OpenDialogNames());
        Assert.True(run.IndexOf("return to the home screen") < 0);

        Back();
        // Only the Leave button logs the return to the home screen.
        UI.GetOpenDialogs().Single().GetComponent<SVGenericMultifunctionDialog>().Buttons[0].Activate();
        Assert.True(run.IndexOf("return to the home screen") >= 0);
        EngineLoop.RunFrames(1);
        Assert.Empty(OpenDialogNames());
        run.Quit();
    }

    [Fact]
    public void AMessageCallsItsButtonThenItsCloseAndTheBackButtonOnlyCloses()
    {
        var run = new GameRun().Start();
        var calls = new List<string>();
        SVGenericMultifunctionDialog message = SVGenericDialog.OpenLocalized("ExitGameConfirmationTitle", "ExitGameConfirmationBody", "OK", () => calls.Add("button"), () => calls.Add("close"));
        Assert.Equal(("Leave the game?", "OK"), (message.TitleLabel.text, message.ButtonLabels[0].text));
        message.Buttons[0].Activate();
        // The button's callback runs first and the close callback second.
        Assert.Equal(new[] { "button", "close" }, calls);

        SVGenericDialog.Open("Error", "It failed", "OK", () => calls.Add("button"), null);
        // Back closes the message without calling its button, so calls stays at 2.
        Back();
        Assert.Empty(OpenDialogNames());
        Assert.Equal(2, calls.Count);
        run.Quit();
    }

    [Fact]
    public void BackButtonDoesNothingOverAScreenOfTheTutorialsForcedFlow()
    {
        var run = new GameRun().Start();
        UI.OpenCustomDialog<MDSDialog>();
        // While the forced quest flow state is on top, back is ignored. Popping that state lets
        // back work again.
        SVSingletonBehaviour<SVGameStateManager>.Instance.PushGameState(SVGlobals.GetManager<ForcedQuestFlowState>());
        Back();
        Assert.Single(OpenDialogNames());
        SVSingletonBehaviour<SVGameStateManager>.Instance.PopGameState();
        Back();
        Assert.Empty(OpenDialogNames());
        run.Quit();
    }

    [Fact]
    public void RewardPanelShowsTheLootTablesPotentialRewards()
    {
        var run = new GameRun().Start();
        var panel = (GameObject)Object.Instantiate(Resources.Load<GameObject>("UI/RewardPanel"));
        var popup = panel.GetComponent<RewardPanelPopup>();
        popup.Item = ItemManager.Instance.GetItem("chest");
        // A release (false) shows no tooltip. A press (true) lists the chest's potential loot.
        panel.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
        Assert.Null(panel.GetComponentInChildren<SVTooltip>());
        panel.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
        Assert.Equal("Possible rewards:\n10 Coins\n2 Gems\n1 Potion", panel.GetComponentInChildren<SVTooltip>().Label.text);

        popup.Item = ItemManager.Instance.GetItem("wood");
        panel.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
        // An item with no loot table shows a hint about finishing a task instead.
        Assert.Contains("Finish this to get a reward.", panel.GetComponentsInChildren<SVTooltip>().Select(t => t.Label.text));
        run.Quit();
    }
}
