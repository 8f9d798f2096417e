/*
 * Pooled ghost effect: Play animates the sprite while tweens grow it to double size and fade it
 * in, hold, then shrink and fade it out, and finally resets the animation frame. Reset restores
 * transparency and unit scale for reuse.
 */
using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

public class GhostEffect : BMRecycler
{
	public tk2dSprite sprite;

	private tk2dSpriteAnimator animator;

	private void Awake()
	{
		animator = sprite.GetComponent<tk2dSpriteAnimator>();
	}

	public override void Reset()
	{
		base.Reset();
        sprite.color = new Color(1f, 1f, 1f, 0f);
		transform.localScale = Vector3.one;
	}

	public void Play()
	{
		animator.Play();
		Sequence sequence = DOTween.Sequence();
		sequence.Append(transform.DOScale(2f, 0.5f).SetEase(Ease.InOutCubic));
		sequence.Insert(0f, DOTween.To(() => sprite.color, delegate(ColorWrapper x)
		{
			sprite.color = x;
		}, Color.white, 0.5f));
		sequence.AppendInterval(1.5f);
		sequence.Append(transform.DOScale(0f, 0.2f).SetEase(Ease.InOutQuart));
		// Placed at 2 s, after the 0.5 s grow and the 1.5 s hold, so the fade-out runs alongside
		// the 0.2 s shrink.
		sequence.Insert(2f, DOTween.To(() => sprite.color, delegate(ColorWrapper x)
		{
			sprite.color = x;
		}, new Color(1f, 1f, 1f, 0f), 0.2f));
		sequence.OnComplete(delegate
		{
			animator.StopAndResetFrame();
		});
	}
}
