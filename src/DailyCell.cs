/*
 * A daily-reward slot shows a reward kind as an icon and a count as text, with a cover hiding both
 * until it is opened. Reset returns the slot to its closed state for a new kind and count. Setting
 * Opend to true reveals it with particles and a sound, and SelectedCell then grows the icon and
 * text with an elastic tween.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class DailyCell : MonoBehaviour
{
	DAILY_ITEM_TYPE type;
	
	int rewardCount;
	
	public tk2dSprite icon;
	public tk2dTextMesh text;
	
	public GameObject cover;
	public GameObject particle;
	
	public GameObject shine;
	
	Vector3 iconStartPos = Vector3.zero;
	
	public DAILY_ITEM_TYPE Type
	{
		get
		{
			return type;
		}
		
		private set
		{
			// An unchanged kind returns early, so the icon sprite and scale are only rewritten
			// when the kind actually changes.
			if( type == value ) return;
			
			type = value;
			switch( type )
			{
			case DAILY_ITEM_TYPE.COIN:
				icon.scale = Vector3.one * 0.6f;
				icon.spriteName = "coins";
				break;
			case DAILY_ITEM_TYPE.LINER:
				icon.scale = Vector3.one * 1f;
				icon.spriteName = "v_green";
				break;
			case DAILY_ITEM_TYPE.BOMB:
				icon.scale = Vector3.one * 1f;
				icon.spriteName = "bomb_red";
				break;
			case DAILY_ITEM_TYPE.RAINBOW:
				icon.scale = Vector3.one * 1f;
				icon.spriteName = "rainbow";
				break;
			}
		}
	}
	
	public int RewardCount
	{
		get
		{
			return rewardCount;
		}
		
		private set
		{
			if( rewardCount == value ) return;
			
			rewardCount = value;
			
			text.text = rewardCount.ToString();
			text.Commit();
		}
	}

	public bool Opend
	{
		get
		{
			// No separate flag is kept: the slot counts as open whenever the cover object is
			// inactive.
			return !(cover.activeSelf);
		}
		
		set
		{
			cover.SetActive( !value );
			particle.SetActive( value );
			
			if(value) BMSoundHelper.Play("ice_crush_click", false);
		}
	}
	
	void Awake()
	{
		// Captured once so that Reset can put the icon back where the scene placed it.
		iconStartPos = icon.transform.localPosition;
	}
	
	public void SelectedCell()
	{
		shine.SetActive(true);
		HOTween.To( icon.transform, 1f, new TweenParms().Prop("localScale", (Vector3.one * 1.5f)).Ease(EaseType.EaseOutElastic) );
		HOTween.To( text.transform, 1f, new TweenParms().Prop("localScale", (Vector3.one * 1f)).Ease(EaseType.EaseOutElastic) );
	}
	
	public void Reset(DAILY_ITEM_TYPE _type, int _rewardCount)
	{
		shine.SetActive(false);
		icon.transform.localScale = Vector3.one;
		icon.transform.localPosition = iconStartPos;
		Type = _type;
		RewardCount = _rewardCount;
		
		Opend = false;
	}
}
