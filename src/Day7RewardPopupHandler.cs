/*
 * Shows a login reward strip and grants today's slot once. Each slot's outcome is kept in
 * PlayerPrefs under REWARD_ plus its index: REWARD once claimed, FAIL once missed, absent while
 * not yet handled. With no REWARD_TIME saved, the first visit claims slot 0; later visits count
 * whole days since REWARD_START and walk the slots up to that day, claiming an unhandled slot for
 * today, failing earlier unhandled ones and drawing each slot's state. SetDailyRewardUI toggles
 * each slot's child objects, and CoDailyReward animates today's slot after the popup's show
 * animation.
 */
using System;
using System.Collections;
using UnityEngine;

using PriveLio;
using Data;

public class Day7RewardPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public GameObject[] daily;
	public GameObject[] counts;
	public GameObject coloredPapaer;
	public GameObject confirmButton;
	public GameObject desc1;
	public GameObject todayItem;
	public tk2dTextMesh itemCount;

	private enum STATUS
	{
		PAST,       // 오픈만 되어있는 상태
		TODAY,      // 오픈하고 보상을 몰고있는 상태
		FUTURE,     // 미오픈된 상태
		PASTNOTOPEN // 과거에 미오픈된 상태
	}

	#region IHandlerBase 멤버

	public void DoDataExchange()
	{
	}

	#endregion

	#region IPopupWnd 멤버

	public void OnEnterPopup(object param)
	{
		PlayerPrefs.SetString("REWARD_CHECK", "OK");
		PlayerPrefs.Save();

		string startTime = PlayerPrefs.GetString("REWARD_START", "NONE");
		string lastCheckTime = PlayerPrefs.GetString("REWARD_TIME", "NONE");

		coloredPapaer.SetActive(false);

		if (lastCheckTime.Equals("NONE") == true)
		{
			// Later visits branch on this key, so the first-visit path runs only once.
			PlayerPrefs.SetString("REWARD_TIME", startTime);
			PlayerPrefs.Save();

			PlayerPrefs.SetString("REWARD_0", "REWARD");
			PlayerPrefs.Save();

			SetDailyRewardUI(0, STATUS.TODAY);

			counts[0].SetActive(true);
			for (int i = 1; i < counts.Length; i++)
			{
				counts[i].SetActive(false);
			}

			string itemid = GetRewardItem(0);
			int itemCount = GetRewardCount(0);
			if (itemid != string.Empty)
			{
				Wallet.Gain(itemid, itemCount, "daily");
			}
		}
		else
		{
			// Whole days since REWARD_START pick today's slot; from the seventh day on there is no
			// slot for today and every slot is past.
			TimeSpan timeSpan = DateTime.Now - Convert.ToDateTime(startTime);
			for (int i = 0; i < counts.Length; i++)
			{
				counts[i].SetActive(false);
			}

			// Example: started two days ago, Days is 2 and slots 0 to 2 are visited; an unhandled
			// slot 2 is claimed and an unhandled slot 1 becomes FAIL and shows as missed. Slots
			// after today are not touched.
			for (int i = 0; i < timeSpan.Days + 1 && i < counts.Length; i++)
			{
				if (PlayerPrefs.GetString("REWARD_" + i, "NONE").Equals("NONE"))
				{
					if (i == timeSpan.Days)
					{
						counts[i].SetActive(true);
						PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
						PlayerPrefs.SetString("REWARD_" + i, "REWARD");
						PlayerPrefs.Save();

						SetDailyRewardUI(i, STATUS.TODAY);

						string itemid = GetRewardItem(i);
						int itemCount = GetRewardCount(i);
						if (itemid != string.Empty)
						{
							Wallet.Gain(itemid, itemCount, "daily");
						}

						this.itemCount.text = "x" + itemCount;
						this.itemCount.Commit();
					}
					else
					{
						counts[i].SetActive(false);

						if (i < timeSpan.Days)
						{
							SetDailyRewardUI(i, STATUS.PASTNOTOPEN);
						}
						else
						{
							SetDailyRewardUI(i, STATUS.FUTURE);
						}

						// Recording FAIL sends later visits through the saved-state branch below.
						PlayerPrefs.SetString("REWARD_" + i, "FAIL");
						PlayerPrefs.Save();
					}
				}
				else
				{
					string doRewarded = PlayerPrefs.GetString("REWARD_" + i, "FAIL");

					if (doRewarded.Equals("FAIL") == true)
					{
						counts[i].SetActive(false);

						if (i < timeSpan.Days)
						{
							SetDailyRewardUI(i, STATUS.PASTNOTOPEN);
						}
						else
						{
							SetDailyRewardUI(i, STATUS.FUTURE);
						}
					}
					else
					{
						// A slot already claimed today is drawn as opened with its count hidden,
						// so reopening the same day grants nothing.
						if (i < timeSpan.Days)
						{
							counts[i].SetActive(true);
						}

						SetDailyRewardUI(i, STATUS.PAST);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reward tables keyed by day slot 0 to 6; other days give an empty id, a count of 0 and the
	/// sprite coins, and OnEnterPopup skips the Wallet call for an empty id.
	/// </summary>
	public static string GetRewardItem(int day)
	{
		string itemid = string.Empty;

		switch (day)
		{
			case 0:
				itemid = "coin";
				break;
			case 1:
				itemid = "coin";
				break;
			case 2:
				itemid = "hammer";
				break;
			case 3:
				itemid = "coin";
				break;
			case 4:
				itemid = "timer_or_move";
				break;
			case 5:
				itemid = "coin";
				break;
			case 6:
				itemid = "hmissile";
				break;
		}

		return itemid;
	}

	public static int GetRewardCount(int day)
	{
		int count = 0;

		switch (day)
		{
			case 0:
				count = 30;
				break;
			case 1:
				count = 35;
				break;
			case 2:
				count = 1;
				break;
			case 3:
				count = 40;
				break;
			case 4:
				count = 1;
				break;
			case 5:
				count = 45;
				break;
			case 6:
				count = 2;
				break;
		}

		return count;
	}

	public static string GetItemSpriteName(int day)
	{
		string itemSpriteName = "coins";

		switch (day)
		{
			case 0:
				itemSpriteName = "coins_big";
				break;
			case 1:
				itemSpriteName = "coins_big";
				break;
			case 2:
				itemSpriteName = "item_hammer";
				break;
			case 3:
				itemSpriteName = "coins_big";
				break;
			case 4:
				itemSpriteName = "item_move";
				break;
			case 5:
				itemSpriteName = "many-coin_big";
				break;
			case 6:
				itemSpriteName = "item_missle_horizontal";
				break;
		}

		return itemSpriteName;
	}

	/// <summary>
	/// Each slot needs children named NotOpened, Today, Opened and PastNotOpened, plus Count for
	/// the past states, since Transform.Find returns null for a missing name.
	/// </summary>
	private void SetDailyRewardUI(int index, STATUS status)
	{
		if (status == STATUS.TODAY)
		{
			StartCoroutine(CoDailyReward(index));
		}
		else if (status == STATUS.FUTURE)
		{
			daily[index].transform.Find("NotOpened").gameObject.SetActive(true);
			daily[index].transform.Find("Today").gameObject.SetActive(false);
			daily[index].transform.Find("Opened").gameObject.SetActive(false);
			daily[index].transform.Find("PastNotOpened").gameObject.SetActive(false);
		}
		else if (status == STATUS.PAST)
		{
			daily[index].transform.Find("NotOpened").gameObject.SetActive(false);
			daily[index].transform.Find("Today").gameObject.SetActive(false);
			daily[index].transform.Find("Opened").gameObject.SetActive(true);
			daily[index].transform.Find("PastNotOpened").gameObject.SetActive(false);
			daily[index].transform.Find("Count").gameObject.SetActive(false);
		}
		else if (status == STATUS.PASTNOTOPEN)
		{
			daily[index].transform.Find("NotOpened").gameObject.SetActive(false);
			daily[index].transform.Find("Today").gameObject.SetActive(false);
			daily[index].transform.Find("Opened").gameObject.SetActive(false);
			daily[index].transform.Find("PastNotOpened").gameObject.SetActive(true);
			daily[index].transform.Find("Count").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Holds the slot closed and the confirm button hidden until PopupAnimation's ShowDuration
	/// passes, cross-fades Today in over one second, then shows the item icon, confetti and confirm
	/// button; callback, if given, runs last.
	/// </summary>
	private IEnumerator CoDailyReward(int index, Action callback = null)
	{
		confirmButton.SetActive(false);
		daily[index].transform.Find("NotOpened").gameObject.SetActive(true);
		daily[index].transform.Find("Today").gameObject.SetActive(false);
		daily[index].transform.Find("Opened").gameObject.SetActive(false);
		daily[index].transform.Find("PastNotOpened").gameObject.SetActive(false);
		todayItem.SetActive(false);

		yield return new WaitForSeconds(GetComponent<PopupAnimation>().ShowDuration);

		daily[index].transform.Find("Today").gameObject.SetActive(true);
		daily[index].transform.Find("Today").gameObject.FadeInRecursively(1f, 1f, null);
		daily[index].transform.Find("NotOpened").gameObject.FadeOutRecursively(1f, false, null);

		yield return new WaitForSeconds(1f);

		daily[index].transform.Find("NotOpened").gameObject.SetActive(false);
		BMSoundHelper.Play("giftbox_reward", false);
		coloredPapaer.SetActive(true);
		todayItem.SetActive(true);
		tk2dSprite itemSprite = todayItem.transform.Find("Icon").gameObject.GetComponent<tk2dSprite>();
		itemSprite.spriteName = GetItemSpriteName(index);
		desc1.gameObject.Blink(0.5f);
		confirmButton.SetActive(true);

		if (callback != null)
		{
			callback();
		}
	}

	public void OnLeavePopup()
	{
	}

	#endregion

	void OnClosePopup()
	{
		Scene.ClosePopup();
	}

	void OnEscape()
	{
		Scene.ClosePopup();
	}

	private void OnClickGet()
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup();
	}
}
