/*
 * Offers to unlock an episode, showing how many stars the player still lacks and allowing an
 * unlock for 300 coins. The popup closes with false on close or escape and true on OK or a paid
 * unlock; with fewer than 300 coins, unlock opens StorePopup instead and this popup stays open.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class EpisodePurchasePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh requireStarCountText;

	private Episode episode;
	
	void Awake()
	{
		Director.InspectPublicField(this);
	}

	#region IHandlerBase 멤버

	public void DoDataExchange()
	{
	}

	#endregion

	#region IPopupWnd 멤버

	public void OnEnterPopup(object param)
	{
		Debugger.Assert(param is Episode, "EpisodePurchasePopupHandler.OnEnterPopup : Param is wrong.");

		this.episode = (Episode)param;
		SetRequireStarCount();
	}

	public void OnLeavePopup()
	{
	}

	#endregion

	private void SetRequireStarCount()
	{
		Debugger.Assert(this.episode != null, "EpisodePurchasePopupHandler.SetRequireStarCount : Param is wrong.");

		// Not clamped: needing 60 stars with 75 owned shows -15.
		int requireStarCount = episode.requireStarCount - DataContainer<Root>.Data.TotalStarCount;
		requireStarCountText.text = requireStarCount.ToString();
		requireStarCountText.Commit();
	}

	void OnEscape()
	{
        // Escape is ignored while the scene is blocked.
        if (Scene.IsBlocked)
            return;
		Scene.ClosePopup(false);
	}

	void OnClickClose(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup(false);
	}

	void OnClickOK(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup(true);
	}

	private void OnClickUnlock(tk2dUIItem item)
	{
		Debugger.Assert(this.episode != null, "EpisodePurchasePopupHandler.OnClickUnlock : Param is wrong.");

		BMSoundHelper.Play("button_click", false, 1f);

		if (Wallet.GetItemCount("coin") >= 300)
		{
			Wallet.Use("coin", 300, "episode_buy");
			episode.record.IsOpened = true;
			episode.SaveContext();

			Scene.ClosePopup(true);
		}
		else
		{
			Scene.ShowPopup("StorePopup", null);
		}
	}
}
