/*
 * Fades a clear-popup button in. ResetButton completes running fades, turns the collider off and
 * makes the sprite, plus the optional text and image, fully transparent. FadeIn then tweens each
 * one to opaque white with an InQuad ease. Each tween carries its object's instance id, which lets
 * ResetButton complete it by that id. FadeIn leaves the collider off; ClearPopupHandler enables it
 * after all buttons have faded.
 */
using UnityEngine;

using DG.Tweening;


public class ClearPopupButton : MonoBehaviour
{
	public BoxCollider buttonCollider;
	public tk2dSprite buttonSprite;
	public tk2dTextMesh textSprite;
	public tk2dSprite imageSprite;

	public void ResetButton()
	{
		DOTween.Complete(buttonSprite.gameObject.GetInstanceID());
		this.buttonCollider.enabled = false;
		this.buttonSprite.color = new Color(255/255f, 255/255f, 255/255f, 0);
		if (this.textSprite != null)
		{
			DOTween.Complete(textSprite.gameObject.GetInstanceID());
			this.buttonCollider.enabled = false;
			this.textSprite.color = new Color(255/255f, 255/255f, 255/255f, 0);
		}
		if (this.imageSprite != null)
		{
			DOTween.Complete(imageSprite.gameObject.GetInstanceID());
			this.buttonCollider.enabled = false;
			this.imageSprite.color = new Color(255/255f, 255/255f, 255/255f, 0);
		}
	}

	public void FadeIn(float duration)
	{
		ResetButton();

		// The locals give each lambda its own captured target.
		tk2dSprite bSprite = buttonSprite;
		DOTween.To(() => bSprite.color, x => bSprite.color = x, Color.white, duration)
			.SetEase(Ease.InQuad).SetId(bSprite.gameObject.GetInstanceID());
		if (textSprite != null)
		{
			tk2dTextMesh tSprite = textSprite;
			DOTween.To(() => tSprite.color, x => tSprite.color = x, Color.white, duration)
				.SetEase(Ease.InQuad).SetId(tSprite.gameObject.GetInstanceID());
		}
		if (imageSprite != null)
		{
			tk2dSprite iSprite = imageSprite;
			DOTween.To(() => iSprite.color, x => iSprite.color = x, Color.white, duration)
				.SetEase(Ease.InQuad).SetId(iSprite.gameObject.GetInstanceID());
		}
	}
}
