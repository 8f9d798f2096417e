/*
 * Title-screen handler. Entering the scene starts the intro music, collapses the settings buttons,
 * plays the logo and loads promotion schedules. Button callbacks handle play, sharing, feedback
 * and switching data sets. The settings panel reads and writes the sound and notification flags
 * through the sound helper and alarm classes. The scale of the settings buttons doubles as their
 * open state, which AnimateSettingButtons toggles.
 */
using PriveLio;
using PriveLio.Store;
using Holoville.HOTween;
using System;
using UnityEngine;

public class MainSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public GameObject crystalEffect;

	public BannerAnchor bannerAnchor;

	public tk2dTextMesh dataSelector;

	public tk2dSprite dataSetSprite;

	public tk2dUIToggleButton noti;

	public tk2dUIToggleButton sfx;

	public tk2dUIToggleButton bgm;

	public GameObject settingButtonsRoot;

	public GameObject settingCurtain;

	public LogoAnimation logoAni;

	private PromotionPlanner.Plan plan;

    void Awake()
    {
        Director.InspectPublicField(this);
    }

	private void Update()
	{
	
	}

	public void DoDataExchange()
	{
	

	}

	public void OnEnterScene(object param)
	{
		// Music restarts only when it is enabled and not already playing, so coming back here does
		// not cut the track.
		if (BMSoundHelper.EnableBGM && !BMSoundHelper.IsPlaying("intro_bgm"))
		{
			BMSoundHelper.PlayBGM("intro_bgm", 0, true, true);
		}
		// Zero scale marks the settings panel as closed, so the first AnimateSettingButtons call
		// grows it.
		settingButtonsRoot.transform.localScale = Vector3.zero;
		settingCurtain.SetActive(false);
		logoAni.Play();
		LoadPromotion();
	
		dataSelector.gameObject.SetActive(false);
	}

	public void OnLeaveScene()
	{
		
	}
    
	private void OnEscape()
	{
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.ShowPopup("QuitPopup");
	}

	private void OnClickStart(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		// Players who have cleared the first level go to the world map; everyone else starts that
		// level directly.
		if (DataContainer<Data.Root>.Data.themes[0].episodes[0].levels[0].record.Cleared)
		{
			Scene.ChangeTo("WorldScene2", "NONE");
		}
		else
		{
			Scene.ChangeTo("PlayScene", DataContainer<Data.Root>.Data.themes[0].episodes[0].levels[0]);
		}
	}

	private void OnClickSetting(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		ShowSettingItems();
	}

	private void OnClickSettingCurtain(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		HideSettingItems();
	}

	private void OnClickFeedback(tk2dUIItem item)
	{
		NativeInterface.SendFeedback("contact@studio.example", null);
		BMSoundHelper.Play("button_click", false, 1f);
	}

	private void OnClickShare(tk2dUIItem item)
	{
		// The 30-coin reward depends on Director's check and records the time under lastShare. The
		// share itself happens either way.
		if (Director.EnableRewardOfShare())
		{
			PlayerPrefs.SetString("lastShare", DateTime.Now.ToString());
			PlayerPrefs.Save();
			Wallet.Gain("coin", 30, "share");
			Wallet.Save();
			ShowRewardPopup(30);
		}
		Director.Share("Enjoy the Jewel Match King!");
	}

	private void OnClickDataSelector(tk2dUIItem item)
	{
		// Cycles the data set A, B, C, then back to A. Any other postfix stays as it is, but the
		// data still reloads and reinitializes.
		if (DataContainer<Data.Root>.GetPostfix() == "A")
		{
			DataContainer<Data.Root>.SetPostfix("B");
		}
		else if (DataContainer<Data.Root>.GetPostfix() == "B")
		{
			DataContainer<Data.Root>.SetPostfix("C");
		}
		else if (DataContainer<Data.Root>.GetPostfix() == "C")
		{
			DataContainer<Data.Root>.SetPostfix("A");
		}
		DataContainer<Data.Root>.Reload();
		DataContainer<Data.Root>.Data.Initialize();
		this.dataSelector.text = string.Format("Data Set : {0}", DataContainer<Data.Root>.GetPostfix());
		this.dataSelector.Commit();
		this.SetDataSetSprite();
	}

	private void LoadPromotion()
	{
		PriveLio.Store.PromotionPlanner.LoadSchedules(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("LoadSchedules");
			}
		});
	}

    

	private bool IsDailyRewardChance()
	{
		DateTime rewardDate;
		// True when no date is stored, when the stored date fails to parse, or when it is earlier
		// than now.
		return !DateTime.TryParse(PlayerPrefs.GetString("dailyRewardDate"), out rewardDate) || rewardDate < DateTime.Now;
	}

	private void ShowRewardPopup(int rewardCount)
	{
		RewardItem rewardItem = new RewardItem();
		rewardItem.Type = REWARD_ITEM_TYPE.COIN;
		rewardItem.Count = rewardCount;
		rewardItem.Title = "REWARD!";
		rewardItem.Description = "CONGRATULATION!\nYOU GAIN FREE COINS!";
		// If popups are already queued, the reward joins the queue instead of opening at once.
		if (PopupQueue.Count > 0)
		{
			PopupQueue.Show("RewardPopup", rewardItem, null);
		}
		else
		{
			Scene.ShowPopup("RewardPopup", rewardItem, null);
		}
	}

	private void SetDataSetSprite()
	{
		if (DataContainer<Data.Root>.GetPostfix() == "A")
		{
			this.dataSetSprite.spriteName = "object_1_mushroom";
		}
		else if (DataContainer<Data.Root>.GetPostfix() == "B")
		{
			this.dataSetSprite.spriteName = "object_2_mushroom";
		}
		else if (DataContainer<Data.Root>.GetPostfix() == "C")
		{
			this.dataSetSprite.spriteName = "object_3_mushroom";
		}
	}

	private void OnClickCheat()
	{
	}

	private void OpenAllLevel()
	{
		Debug.Log("OpenAllLevel!!");
		Data.Theme[] themes = DataContainer<Data.Root>.Data.themes;
		for (int themeIndex = 0; themeIndex < themes.Length; themeIndex++)
		{
			Data.Theme theme = themes[themeIndex];
			// Each theme, episode and level is saved right after it changes.
			theme.record.IsOpened = true;
			theme.SaveContext();
			for (int i = 0; i < theme.episodes.Length; i++)
			{
				theme.episodes[i].record.IsOpened = true;
				theme.episodes[i].SaveContext();
				for (int j = 0; j < theme.episodes[i].levels.Count; j++)
				{
					// This return exits every loop at level index 48 of the fourth theme, so that
					// level and all levels after it stay as they were.
					if (themeIndex == 3 && j == 48)
					{
						return;
					}
					theme.episodes[i].levels[j].record.Cleared = true;
					theme.episodes[i].levels[j].record.Grade = 3;
					theme.episodes[i].levels[j].SaveContext();
				}
			}
		}
	}

	private void OnClickPause(tk2dUIItem item)
	{
		this.ShowSettingItems();
	}

	private void OnToggleNoti(tk2dUIToggleButton toggleButton)
	{
		// Turning notifications on registers the day-7 reward alarm and the daily alarm; turning
		// them off removes every alarm.
		JPMAlarm.ReceiveNoti = toggleButton.IsOn;
		if (toggleButton.IsOn)
		{
			JPMAlarm.RegisterDay7RewardAlarm();
			JPMAlarm.RegisterDailyAlarm();
		}
		else
		{
			Alarm.AllUnRegister();
		}
		BMSoundHelper.Play("button_click", false, 1f);
	}

	private void OnToggleSFX(tk2dUIToggleButton toggleButton)
	{
		BMSoundHelper.EnableSFX = toggleButton.IsOn;
		BMSoundHelper.Play("button_click", false, 1f);
	}

	private void OnToggleBGM(tk2dUIToggleButton toggleButton)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		BMSoundHelper.EnableBGM = toggleButton.IsOn;
		if (BMSoundHelper.EnableBGM)
		{
			BMSoundHelper.PlayBGM("intro_bgm", 0, true, true);
		}
	}

	private void ShowSettingItems()
	{
		// The toggles are synced from the stored settings each time the panel opens.
		this.noti.IsOn = JPMAlarm.ReceiveNoti;
		this.sfx.IsOn = BMSoundHelper.EnableSFX;
		this.bgm.IsOn = BMSoundHelper.EnableBGM;
		this.settingCurtain.SetActive(true);
		this.AnimateSettingButtons();
	}

	private void HideSettingItems()
	{
		this.settingCurtain.SetActive(false);
		this.AnimateSettingButtons();
	}

	private void AnimateSettingButtons()
	{
		// Finishing any running scale tween first makes the zero check read the final scale, so
		// rapid taps still alternate between open and closed.
		HOTween.Complete(this.settingButtonsRoot.transform);
		if (this.settingButtonsRoot.transform.localScale == Vector3.zero)
		{
			HOTween.To(this.settingButtonsRoot.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * 1f));
		}
		else
		{
			HOTween.To(this.settingButtonsRoot.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero));
		}
	}
}
