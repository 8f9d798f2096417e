/*
 * Runs the level-clear popup. OnEnterPopup takes a ClearInfo, stops a playing play-BGM and
 * remembers it, fills the level, coin and score texts, hides particles, resets the buttons and
 * starts a HOTween star sequence. When that sequence completes, CoFadeInButtons fades the buttons
 * in one at a time. Its callback enables their colliders, unlocks the scene, may queue a
 * booster-unlock reward, and queues the rate popup or else shows an ad. Scene.Lock is taken inside
 * the star sequence and released only in that callback, so input stays blocked for the whole
 * animation. Buttons close the popup with a CLEAR_RESULT for the caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using Data;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// Name of the play BGM stopped on entry. OnLeavePopup restarts it only when it is non-empty
	/// and not already playing.
	/// </summary>
	private string bgmName = string.Empty;

	public Camera cam;

	public Transform form;

	public tk2dTextMesh title;
	public tk2dTextMesh coinText;
	public tk2dTextMesh scoreText;

	public Transform bottomPanel;

	public tk2dSprite[] stars;
	public tk2dSprite[] starsEffect;
	public GameObject[] particles;
	private static readonly int[] REWARD_COIN = new int[] { 5, 10, 15 };

	public GameObject[] messageList;

	public Transform nextButton;
	public ClearPopupButton[] buttons;

	public RenderTextureCamera renderTextureCamera;

	public GameObject newBest;

	private Sequence seq;

	private ClearInfo info;

	private Tweener panelTweener;

	private PANEL_TYPE panelType;

	/// <summary>
	/// Set once the rate popup is queued, so this handler queues it at most once.
	/// </summary>
	private bool exposuredRate;

	private Episode episode;
	private Level currentLevel;

	void Awake()
	{
		Director.InspectPublicField(this);
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(param is ClearInfo, "ClearPopupHandler.OnEnterPopup : Param is wrong.");
		this.info = (ClearInfo)param;

		// Only the two play tracks are recorded and stopped. Any other track keeps playing, and
		// bgmName keeps its earlier value.
		if (BMSoundHelper.EnableBGM)
        {
			if (BMSoundHelper.IsPlaying("play_bgm"))
			{
				bgmName = "play_bgm";
				BMSoundHelper.StopBGM(0, true, .5f);
			}
			else if (BMSoundHelper.IsPlaying("play_bgm2"))
            {
				bgmName = "play_bgm2";
				BMSoundHelper.StopBGM(0, true, .5f);
			}
            
		}


		// Raises the form by 2 units while a banner is shown.
		if (BannerAnchor.BannerActive)
		{
			form.localPosition = new Vector3(0, 2, -1);
		}
		else
		{
			form.localPosition = Vector3.back;
		}

		this.currentLevel = this.info.level;
		this.episode = DataContainer<Root>.Data.GetEpisode(DataContainer<Root>.Data.currentTheme, this.currentLevel);

		this.title.text = string.Format("Level {0}", this.currentLevel.GlobalIndex);
		this.title.Commit();
		this.coinText.text = "+ 0";
		this.coinText.Commit();

		this.scoreText.text = string.Format("{0:#,###0}", this.info.score);
		this.scoreText.Commit();

		this.nextButton.gameObject.SetActive(true);
		this.nextButton.localScale = Vector3.one;

		for (int i = 0; i < this.particles.Length; i++)
		{
			this.particles[i].SetActive(false);
		}
		for (int i = 0; i < this.buttons.Length; i++)
		{
			this.buttons[i].ResetButton();
		}

		// Nothing assigns any other value, so the rate/share panel logic never runs.
		this.panelType = PANEL_TYPE.NONE;

		this.ShowStarEffect(this.info.currGrade, new Action(OnCompleteStarEffect));
		BMSoundHelper.Play("clear", false, 1f);
		BMSoundHelper.Play("popup", false, 1f);

		// A score equal to the stored record counts as a new best and starts the burst animation
		// on starsEffect.
		if (info.score == info.level.record.Score)
        {
			newBest.SetActive(true);
			StartCoroutine(coStartAnimation(starsEffect));
        } else
        {
			newBest.SetActive(false);
        }
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popdown", false, 1f);



		if (BMSoundHelper.EnableBGM && bgmName != string.Empty && !BMSoundHelper.IsPlaying(bgmName))
		{
			BMSoundHelper.PlayBGM(bgmName, interval: 0,loop : true, replay: true);
		}
	}

	void OnEscape()
	{
		Scene.ClosePopup(CLEAR_RESULT.CLOSE);
	}

	void OnClickLevel(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.ClosePopup(CLEAR_RESULT.CLOSE);
	}

	void OnClickNext(tk2dUIItem item)
	{
		Scene.Lock();
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.Unlock();
		Scene.ClosePopup(CLEAR_RESULT.NEXT_LEVEL);
	}

	void OnClickReplay(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.ClosePopup(CLEAR_RESULT.REPLAY);
	}

	/// <summary>
	/// RATE marks the player as rated, saves and opens the store only the first time, but logs
	/// every click. The share branch sends a message with the render-texture capture, e.g. a best
	/// score of 1200 gives "My best score is 1200.". When a share reward is allowed, it grants 30
	/// coins, records the share time and queues a reward popup.
	/// </summary>
	void OnClickRateOrShare(tk2dUIItem item)
	{
		if (panelType == PANEL_TYPE.NONE)
		{
			return;
		}
		if (panelType == PANEL_TYPE.RATE)
		{
			BMSoundHelper.Play("button_click", false, 1f);
			if (!DataContainer<Root>.Data.gameData.record.Rated)
			{
				DataContainer<Root>.Data.gameData.record.Rated = true;
				DataContainer<Root>.Data.gameData.SaveContext();
				PriveLio.Store.UncleBill.OpenStore(null, true);
			}
			DWATTHelper.logEvent("Click", "Rate_Clear", "Stage_" + currentLevel.GlobalIndex.ToString());
		}
		else
		{
			bool isBest = info.score == info.level.record.Score;
			string msg = string.Format("My {0} is {1}.", (isBest ? "best score" : "score"), info.score);
			Director.Share(msg, renderTextureCamera, null);

			if (Director.EnableRewardOfShare())
			{
				var rewardCoin = 30;
				Wallet.Gain("coin", rewardCoin, "share");
				Wallet.Save();

				PlayerPrefs.SetString("lastShare", DateTime.Now.ToString());
				PlayerPrefs.Save();

				DWATTHelper.logEvent("Click", "Share_Clear", "Reward");

				var rewardItem = new RewardItem()
				{
					Type = REWARD_ITEM_TYPE.COIN,
					Count = rewardCoin,
					Title = "REWARD!",
					Description = "CONGRATULATION!\nYOU GAIN FREE COINS!"
				};

				PopupQueue.Show("RewardPopup", rewardItem);
			}
			else
			{
				DWATTHelper.logEvent("Click", "Share_Clear", "Non-Reward");
			}
		}
	}

	private void ShowStarEffect(int starCount, Action callback)
	{
		PriveLio.Diagnostics.Debugger.Assert(callback != null, "ClearPopupHandler.ShowStarEffect : Callback is null.");
		// More stars mean faster stars: 1 star takes 0.5 s, while 3 stars take 0.3 s each. Stars
		// start at 0.5 s and follow one another, so with 3 stars they land at 0.8, 1.1 and 1.4 s.
		float duration = 0.6f - starCount * 0.1f;
		float time = 0.5f;
		this.seq = new Sequence(new SequenceParms().OnComplete(new TweenDelegate.TweenCallback(() =>
		{
			callback();
		})));

		this.seq.AppendInterval(0.5f);

		// Input is locked just after the opening interval; FadeInButtonsCallback releases it once
		// the buttons have faded in.
		seq.InsertCallback(0.51f, () => Scene.Lock());
		for (int i = 0; i < this.stars.Length; i++)
		{
			this.stars[i].transform.localScale = Vector3.one;
			stars[i].color = new Color(1f, 1f, 1f, 0f);
			// Every star is first reset to full size and transparent; those at or beyond starCount
			// are hidden.
			if (i < starCount)
			{
				stars[i].gameObject.SetActive(true);
				TweenParms tweenParam = new TweenParms()
					.Prop("localScale", Vector3.one * 6)
					.Ease(EaseType.EaseInQuart);
				// From makes the star start at 6x scale and shrink to its current size of 1, while
				// the color tween brings alpha to 1.
				this.seq.Insert(time, HOTween.From(this.stars[i].transform, duration, tweenParam));
				tweenParam = new TweenParms()
					.Prop("color", Color.white)
					.Ease(EaseType.EaseInQuart);
				seq.Insert(time, HOTween.To(stars[i], duration, tweenParam));
				// Copy of i for the callback, which turns on the matching particle and plays the
				// starAchieved sound numbered index + 1 as the star lands.
				int index = i;
				this.seq.InsertCallback(time + duration, () =>
				{
					particles[index].SetActive(true);
					BMSoundHelper.Play(string.Format("starAchieved{0}", index + 1), false, 1f);
				});
				time += duration;
			}
			else
			{
				this.stars[i].gameObject.SetActive(false);
			}
		}
		this.seq.Play();
	}

	private void OnCompleteStarEffect()
	{
		if (this.panelType != PANEL_TYPE.NONE)
		{
			// Slides the bottom panel to x = 0 over 0.7 s, first finishing any slide still
			// running.
			if (this.panelTweener != null && !this.panelTweener.destroyed)
			{
				this.panelTweener.Complete();
			}
			Vector3 targetPos = this.bottomPanel.localPosition;
			targetPos.x = 0;
			TweenParms parms = new TweenParms()
				.Prop("localPosition", targetPos)
				.Ease(EaseType.Linear);
			this.panelTweener = HOTween.To(this.bottomPanel, 0.7f, parms);

			if(panelType == PANEL_TYPE.RATE)
            {
				DWATTHelper.logEvent("Exposure", "Rate_Clear", "Stage_" + currentLevel.GlobalIndex.ToString());
			} else
            {
				if (Director.EnableRewardOfShare())
				{
					DWATTHelper.logEvent("Exposure", "Share_Clear", "Reward");
				}
				else
				{
					DWATTHelper.logEvent("Exposure", "Share_Clear", "Non-Reward");
				}
			}
		}


		// Runs after the star sequence completes; the buttons fade in whatever panelType is.
		this.StartCoroutine(CoFadeInButtons(new Action(FadeInButtonsCallback)));
	}

	private void FadeInButtonsCallback()
	{
		for (int i = 0; i < this.buttons.Length; i++)
		{
			this.buttons[i].buttonCollider.enabled = true;
		}
		Scene.Unlock();
		this.ShowUnlockedItemPopupAsPossible();
		// An ad is shown only when the rate popup was not queued this time.
		if (!this.ShowRatePopupAsPossible())
		{
			Director.ADClearPopup = true;
			PriveLio.Context.BADManager.ShowAd("YTIME", true);
		}
	}

	private IEnumerator CoFadeInButtons(Action callback)
	{
		PriveLio.Diagnostics.Debugger.Assert(callback != null, "ClearPopupHandler.CoFadeInButtons : Callback is null.");
		// Each button fades for 0.33 s and the next starts after 0.33 s, so with 3 buttons the
		// callback runs about 0.99 s later.
		int i = 0;
		while (i < this.buttons.Length)
		{
			this.buttons[i].FadeIn(0.33f);
			yield return new WaitForSeconds(0.33f);
			i++;
		}
		callback();
		yield break;
	}

	private void ShowUnlockedItemPopupAsPossible()
	{
		// Only level Index values 5, 7, 9, 14, 18, 20 and 23 grant a booster, each 1 unit once,
		// guarded by its unlock flag. E.g. a first clear at Index 18 gains one liner, sets
		// LinerUnlocked, saves and queues the popup. A later clear returns early with nothing
		// saved.
		if (this.info.level.Index > 24)
		{
			return;
		}

		var bShow = true;

		var item = new RewardItem()
		{
			Count = 1,
			Title = "BOOSTER UNLOCKED!",
			Description = "Congratulations! You have\nunlocked a new booster!"
		};

		switch(info.level.Index)
        {
			case 5:
				{
					if (DataContainer<Root>.Data.gameData.record.HammerUnlocked)
						return;
					Wallet.Gain("hammer", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.HAMMER;
					DataContainer<Root>.Data.gameData.record.HammerUnlocked = true;
					break;
				}
			case 7:
                {
					if (DataContainer<Root>.Data.gameData.record.MoveUnlocked)
						return;
					Wallet.Gain("timer_or_move", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.MOVE;
					DataContainer<Root>.Data.gameData.record.MoveUnlocked = true;
					break;
				}
			case 9:
                {
					if (DataContainer<Root>.Data.gameData.record.HMissileUnlocked)
						return;
					Wallet.Gain("hmissile", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.H_MISSILE;
					DataContainer<Root>.Data.gameData.record.HMissileUnlocked = true;
					break;
				}
			case 14:
                {
					if (DataContainer<Root>.Data.gameData.record.VMissileUnlocked)
						return;
					Wallet.Gain("vmissile", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.V_MISSILE;
					DataContainer<Root>.Data.gameData.record.VMissileUnlocked = true;
					break;
				}
			case 18:
				{
					if (DataContainer<Root>.Data.gameData.record.LinerUnlocked)
						return;
					Wallet.Gain("liner", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.LINER;
					DataContainer<Root>.Data.gameData.record.LinerUnlocked = true;
					break;
				}
			case 20:
                {
					if (DataContainer<Root>.Data.gameData.record.RainbowUnlocked)
						return;
					Wallet.Gain("rainbow", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.RAINBOW;
					DataContainer<Root>.Data.gameData.record.RainbowUnlocked = true;
					break;
				}
			case 23:
                {
					if (DataContainer<Root>.Data.gameData.record.BombUnlocked)
						return;
					Wallet.Gain("bomb", 1, "tutorial");
					item.Type = REWARD_ITEM_TYPE.BOMB;
					DataContainer<Root>.Data.gameData.record.BombUnlocked = true;
					break;
				}
			default:
                {
					bShow = false;
					break;
                }
        }

		// Record and wallet are both saved before the popup is queued.
		if(bShow)
        {
			DataContainer<Root>.Data.gameData.SaveContext();
			Wallet.Save();
			PopupQueue.Show("RewardPopup", item);
		}
	}

	private bool ShowRatePopupAsPossible()
	{
		if (this.exposuredRate)
		{
			return false;
		}
		if (DataContainer<Root>.Data.gameData.record.Rated)
		{
			return false;
		}
		bool show = false;
		// Shows at GlobalIndex 13 with a 3-star grade, or at any multiple of 30 such as 30 or 60,
		// unless the player has already rated or the popup was already shown.
		if ((this.info.level.GlobalIndex == 13 && this.info.currGrade == 3)
			|| (this.info.level.GlobalIndex % 30) == 0)
		{
			show = true;
		}
		if (show)
		{
			this.exposuredRate = true;
			PopupQueue.Show("RatePopup");
			return true;
		}
		return false;
	}

	private IEnumerator coStartAnimation(tk2dSprite[] sprite)
	{
		for (int i = 0; i < sprite.Length; i++)
		{
			// Each sprite starts at zero width and height with full alpha, then grows to 0.6 while
			// fading out over 2 s. Starts are spaced 2/n s apart, e.g. 0.5 s for 4 sprites.
			sprite[i].transform.localScale = new Vector3(0f, 0f, 0.64f);
			sprite[i].color = new Color(1, 1, 1, 1);
		}
		float time = 2.0f;

		for (int i = 0; i < sprite.Length; i++)
		{
			HOTween.To(sprite[i].gameObject.transform, time, new TweenParms().Prop("localScale", new Vector3(0.6f, 0.6f, 1f)));
			HOTween.To(sprite[i], time, new TweenParms().Prop("color", new Color(1, 1, 1, 0f)));

			yield return new WaitForSeconds(time / sprite.Length);
		}
	}
}
