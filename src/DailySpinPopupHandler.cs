/*
 * Drives a daily prize wheel. On entry the popup resets its visuals and, from
 * Director.IsAvailableDailySpin, either arms the spin button or shows a countdown to midnight that
 * Update refreshes. A spin draws a segment in GetRandomElement and turns it into a target angle,
 * and DoPlay eases the wheel there over several turns while BlinkBulbs runs as long as mIsPlaying
 * is set. Once eased progress passes 0.96, AnimationReward swaps the character for the prize and
 * credits it; FinishAnimation then records the spin time and tells WorldOverlayHandler to refresh.
 * mForceReward carries the drawn index from draw to payout and returns to -1 at the end.
 */
using UnityEngine;
using System.Collections;
using PriveLio;

public class DailySpinPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// Segment count; the probabilities and item tables below are indexed by segment and each hold
	/// this many entries.
	/// </summary>
	const int MAX_COUNT = 10;

	public tk2dSprite[] bulbs;
	public Transform _Wheel;
	public GameObject character;
	public GameObject rewardRoot;
	public GameObject coloredPaper;
	public GameObject nextSpin;
	public GameObject timer;
	public GameObject buttonOn;
	public GameObject buttonOff;
	public GameObject closeButton;
	public tk2dSprite itemIcon;
	public tk2dTextMesh itemCount;
	public tk2dTextMesh itemName;
	public tk2dTextMesh timerText;
	public BoxCollider popupCollider;

	public float _Rotation_MinCycles = 2f;
	public float _Rotation_MaxCycles = 4f;
	public float _Rotation_MinTime = 3f;
	public float _Rotation_MaxTime = 4f;
	public float _SpeedUpTime = 0.2f;
	public float _Friction = 5f;

	private bool mIsPlaying = false;
	private float mWheelMaxAngleForKnot;
	/// <summary>
	/// -1 means draw at random; a value of 0 or more makes GetRandomElement land on that segment.
	/// </summary>
	private int mForceReward = -1;
	private bool isAvailableSpin = false;
	/// <summary>
	/// Equal weights, so each of the ten segments comes up with chance 1 in 10.
	/// </summary>
	private int[] probabilities = new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
	private int[] itemCounts = new int[] { 1, 1, 1, 10, 1, 20, 1, 1, 1, 50 };
	private string[] itemSpriteNames = new string[] { "item_move", "item_hammer", "item_missle_horizontal", "50coins", "rainbow", "550coins", "bomb_yellow", "item_missle_vertical", "h_red", "1300coins" };
	private string[] itemNames = new string[] { "Add 5 moves", "Fork", "Red Rotor", "Coin", "Star Fruit", "Coin", "Wrapped Fruit", "Blue Rotor", "Lined Fruit", "Coin" };
	private string[] itemids = new string[] { "timer_or_move", "hammer", "hmissile", "coin", "rainbow", "coin", "bomb", "vmissile", "liner", "coin" };
	/// <summary>
	/// Keeps the prize from being shown and credited twice in one showing; cleared in OnLeavePopup.
	/// </summary>
	private bool isRewardAniStarted = false;
	private Holoville.HOTween.Tweener characterTweener;

	void Update()
	{
		if (isAvailableSpin == false)
		{
			// Tomorrow is the next local midnight, so at 22:15:30 this shows 01:44:30.
			System.TimeSpan timespan = Tomorrow - System.DateTime.Now;
			timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
		}
	}

	#region IHandlerBase 멤버

	public void DoDataExchange()
	{
	}

	#endregion

	#region IPopupWnd 멤버

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup", false, 1f);

		coloredPaper.SetActive(false);
		rewardRoot.transform.localScale = Vector3.zero;
		character.transform.localScale = Vector3.one;
		_Wheel.transform.localRotation = Quaternion.identity;

		InitBulbs();
		SetDailySpinState();
	}

	public void OnLeavePopup()
	{
		isRewardAniStarted = false;
	}

	#endregion

	private void InitBulbs()
	{
		for (int i = 0; i < bulbs.Length; i++)
		{
			if (i % 2 == 0)
			{
				bulbs[i].spriteName = "bulb_off";
			}
			else
			{
				bulbs[i].spriteName = "bulb_on";
			}
		}
	}

	/// <summary>
	/// Each segment spans 360 × weight / 10 degrees, 36 for a weight of 1. Angle starts half a
	/// segment back, gains one span per skipped segment, then adds mWheelMaxAngleForKnot and half
	/// the chosen span, so segment i lands at 36 × i plus that offset, e.g. 108 for index 3. A
	/// forced index puts RandomProb above the total, so only the index match can stop the loop.
	/// </summary>
	private void GetRandomElement(ref int ElementIdx, out float Angle)
	{
		int BaseElementIdx = ElementIdx;
		ElementIdx = 0;
		Angle = 0.0f;

		float TotalProbability = 0;
		for (int i = 0; i < MAX_COUNT; ++i)
			TotalProbability += probabilities[i];

		float RandomProb = (BaseElementIdx >= 0) ? TotalProbability + 1f : (Random.value * TotalProbability);
		bool FirstChecked = true;
		for (int i = 0, n = MAX_COUNT; i < n; ++i)
		{
			float ElementProbability = probabilities[i];
			float ElementRange = 360f * ElementProbability / 10;

			if (FirstChecked)
			{
				Angle -= ElementRange / 2f;
				FirstChecked = false;
			}

			RandomProb -= probabilities[i];
			if (RandomProb < 0 || (BaseElementIdx >= 0 && i == BaseElementIdx))
			{
				Angle += mWheelMaxAngleForKnot;
				Angle += 0.5f * ElementRange;
				ElementIdx = i;
				break;
			}
			Angle += ElementRange;
		}
	}

	private IEnumerator DoPlay(int TargetElementIdx, float ElementAngle, System.Action callback = null)
	{
		if (mIsPlaying)
			yield break;
		mIsPlaying = true;
		float InitialAngle = _Wheel.rotation.eulerAngles.z;
		// Forward distance to the target in [0, 360), then whole extra turns: from 0 to 108 with
		// 2.4 cycles, the ceiling gives 3 and the wheel turns 1188 degrees.
		float TotalRotation = Mathf.DeltaAngle(InitialAngle, ElementAngle);
		if (TotalRotation < 0f)
			TotalRotation += 360f;
		float NumCycles = Random.Range(_Rotation_MinCycles, _Rotation_MaxCycles);
		TotalRotation += Mathf.CeilToInt(NumCycles) * 360;
		float TotalTime = Random.Range(_Rotation_MinTime, _Rotation_MaxTime);
		float InitialTime = Time.time;
		float centerTime = _SpeedUpTime;

		BMSoundHelper.Play("daily_wheel", false);
		StartCoroutine(BlinkBulbs());

		characterTweener = Holoville.HOTween.HOTween.To(character.transform, 1f, new Holoville.HOTween.TweenParms()
			.Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f))
			.Loops(-1, Holoville.HOTween.LoopType.Yoyo));

		while (true)
		{
			bool finished = UpdateRotation(InitialAngle, TotalRotation, InitialTime, TotalTime, centerTime);
			if (finished)
				break;
			yield return null;
			// Leaves without calling back if mIsPlaying is cleared while waiting a frame.
			if (!mIsPlaying)
				yield break;
		}
		mIsPlaying = false;

		if (callback != null)
			callback();
	}

	public void StartRound()
	{
		buttonOn.SetActive(false);
		buttonOff.SetActive(true);
		closeButton.SetActive(false);
		popupCollider.enabled = false;

		float angle;
		GetRandomElement(ref mForceReward, out angle);

		StartCoroutine(DoPlay(mForceReward, angle, FinishAnimation));
	}

	/// <summary>
	/// Progress t is split at ct = speedUpTime / totalTime: before it t rises on a power curve that
	/// starts slow, after it on one that ends slow, and both give ct at the join. With 3.5 s and
	/// 0.2 s, half the time already yields about 0.96, so the prize appears midway through the
	/// spin.
	/// </summary>
	private bool UpdateRotation(float initialAngle, float totalRotation, float initialTime, float totalTime, float speedUpTime)
	{
		float passedTime = Time.time - initialTime;
		float t = Mathf.Clamp01(passedTime / totalTime);
		float ct = speedUpTime / totalTime;
		if (t < ct)
		{
			float norm_ct = t / ct;
			t = Mathf.Pow(norm_ct, _Friction) * ct;
		}
		else
		{
			float not_ct = 1f - ct;
			float norm_omt = (t - ct) / not_ct;
			t = 1f - Mathf.Pow(1f - norm_omt, _Friction);
			t = t * not_ct + ct;
		}
		float z = initialAngle + t * totalRotation;

		// Snaps the last half degree and forces t to 1 so DoPlay's loop can end.
		if (Mathf.Abs(z - (initialAngle + totalRotation)) < 0.5f)
		{
			z = initialAngle + totalRotation;
			t = 1f;
		}

		_Wheel.rotation = Quaternion.Euler(0, 0, z);

		if (t >= 0.96f && !isRewardAniStarted)
		{
			isRewardAniStarted = true;
			AnimationReward();
		}

		return t >= 1f;
	}

	private void FinishAnimation()
	{
		PlayerPrefs.SetString("DAILY_SPIN_TIME", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
		PlayerPrefs.Save();

		closeButton.SetActive(true);
		// Reset so the next StartRound draws at random again.
		mForceReward = -1;
		popupCollider.enabled = true;
		Scene.SendMessage<WorldOverlayHandler>("SetDailySpinButton");
	}

	private void AnimationReward()
	{
		if (characterTweener != null)
		{
			Holoville.HOTween.HOTween.Kill(characterTweener);
		}

		SetRewardItem();

		// The character shrinks for 0.5 s, then the prize grows for 0.3 s with a bounce; the
		// callback at 0.8 s fires as both finish.
		Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();
		seq.Append(Holoville.HOTween.HOTween.To(character.transform, 0.5f, new Holoville.HOTween.TweenParms()
			.Prop("localScale", new Vector3(0f, 0f, 0f))));
		seq.Append(Holoville.HOTween.HOTween.To(rewardRoot.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
			.Ease(Holoville.HOTween.EaseType.EaseOutBounce)));
		seq.InsertCallback(0.8f, delegate()
		{
			coloredPaper.SetActive(true);
			BMSoundHelper.Play("daily_congrat", false);
		});
		seq.Play();
	}

	private void SetRewardItem()
	{
		// Nothing to show or credit when no segment was drawn.
		if (mForceReward == -1)
		{
			return;
		}

		itemIcon.spriteName = itemSpriteNames[mForceReward];
		itemIcon.scale = Vector3.one * GetIconScale(itemSpriteNames[mForceReward]);
		itemCount.text = "x" + itemCounts[mForceReward];
		itemName.text = itemNames[mForceReward];
		// The prize is credited here, during the wheel's slowdown, before FinishAnimation stores
		// the spin time.
		Wallet.Gain(itemids[mForceReward], itemCounts[mForceReward], "dailyspin");
	}

	private void OnClosePopup()
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup(null);
	}

	private void OnEscape()
	{
		Scene.ClosePopup(null);
	}

	private void OnClickGet()
	{
		BMSoundHelper.Play("button_click", false, 1f);

		Scene.ClosePopup(null);
	}

	private void OnClickSpin()
	{
		BMSoundHelper.Play("button_click", false, 1f);

		StartRound();
	}

	/// <summary>
	/// Swaps the even and odd bulbs every 0.1 s until the spin clears mIsPlaying.
	/// </summary>
	private IEnumerator BlinkBulbs()
	{
		int count = 0;
		while (mIsPlaying)
		{
			if (count % 2 == 0)
			{
				for (int i = 0; i < bulbs.Length; i++)
				{
					if (i % 2 == 0)
					{
						bulbs[i].spriteName = "bulb_on";
					}
					else
					{
						bulbs[i].spriteName = "bulb_off";
					}
				}
			}
			else
			{
				for (int i = 0; i < bulbs.Length; i++)
				{
					if (i % 2 == 0)
					{
						bulbs[i].spriteName = "bulb_off";
					}
					else
					{
						bulbs[i].spriteName = "bulb_on";
					}
				}
			}
			count++;
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Sprite names without a case keep scale 1.
	/// </summary>
	private float GetIconScale(string itemName)
	{
		float scale = 1f;

		switch (itemName)
		{
			case "item_move":
				scale = 1.3f;
				break;
			case "item_hammer":
				scale = 1.3f;
				break;
			case "item_missle_horizontal":
				scale = 1.3f;
				break;
			case "50coins":
				scale = 1.5f;
				break;
			case "rainbow":
				scale = 2f;
				break;
			case "550coins":
				scale = 1.5f;
				break;
			case "bomb_yellow":
				scale = 2f;
				break;
			case "item_missle_vertical":
				scale = 1.3f;
				break;
			case "h_red":
				scale = 2f;
				break;
			case "1300coins":
				scale = 1.5f;
				break;
		}

		return scale;
	}

	private void SetDailySpinState()
	{
		if (Director.IsAvailableDailySpin())
		{
			nextSpin.SetActive(false);
			timer.SetActive(false);
			isAvailableSpin = true;
			buttonOn.SetActive(true);
			buttonOff.SetActive(false);
		}
		else
		{
			nextSpin.SetActive(true);
			timer.SetActive(true);
			isAvailableSpin = false;
			buttonOn.SetActive(false);
			buttonOff.SetActive(true);
		}
	}

	private System.DateTime Tomorrow
	{
		get
		{
			string format = "yyyyMMddHHmmss";
			// Keeps tomorrow's date but writes the time as zeros, so parsing gives the start of
			// the next local day.
			string dateInString = System.DateTime.Now.AddDays(1).ToString("yyyyMMdd000000");

			return System.DateTime.ParseExact(dateInString, format, null);
		}
	}
}
