/*
 * Shows up to two jewel-collection goals for the current level and updates them as collect events
 * arrive. OnEnable picks the first two colors with a positive target, fills slot A and then slot
 * B, centers a lone slot and subscribes to the relay. OnDisable unsubscribes. jewelDict maps each
 * shown color index to its count text, which OnCollectJewel looks up to refresh and animate it.
 */
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using UnityEngine;

public class JewelMission : MonoBehaviour
{
	public GameObject goA;

	public GameObject goB;

	public tk2dSprite iconA;

	public tk2dSprite iconB;

	public tk2dSprite completeIconA;

	public tk2dSprite completeIconB;

	public tk2dTextMesh countA;

	public tk2dTextMesh countB;

	private Vector3 leftCollectPos = Vector3.right * 0.6f;

	private Vector3 RightCollectPos = Vector3.right * 2.9f;

	private Vector3 centerPos = Vector3.right * 1.8f;

	/// <summary>
	/// Rebuilt in every OnEnable, so a collect event for a color that was not added here throws on
	/// lookup.
	/// </summary>
	private Dictionary<int, tk2dTextMesh> jewelDict = new Dictionary<int, tk2dTextMesh>();

	private void OnEnable()
	{
		this.jewelDict.Clear();
		this.goA.SetActive(false);
		this.goB.SetActive(false);
		this.countA.gameObject.SetActive(true);
		this.countB.gameObject.SetActive(true);
		this.completeIconA.gameObject.SetActive(false);
		this.completeIconB.gameObject.SetActive(false);
		int shownCount = 0;
		// Example: numToGet {0,5,0,3,7} puts color 1 in slot A and color 3 in slot B, and color 4
		// is never shown because the loop stops after two.
		for (int i = 0; i < JMFUtils.GM.CurrentLevel.numToGet.Length; i++)
		{
			if (JMFUtils.GM.CurrentLevel.numToGet[i] > 0)
			{
				if (shownCount == 0)
				{
					this.goA.SetActive(true);
					this.jewelDict.Add(i, this.countA);
					this.UpdateJewel(this.iconA, this.countA, i, JMFUtils.GM.CurrentLevel.numToGet[i]);
				}
				else if (shownCount == 1)
				{
					this.goB.SetActive(true);
					this.jewelDict.Add(i, this.countB);
					this.UpdateJewel(this.iconB, this.countB, i, JMFUtils.GM.CurrentLevel.numToGet[i]);
				}
				shownCount++;
				if (shownCount == 2)
				{
					break;
				}
			}
		}
		this.AlignCollectsAtCenter();
		JMFRelay.OnCollectJewel += this.OnCollectJewel;
	}

	private void OnDisable()
	{
		JMFRelay.OnCollectJewel -= this.OnCollectJewel;
	}

	private void OnCollectJewel(int index, int remainCount)
	{
		// Negative remainders are clamped so the label never shows below zero.
		remainCount = Mathf.Max(0, remainCount);
		tk2dTextMesh countText = this.jewelDict[index];
		countText.text = remainCount.ToString();
		countText.Commit();
		this.AnimateGain(countText.gameObject);
		if (remainCount <= 0)
		{
			// The complete icon is chosen by the name of the count's parent object; any parent not
			// named A gets icon B.
			tk2dSprite completeIcon = (!countText.transform.parent.name.Equals("A")) ? this.completeIconB : this.completeIconA;
			completeIcon.gameObject.SetActive(true);
			countText.gameObject.SetActive(false);
			this.AnimateGain(completeIcon.gameObject);
		}
	}

	private void UpdateJewel(tk2dSprite icon, tk2dTextMesh textMesh, int index, int count)
	{
		// Indices 0 to 5 map to a color sprite; any other index keeps the icon's current sprite.
		switch (index)
		{
		case 0:
			icon.spriteName = "block_red";
			break;
		case 1:
			icon.spriteName = "block_yellow";
			break;
		case 2:
			icon.spriteName = "block_green";
			break;
		case 3:
			icon.spriteName = "block_blue";
			break;
		case 4:
			icon.spriteName = "block_purple";
			break;
		case 5:
			icon.spriteName = "block_orange";
			break;
		}
		textMesh.text = count.ToString();
		textMesh.Commit();
		icon.transform.parent.gameObject.SetActive(count > 0);
	}

	private void AlignCollectsAtCenter()
	{
		bool aActive = this.goA.activeSelf;
		bool bActive = this.goB.activeSelf;
		if (aActive && bActive)
		{
			this.goA.transform.localPosition = this.leftCollectPos;
			this.goB.transform.localPosition = this.RightCollectPos;
		}
		else
		{
			// With one slot active, that slot moves to the middle; if neither is active, goB is
			// the one moved.
			GameObject target = (!aActive) ? this.goB : this.goA;
			target.transform.localPosition = this.centerPos;
		}
	}

	private Tweener AnimateGain(GameObject go)
	{
		// Finishing the previous pulse on this object first keeps repeated collects from stacking
		// scale tweens. The yoyo grows the object to 1.5 and back over two 0.2 s loops.
		HOTween.Complete(go.GetInstanceID());
		TweenParms tweenParms = new TweenParms().Prop("localScale", Vector3.one * 1.5f).IntId(go.GetInstanceID()).Loops(2, LoopType.Yoyo).Ease(EaseType.EaseInOutQuad);
		return HOTween.To(go.transform, 0.2f, tweenParms);
	}
}
