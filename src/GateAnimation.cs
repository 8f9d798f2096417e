/*
 * Runs a looping gate effect on a set of sprites: each gate grows, rises, and fades in and out
 * over and over. Start times are staggered so that the gates cycle one after another. OnEnable
 * puts every gate back to its start pose and then starts the stagger coroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GateAnimation : MonoBehaviour {
    public tk2dSprite[] gates;

    void OnEnable()
    {
        StopCoroutine(coStartAnimation());

        for (int i = 0; i < gates.Length; i++)
        {
            // The ids carry this object's instance id, so only this object's gate tweens are
            // killed.
            HOTween.Kill(gameObject.GetInstanceID().ToString() + "_i_1");
            HOTween.Kill(gameObject.GetInstanceID().ToString() + "_i_2");
            HOTween.Kill(gameObject.GetInstanceID().ToString() + "_i_3");

            gates[i].transform.localScale = new Vector3(.6f, .6f, .64f);
            gates[i].transform.localPosition = new Vector3(.08f, .2f, -1);
            gates[i].color = new Color(1, 1, 1, 0);
        }

        StartCoroutine(coStartAnimation());
    }

    void OnDisable()
    {
        StopCoroutine(coStartAnimation());
    }

    IEnumerator coStartAnimation()
    {
        float time = 5;
        for (int i = 0; i < gates.Length; i++)
        {
            HOTween.To(gates[i].gameObject.transform, time, (new TweenParms())
                .Prop("localScale", new Vector3(1.2f, 1.2f, 1))
                .Loops(-1)
                .Id(gameObject.GetInstanceID().ToString() + "_i_1"));

            HOTween.To(gates[i].gameObject.transform, time, (new TweenParms())
                .Prop("localPosition", new Vector3(.08f, 1.0f, -1.1f))
                .Loops(-1)
                .Id(gameObject.GetInstanceID().ToString() + "_i_2"));

            // The yoyo runs at half the period, so each gate fades in and then out once per
            // 5-second scale-and-rise loop.
            HOTween.To(gates[i], time / 2, (new TweenParms())
                .Prop("color", new Color(1, 1, 1, 1))
                .Loops(-1, LoopType.Yoyo)
                .Id(gameObject.GetInstanceID().ToString() + "_i_3"));
            // Starts are spaced evenly over one cycle: with four gates, they are 5 / 4 = 1.25
            // seconds apart.
            yield return new WaitForSeconds(time / gates.Length);
        }

    }

}
