/*
 * Offers to continue a level for coins. The price comes from REQUIRE_COIN indexed by the game
 * manager's continue count, so that count must stay within 0 to 2; all three entries are 25. Short
 * of coins, the store opens and this popup stays up. Otherwise 25 coins are spent and saved, and
 * the popup closes with CONTINUE. Quit and escape close with CLOSE.
 */
using PriveLio;
using UnityEngine;
using Data;

using DG.Tweening;

public class ContinuePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	private const float ITEM_GAP_X = 1.5f;

	public tk2dSprite title;
	public tk2dTextMesh requireCoin;
	public GameObject ContinueButton;


	private static readonly int[] REQUIRE_COIN = new int[] { 25, 25, 25 };
	private static readonly float[,] TARGET_POS = new float[,]
	{
			{ 0, 0, 0 },
			{ -ITEM_GAP_X, ITEM_GAP_X, 0 },
			{ -2.5f, 0, 2.5f }
	};

	void Awake()
	{
		Director.InspectPublicField(this);
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(param is Level, "ContinuePopupHandler.OnEnterPopup : Param is wrong.");
		Level level = (Level)param;

		requireCoin.text = REQUIRE_COIN[JMFUtils.GM.CountinueCount].ToString();

		BMSoundHelper.Play("outofmoves", false, 1f);
		BMSoundHelper.Play("popup", false, 1f);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popdown", false, 1f);
	}

	void OnEscape()
	{
		Scene.ClosePopup(CONTINUE_RESULT.CLOSE);
	}

	void OnClickContinue(tk2dUIItem item)
	{

		// The balance is only checked here; after the store closes, the player must press again.
		if (Wallet.GetItemCount("coin") < REQUIRE_COIN[JMFUtils.GM.CountinueCount])
		{
			Scene.ShowPopup("StorePopup", null, null);
		}
		else
		{
			Wallet.Use("coin", REQUIRE_COIN[JMFUtils.GM.CountinueCount]);
			Wallet.Save();
			BMSoundHelper.Play("coin", false, 1f);
			Scene.ClosePopup(CONTINUE_RESULT.CONTINUE);
		}

		BMSoundHelper.Play("button_click", false, 1f);
	}

	void OnClickQuit(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.ClosePopup(CONTINUE_RESULT.CLOSE);
	}
}
