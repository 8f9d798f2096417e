/*
 * Animates a fork item: a fork sprite flies from one world position to another while growing, then
 * squashes and fades. At the target it sets off a flash, a sound, particles and an expanding,
 * fading pop effect. Fork starts the coroutine, which places every effect at position2 before
 * anything shows. The callback is called about 1.95 seconds later (0.7 + 0.1 + 0.05 + 0.1 + 1).
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class ForkPrefab : BMRecycler {
    public GameObject forkRoot;
    public tk2dSprite forkImg;
    public ParticleSystem particle1;
    public ParticleSystem particle2;
    public GameObject popEffect;
    public GameObject popBig;

    public override void Reset()
    {
        base.Reset();
    }
    public void Fork(Vector3 position1, Vector3 position2, System.Action callback)
    {
        StartCoroutine(coForkAnimation(position1, position2, callback));
    }
    IEnumerator coForkAnimation(Vector3 position1, Vector3 position2, System.Action callback)
    {
        popEffect.SetActive(false);
        popBig.SetActive(false);
        // popBig is drawn at 0.3 alpha and shown for only 0.05 seconds below, which gives a brief
        // flash.
        popBig.renderer.material.color = new Color(1f,1f,1f, .3f);

        popBig.transform.position = position2;
        popEffect.transform.position = position2;

        forkRoot.transform.position = position1;
        forkRoot.transform.localScale = Vector3.one;
        forkImg.color = new Color(1, 1, 1, 1);

        HOTween.To(forkRoot.transform, .7f, (new TweenParms())
            .Prop("position", position2));

        HOTween.To(forkRoot.transform, .7f, (new TweenParms())
            .Prop("localScale", Vector3.one * 3));

        yield return new WaitForSeconds(.7f);

        // This starts 0.7 seconds in, once the flight and the growth to three times size have
        // finished.
        HOTween.To(forkRoot.transform, .2f, (new TweenParms())
            .Prop("localScale", new Vector3(.7f, .7f, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.15f));

        yield return new WaitForSeconds(.1f);

        HOTween.To(forkImg, .2f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 0)));

        popBig.SetActive(true);

        yield return new WaitForSeconds(.05f);

        popBig.SetActive(false);

        yield return new WaitForSeconds(.1f);

        PopEffect();

        yield return new WaitForSeconds(1);

        if(callback != null)
            callback();
    }

    void PopEffect()
    {
        BMSoundHelper.Play("item_fork", false, 1f);

        ParticleOnShot();

        popEffect.SetActive(true);

        // The pop effect grows from zero to twice its size while fading from white to transparent
        // over one second, which matches the final wait in the coroutine.
        popEffect.transform.localScale = Vector3.zero;
        popEffect.renderer.material.color = Color.white;

        HOTween.To(popEffect.renderer.material, 1, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 0)));

        HOTween.To(popEffect.transform, 1, (new TweenParms())
            .Prop("localScale", Vector3.one * 2));
    }

    void ParticleOnShot()
    {
        particle1.Play();
        particle2.Play();
    }
}
