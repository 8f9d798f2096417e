/*
 * Pays an episode's clear reward when the popup opens: its rewardCoin coins go to Wallet and are
 * saved, then the episode record is flagged GainedReward and saved through SaveContext.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class EpisodeClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh description;
	public tk2dTextMesh rewardCoin;
	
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
		// A null param fails this check; a param of another type makes the cast throw first.
		Debugger.Assert(((Episode)param) != null, "EpisodeClearPopupHandler.OnEnterPopup : Param is wrong.");

		Episode episode = (Episode)param;
		Wallet.Gain("coin", episode.rewardCoin, "clear");
		Wallet.Save();

		episode.record.GainedReward = true;
		episode.SaveContext();

		BMSoundHelper.Play("popup", false, 1f);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popdown", false, 1f);
	}

	#endregion

	void OnClickOK(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup(null);
	}
}
