/*
 * Shows a combo, shuffle or bonus word sprite as a timed animation and then runs an optional
 * callback. ShowWord picks the sprite, sound and scale for the word type and starts one of two
 * coroutines. The short combo path pops the word in and flicks it away. The bonus path also fades
 * in star and shine layers, sets them pulsing and rotating, and lifts the word out before calling
 * back.
 */
using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class WordEffect : BMRecycler
{
	public tk2dSprite image;
	public tk2dSprite clearstarbg;
	public tk2dSprite clearstarbg2;
	public tk2dSprite shine;
	public GameObject coloredPapaer;
	public GameObject shineRoot;
	
	private static readonly string[] WORDS = new []{"yummy", "tasty", "delicious", "shuffling", "fruits-party"};
	private float delay = 0.8f;
	private float wordMoveTime = 1.1f;
	
	public override void Reset()
	{
		base.Reset();
		this.transform.localPosition = Vector3.zero;
		// Alpha 0 keeps a recycled instance invisible until ShowWord fades it in again.
		image.color = new Color(1f, 1f, 1f, 0f);
	}

	public void ShowWord (WORD_TYPE wordType, Action callback = null)
	{
		Vector3 targetPos = Vector3.zero;
		this.transform.localPosition = targetPos;
		image.color = new Color(1f, 1f, 1f, 0f);
		// The enum value is cast straight to an index into WORDS, so it must fall in 0..4 or the
		// lookup throws.
		image.spriteName = WORDS[(int)wordType];
		if (wordType == WORD_TYPE.SHUFFLE) {
			this.delay = 0.8f;
			this.wordMoveTime = 1.1f;
			BMSoundHelper.Play("change_block", false, 1f);
			shineRoot.SetActive(false);
			image.scale = Vector3.one * 0.55f;
			coloredPapaer.SetActive(false);
			StartCoroutine(CoComboAnimation(callback));
		} else if (wordType == WORD_TYPE.BONUS) {
			this.delay = 3f;
			this.wordMoveTime = 3.5f;
			BMSoundHelper.Play("bonus_time", false, 1f);
			shineRoot.SetActive(true);
			image.scale = Vector3.one * 1f;
			StartCoroutine(CoCompleteAnimation(callback));
		} else {
			this.delay = 0.8f;
			this.wordMoveTime = 1.1f;
			// The sound name is built from the same entry, e.g. index 0 gives "combo_yummy".
			BMSoundHelper.Play("combo_" + WORDS[(int)wordType], false, 1f);
			shineRoot.SetActive(false);
			image.scale = Vector3.one * 0.8f;
			coloredPapaer.SetActive(false);
			StartCoroutine(CoComboAnimation(callback));
		}
	}
	
	/// <summary>
	/// Timeline: scale and alpha bounce in over 0.7s. At 1s the word starts a 0.1s rise of 3 units
	/// while fading out. The callback runs at about 1.1s.
	/// </summary>
	private IEnumerator CoComboAnimation (Action callback)
	{
		image.color = new Color(1f, 1f, 1f, 0f);
		// Z stays 1 so only X and Y grow from zero.
		image.transform.localScale = new Vector3(0f, 0f, 1f);
		image.transform.localPosition = Vector3.zero;
		HOTween.To(image.transform, 0.7f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		HOTween.To(image, 0.7f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		yield return new WaitForSeconds(1f);
		HOTween.To(image.transform, 0.1f, new TweenParms().Prop("localPosition", Vector3.up * 3f));
		HOTween.To(image, 0.1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
		yield return new WaitForSeconds(0.1f);
		if (callback != null) {
			callback();
		}
	}
	
	/// <summary>
	/// Timeline: everything fades in by 0.7s, then the star layers start pulsing. At 1.3s the word
	/// lifts 20 units with EaseInBack. The callback runs at about 3.3s.
	/// </summary>
	private IEnumerator CoCompleteAnimation (Action callback)
	{
		image.color = new Color(1f, 1f, 1f, 0f);
		image.transform.localScale = new Vector3(0f, 0f, 1f);
		image.transform.localPosition = Vector3.zero;
		clearstarbg.color = new Color(1f, 1f, 1f, 0f);
		clearstarbg2.color = new Color(1f, 1f, 1f, 0f);
		shine.color = new Color(1f, 1f, 1f, 0f);
		HOTween.To(image.transform, 0.7f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		HOTween.To(image, 0.7f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		HOTween.To(clearstarbg, 0.7f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		HOTween.To(clearstarbg2, 0.7f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		HOTween.To(shine, 0.7f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseOutBounce));
		// Loops(-1) repeats without end, turning the shine 180 degrees every 10s.
		HOTween.To(shine.transform, 10.0f, new TweenParms().Prop("eulerAngles", new Vector3(0f, 0f, 180f)).Loops(-1));
		yield return new WaitForSeconds(0.7f);
		StartFadeInOutAnimation();
		yield return new WaitForSeconds(0.6f);
		HOTween.To(image.transform, 0.3f, new TweenParms().Prop("localPosition", Vector3.up * 20f).Ease(EaseType.EaseInBack));
		yield return new WaitForSeconds(2f);
		if (callback != null) {
			callback();
		}
	}
	
	private void StartFadeInOutAnimation ()
	{
		// Both layers are forced to full alpha so each pulse starts from 1.
		clearstarbg.color = new Color(1f, 1f, 1f, 1f);
		clearstarbg2.color = new Color(1f, 1f, 1f, 1f);
		Sequence seqClearstarbg = new Sequence(new SequenceParms().Loops(-1).Id("clearstarbg"));
		seqClearstarbg.Insert(0f, HOTween.To(clearstarbg, 1f, "color", new Color(1f, 1f, 1f, 0.3f)));
		// The second tween is inserted at 1s, right after the first ends, giving a 2s cycle of 1
		// to 0.3 to 1.
		seqClearstarbg.Insert(1f, HOTween.To(clearstarbg, 1f, "color", new Color(1f, 1f, 1f, 1f)));
		seqClearstarbg.Play();
		Sequence seqClearStarbg2 = new Sequence(new SequenceParms().Loops(-1).Id("clearstarbg2"));
		// The 1.2s halves give a 2.4s cycle, so the two layers drift out of step.
		seqClearStarbg2.Insert(0f, HOTween.To(clearstarbg2, 1.2f, "color", new Color(1f, 1f, 1f, 0.3f)));
		seqClearStarbg2.Insert(1.2f, HOTween.To(clearstarbg2, 1.2f, "color", new Color(1f, 1f, 1f, 1f)));
		seqClearStarbg2.Play();
	}
}
