/*
 * Runs a pick-one-card daily reward. When the popup opens, each cell index the helper hands out
 * gets a reward: the first three calls make one liner, bomb and rainbow item, later calls make
 * coin amounts from DAILY_REWARDS. A click opens the chosen cell, locks every cell, credits the
 * reward through Wallet and saves it, and stores the next claim time in PlayerPrefs. CoOpenCells
 * then reveals the other cells, and its callback either closes the popup or, for items, shows
 * RewardPopup first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class DailyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh coinText;
	public List<DailyCell> dailyCells;

	/// <summary>
	/// Read only with index 3 and up, so coin cells get 10, 15, 20, 25, 30 or 50; the three leading
	/// 1s are never used.
	/// </summary>
	private static readonly int[] DAILY_REWARDS = { 1, 1, 1, 10, 15, 20, 25, 30, 50 };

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
		int index = 0;
		// rn picks the cell and index counts callbacks, so the reward kind follows call order, not
		// cell position.
		BMTool.ExecuteForEachRandomIndex(0, DAILY_REWARDS.Length - 1, delegate(int rn)
		{
			if (index == 0)
			{
				this.dailyCells[rn].Reset(DAILY_ITEM_TYPE.LINER, 1);
			}
			else if (index == 1)
			{
				this.dailyCells[rn].Reset(DAILY_ITEM_TYPE.BOMB, 1);
			}
			else if (index == 2)
			{
				this.dailyCells[rn].Reset(DAILY_ITEM_TYPE.RAINBOW, 1);
			}
			else
			{
				this.dailyCells[rn].Reset(DAILY_ITEM_TYPE.COIN, DAILY_REWARDS[index]);
			}

			// Turned back on each time, because a click in OnClickCell disables all of them.
			this.dailyCells[rn].GetComponent<BoxCollider>().enabled = true;
			index++;
			return true;
		});

		// Groups thousands, e.g. 12345 shows as 12,345 and 0 as 0.
		coinText.text = string.Format("{0:#,###0}", Wallet.GetItemCount("coin"));
		coinText.Commit();
		BMSoundHelper.Play("popup", false, 1f);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popdown", false, 1f);
	}

	private void OnClickCell(tk2dUIItem item)
	{
		DailyCell cell = item.GetComponent<DailyCell>();
		cell.Opend = true;
		cell.SelectedCell();

		// Locking every cell allows one pick per showing; only OnEnterPopup unlocks them again.
		for (int i = 0; i < dailyCells.Count; i++)
		{
			dailyCells[i].GetComponent<BoxCollider>().enabled = false;
		}

		switch (cell.Type)
		{
			case DAILY_ITEM_TYPE.COIN:
				Wallet.Gain("coin", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.LINER:
				Wallet.Gain("liner", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.BOMB:
				Wallet.Gain("bomb", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.RAINBOW:
				Wallet.Gain("rainbow", cell.RewardCount, "daily");
				break;
		}

		Wallet.Save();

		// One day from now, not next midnight: a claim at 21:40 stores 21:40 the following day.
		DateTime nextDay = DateTime.Now.AddDays(1);
		PlayerPrefs.SetString("dailyRewardDate", nextDay.ToString("yyyy/MM/dd HH:mm:ss"));
		PlayerPrefs.Save();
		if (JPMAlarm.ReceiveDaily) { JPMAlarm.RegisterDailyAlarm(); }

		this.StartCoroutine(this.CoOpenCells(2f, delegate
		{
			if (cell.Type == DAILY_ITEM_TYPE.COIN)
			{
				Scene.ClosePopup(null);
				return;
			}
			RewardItem reward = new RewardItem();
			if (cell.Type == DAILY_ITEM_TYPE.LINER)
			{
				reward.Type = REWARD_ITEM_TYPE.LINER;
				reward.Description = "START THE GAME WITH\nA LINE JEWEL!";
			}
			else if (cell.Type == DAILY_ITEM_TYPE.BOMB)
			{
				reward.Type = REWARD_ITEM_TYPE.BOMB;
				reward.Description = "START THE GAME WITH\nA BOMB JEWEL!";
			}
			else if (cell.Type == DAILY_ITEM_TYPE.RAINBOW)
			{
				reward.Type = REWARD_ITEM_TYPE.RAINBOW;
				reward.Description = "START THE GAME WITH\nA RAINBOW JEWEL!";
			}
			else
			{
				Debug.LogError("Unknown Type.");
			}

			reward.Count = 1;
			reward.Title = "ITEM BOOSTER";
			Scene.ShowPopup("RewardPopup", reward, delegate(object result)
			{
				Scene.ClosePopup(null);
			});
		}));

		// The label counts up to the balance read after Gain.
		if (cell.Type == DAILY_ITEM_TYPE.COIN)
		{
			int coin = Wallet.GetItemCount("coin");
			coinText.IncreaseNumberWithAnimation(coin, 0.5f, null);
		}
	}

	/// <summary>
	/// Waits startDelay, then sets Opend on each still-closed cell 0.2 s apart, waits 1 s more and
	/// calls back; with nine cells and one picked that is 2 + 8 × 0.2 + 1 = 4.6 s.
	/// </summary>
	private IEnumerator CoOpenCells(float startDelay, Action callback)
	{
		Debugger.Assert(callback != null, "DailyPopupHandler.CoOpenCells : Callback is null.");

		yield return new WaitForSeconds(startDelay);

		for (int i = 0; i < dailyCells.Count; i++)
		{
			if (dailyCells[i].Opend)
			{
				continue;
			}

			dailyCells[i].Opend = true;

			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(1f);

		callback();
	}

	#endregion
}
