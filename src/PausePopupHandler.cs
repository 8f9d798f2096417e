/*
 * Pause menu that shows and edits the global sound settings and returns a PAUSE_RESULT for resume,
 * restart or quit. Opening syncs both toggles from BMSoundHelper, and each toggle writes its new
 * state back at once, not on close. Help opens the how-to-play popup without closing this one.
 */
using UnityEngine;
using PriveLio;

public class PausePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public tk2dUIToggleButton sfx;
    public tk2dUIToggleButton bgm;

	void Awake() {
		Director.InspectPublicField(this);
	}

	#region IHandlerBase Implementations
	public void DoDataExchange() {
	}
	#endregion

	#region IPopupWnd Implementations
	public void OnEnterPopup(object param) {
        sfx.IsOn = BMSoundHelper.EnableSFX;
        bgm.IsOn = BMSoundHelper.EnableBGM;
        BMSoundHelper.Play("popup");
	}

	public void OnLeavePopup() {
        BMSoundHelper.Play("popdown");
	}
	#endregion

	#region Click Event Handler
	/// <summary>
	/// Escape acts the same as the resume button.
	/// </summary>
	void OnEscape() {
		Scene.ClosePopup(PAUSE_RESULT.RESUME);
	}

	void OnClickResume(tk2dUIItem item) {
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(PAUSE_RESULT.RESUME);
    }

    void OnClickRestart(tk2dUIItem item) {
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(PAUSE_RESULT.RESTART);
    }

    void OnClickHelp(tk2dUIItem item) {
        BMSoundHelper.Play("button_click");
        Scene.ShowPopup("HowToPlayPopup");
    }

    void OnClickQuit(tk2dUIItem item) {
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(PAUSE_RESULT.QUIT);
    }

    void OnToggleSFX(tk2dUIToggleButton toggleButton) {
        BMSoundHelper.EnableSFX = toggleButton.IsOn;
        BMSoundHelper.Play("button_click");
    }

    void OnToggleBGM(tk2dUIToggleButton toggleButton) {
        BMSoundHelper.Play("button_click");
        BMSoundHelper.EnableBGM = toggleButton.IsOn;
        if (BMSoundHelper.EnableBGM) {
            // Turning music back on always starts "play_bgm", whichever track was playing before.
            BMSoundHelper.PlayBGM("play_bgm", 0, true);
        }
    }
    #endregion
}
