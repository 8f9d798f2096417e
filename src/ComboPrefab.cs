/*
 * Plays a short combo badge animation on a sprite and reports back through a callback once the
 * sprite has vanished, about 1.1 seconds after the call.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class ComboPrefab : MonoBehaviour {
    public tk2dSprite comboImg;

    public void Combo(System.Action callback)
    {
        StartCoroutine(coComboAnimation(callback));
    }
    IEnumerator coComboAnimation(System.Action callback)
    {
        // Start invisible, collapsed and centred, so that repeated calls replay from the same
        // pose.
        comboImg.color = new Color(1, 1, 1, 0);
        comboImg.transform.localScale = new Vector3(0, 0, 1);
        comboImg.transform.localPosition = new Vector3(0, 0, 0);

        HOTween.To(comboImg.transform, .7f, (new TweenParms())
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutBounce));

        HOTween.To(comboImg, .7f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 1))
            .Ease(EaseType.EaseOutBounce)); 

        yield return new WaitForSeconds(1);

        // After the one-second hold, the sprite rises two units while fading out over 0.1 seconds.
        HOTween.To(comboImg.transform, .1f, (new TweenParms())
            .Prop("localPosition", Vector3.up * 2));

        HOTween.To(comboImg, .1f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 0)));

        yield return new WaitForSeconds(.1f);

        if(callback != null)
            callback();
    }
}
