/*
 * Plays the level-complete banner. The banner, two star backgrounds and a shine pop in together,
 * and the shine spins without end. Once the pop-in ends, the star backgrounds start to pulse, and
 * the banner finally flies off upward. The coroutine drives this timeline with waits and hands the
 * star pulsing to StartFadeInOutAnimation. The callback fires about 3.3 seconds after Complete is
 * called (0.7 + 0.6 + 2).
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class CompletePrefab : MonoBehaviour {
    public tk2dSprite completeImg;
    public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
    public tk2dSprite shine;
    public GameObject coloredPapaer;

    public void Complete(System.Action callback)
    {
        StartCoroutine(coCompleteAnimation(callback));
    }
    IEnumerator coCompleteAnimation(System.Action callback)
    {
        completeImg.color = new Color(1, 1, 1, 0);
        completeImg.transform.localScale = new Vector3(0, 0, 1);
        completeImg.transform.localPosition = new Vector3(0, 0, 0);

        clearstarbg.color = new Color(1, 1, 1, 0);
        clearstarbg2.color = new Color(1, 1, 1, 0);

        shine.color = new Color(1, 1, 1, 0);

        HOTween.To(completeImg.transform, .7f, (new TweenParms())
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutBounce));

        HOTween.To(completeImg, .7f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 1))
            .Ease(EaseType.EaseOutBounce));
        
        HOTween.To(clearstarbg, .7f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 1))
            .Ease(EaseType.EaseOutBounce));

        HOTween.To(clearstarbg2, .7f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 1))
            .Ease(EaseType.EaseOutBounce));

        HOTween.To(shine, .7f, (new TweenParms())
            .Prop("color", new Color(1, 1, 1, 1))
            .Ease(EaseType.EaseOutBounce));
        
        // Turns the shine to 180 degrees on z over 10 seconds and repeats without end, so it keeps
        // turning for as long as the object exists.
        HOTween.To(shine.transform, 10f, (new TweenParms())
            .Prop("eulerAngles", new Vector3(0, 0, 180))
            .Loops(-1));

        yield return new WaitForSeconds(.7f);

        StartFadeInOutAnimation();

        yield return new WaitForSeconds(.6f);

        HOTween.To(completeImg.transform, .3f, (new TweenParms())
            .Prop("localPosition", Vector3.up * 20)
            .Ease(EaseType.EaseInBack));

        yield return new WaitForSeconds(2);

        if(callback != null)
            callback();
    }

    void StartFadeInOutAnimation()
    {
        // Full alpha is set first so that each pulse starts from the value the pop-in ended on.
        clearstarbg.color = new Color(1, 1, 1, 1f);
        clearstarbg2.color = new Color(1, 1, 1, 1f);

        Sequence seq1 = new Sequence(new SequenceParms().Loops(-1).Id("clearstarbg"));
        // Each sequence fades to 0.3 alpha and back, looping forever. The second sequence uses
        // 1.2-second halves, so its 2.4-second cycle drifts out of step with the first sequence's
        // 2-second cycle.
        seq1.Insert(0, HOTween.To(clearstarbg, 1f, "color", new Color(1, 1, 1, .3f)));
        seq1.Insert(1f, HOTween.To(clearstarbg, 1f, "color", new Color(1, 1, 1, 1f)));
        seq1.Play();

        Sequence seq2 = new Sequence(new SequenceParms().Loops(-1).Id("clearstarbg2"));
        seq2.Insert(0, HOTween.To(clearstarbg2, 1.2f, "color", new Color(1, 1, 1, .3f)));
        seq2.Insert(1.2f, HOTween.To(clearstarbg2, 1.2f, "color", new Color(1, 1, 1, 1f)));
        seq2.Play();
    }
}
