/*
 * Pooled map button for one level. UpdateItem binds a theme and a level, then draws the star row,
 * background and number and sets whether the button can be tapped. The episode methods toggle the
 * gate sign and the jewel box. Clicks are forwarded through a static callback shared by every
 * item.
 */
using PriveLio;
using PriveLio.Diagnostics;
using System;
using System.Collections;
using UnityEngine;

public class LevelItem : BMRecycler
{
	public tk2dSprite background;

	public tk2dTextMesh number;

	public tk2dSprite[] stars;

	public GameObject emptyStars;

	public static Action<LevelItem, Data.Theme, Data.Level> onClickLevel;

	public tk2dSprite sign;

	public tk2dTextMesh signNumber;

	public float splinePos;

	public GameObject jewelBox;

	public GameObject jewelBoxIdle;

	public GameObject jewelBoxOpening;

	public GameObject jewelBoxOpened;

	private string[] bgColors = new string[]
	{
		"orange",
		"yeti"
	};

	private Data.Theme theme;

	public Data.Level level;

	private BoxCollider boxCollider;

	private void Awake()
	{
		this.boxCollider = GetComponent<BoxCollider>();
	}

	public void UpdateItem(Data.Theme _theme, Data.Level _level)
	{
		Debugger.Assert(_theme != null);
		Debugger.Assert(_level != null);
		this.theme = _theme;
		this.level = _level;
		// Stars show only for opened, cleared levels; a grade of 2 leaves the first two stars on
		// and the rest off.
		if (this.level.Opened && this.level.record.Cleared)
		{
			this.emptyStars.SetActive(true);
			for (int i = 0; i < this.stars.Length; i++)
			{
				this.stars[i].gameObject.SetActive(true);
				if (this.stars[i].gameObject.activeSelf)
				{
					if (i < this.level.record.Grade)
					{
						this.stars[i].gameObject.SetActive(true);
					}
					else
					{
						this.stars[i].gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			this.emptyStars.SetActive(false);
			for (int j = 0; j < this.stars.Length; j++)
			{
				this.stars[j].gameObject.SetActive(false);
			}
		}
		// The displayed number counts from one across the theme. For example, baseIndex 20 and
		// Index 4 give 25, and since 25 is a multiple of 25 it picks the yeti background.
		int levelNumber = this.theme.baseIndex + this.level.Index + 1;
		if (this.level.Opened)
		{
			Debugger.Assert((int)this.level.Type < this.bgColors.Length);
			if (levelNumber % 25 == 0)
			{
				this.background.spriteName = "btn_stage_yeti";
			}
			else
			{
				this.background.spriteName = "btn_stage_orange";
			}
		}
		else if (levelNumber % 25 == 0)
		{
			this.background.spriteName = "btn_stage_yeti_locked";
		}
		else
		{
			this.background.spriteName = "btn_stage_gray";
		}
		// Three-digit numbers shrink to 0.8 scale so they fit.
		this.number.scale = ((levelNumber >= 100) ? (Vector3.one * 0.8f) : Vector3.one);
		this.number.text = levelNumber.ToString();
		// Locked levels ignore taps unless the cheat flag is on.
		this.boxCollider.enabled = (_level.Opened || Profile.IsEnableCheat);
	}

	public void SetEpisodeGate(Data.Episode episode)
	{
		Debugger.Assert(episode != null);
		this.sign.gameObject.SetActive(true);
		this.signNumber.text = episode.requireStarCount.ToString();
		this.signNumber.Commit();
	}

	public void SetEpisodeSign(Data.Episode episode)
	{
		Debugger.Assert(episode != null);
		if (episode.record.IsOpened)
		{
			this.sign.gameObject.SetActive(false);
		}
		else
		{
			this.sign.gameObject.SetActive(true);
		}
	}

	public void SetJewelBox(Data.Episode episode)
	{
		Debugger.Assert(episode != null);
		if (episode.record.GainedReward)
		{
			this.jewelBox.SetActive(false);
		}
		else
		{
			this.jewelBox.SetActive(true);
		}
	}

	/// <summary>
	/// Must run as a coroutine: 3 s of the opening state, 2 s of the opened state, then the whole
	/// box hides.
	/// </summary>
	public IEnumerator CoOpenJewelBox()
	{
		this.jewelBoxIdle.SetActive(false);
		this.jewelBoxOpening.SetActive(true);
		yield return new WaitForSeconds(3f);
		this.jewelBoxOpening.SetActive(false);
		this.jewelBoxOpened.SetActive(true);
		yield return new WaitForSeconds(2f);
		this.jewelBox.SetActive(false);
	}

	private void OnClick(tk2dUIItem item)
	{
		if (LevelItem.onClickLevel != null)
		{
			LevelItem.onClickLevel(this, this.theme, this.level);
		}
	}

	public override void Release()
	{
		base.Release();
		// Any release clears the static callback for all items, so the handler has to be set again
		// after items are recycled.
		LevelItem.onClickLevel = null;
	}
}
