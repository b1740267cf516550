/*
 * Intro dialog that, once running, records the intro as seen and sends both its action button and
 * the hardware back button to one handler, which closes the dialog and opens a quest dialog.
 */
using UnityEngine;

public class HallOfHeroesIntroDialog : MonoBehaviour, IHardwareBackButtonHandler, IAutopoppable {
    public SVButtonCallDelegate ActionButton;
    public HallOfHeroesIntroDialog() {
    }
    public void Start() {
        if (!UnityEngine.Application.isPlaying)
            return;
        if (ActionButton != null)
            ActionButton.Clicked += new SVButtonCallDelegate.OnActivate(OnButtonClicked);
        // The flag is set on start, whether or not the button is pressed.
        HallOfHeroes.SetFlag("HOH", "INTRO", "SEEN", true);
    }

    private void OnButtonClicked(SVButtonCallDelegate dispatchingComponent) {
        SVUIManager.Instance.CloseDialog(gameObject, false);
        SVSingletonBehaviour<SVQuestManager>.Instance.ShowDialog("QST_RAFAEL_W01_P1Q1", null);
    }

    public void OnHardwareBackButtonPressed(ref BackButtonFlags flags) {
        flags.BackButtonEnabled = true;
        flags.CloseDialogInEngine = true;
        // Passing null works because the handler ignores its sender.
        OnButtonClicked(null);
    }

    public bool Show(string[] showParams) {
        // Accepts any parameters.
        return true;
    }

    public ProtoAutopop AutopopData { get; set; }
}
