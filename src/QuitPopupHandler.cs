/*
 * Confirms quitting. Close and escape return RESUME. In PlayScene, quit returns QUIT to the
 * caller; in any other scene it calls NativeInterface.ApplicationQuit without closing the popup.
 */
using UnityEngine;

using PriveLio;

public class QuitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	
	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param) {
	}

	public void OnLeavePopup() {
	}
	#endregion
	
	void OnClickClose(tk2dUIItem item) {
        BMSoundHelper.Play("button_click");
        Scene.ClosePopup(QUIT_RESULT.RESUME);
    }

    void OnClickQuit() {
        BMSoundHelper.Play("button_click");
        // Inside PlayScene the caller handles QUIT, so the app itself exits only from other
        // scenes.
        if (Scene.CurrentSceneName() == "PlayScene") {
            Scene.ClosePopup(QUIT_RESULT.QUIT);
        }
        else {
            NativeInterface.ApplicationQuit();
        }
    }

    void OnEscape() {
        Scene.ClosePopup(QUIT_RESULT.RESUME);  //뒤로가기 버튼누르면 꺼짐
    }

}
