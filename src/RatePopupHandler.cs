/*
 * Rating prompt. Rate sets the saved Rated flag, saves game data, opens the store through
 * UncleBill and closes. No only closes. Each button has its own flag, reset on every open, so
 * repeated taps act only once per opening.
 */
using UnityEngine;
using PriveLio;

public class RatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	#region IHandlerBase Implementations
    private bool isClickClose;
    private bool isClickRate;

	void Awake()
	{
		Director.InspectPublicField(this);
	}
	
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
        isClickClose = false;
        isClickRate = false;

        BMSoundHelper.Play("popup");
	}

	public void OnLeavePopup()
	{
        BMSoundHelper.Play("popdown");
	}
	#endregion
	
	#region Click Event Handler
	void OnEscape()
	{
        Scene.ClosePopup(null);
    }
	
	void OnClickRate(tk2dUIItem item)
	{
        if (isClickRate) {
            return;
        }
        isClickRate = true;

        // The flag is written and saved before the store is opened.
        DataContainer<Data.Root>.Data.gameData.record.Rated = true;        
        DataContainer<Data.Root>.Data.gameData.SaveContext();

        PriveLio.Store.UncleBill.OpenStore(null, true);
        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(null);
	}
	
	void OnClickNO(tk2dUIItem item)
	{
        if (isClickClose) {
            return;
        }
        isClickClose = true;

        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(null);
	}
	#endregion
}
