/*
 * Plays an intro logo in which a background, a title, five fruit, a ribbon and a shine scale and
 * fade in on one timed sequence. Play first finishes any running sequence, then hides everything
 * with Init, and starts the sequence 0.3 seconds later. Stop only finishes the sequence. The
 * sequence carries the id LogoAnimation so that both methods can find it.
 */
using UnityEngine;
using Holoville.HOTween;

public class LogoAnimation : MonoBehaviour {
    public tk2dSprite bg;
    public tk2dSprite fruitsmania;

    public GameObject strawberry;
    public GameObject apple;
    public GameObject banana;
    public GameObject blueberry;
    public GameObject grape;

    public tk2dSprite ribbon;
    public GameObject shine;

    public void Play()
    {
        // Completing before Init matters: HOTween.Complete jumps tweens to their end values, so
        // doing it afterwards would leave the logo fully shown instead of hidden.
        StopAnimateLogo();
        Init();
        Invoke("StartAnimateLogo", .3f);
    }

    public void Stop()
    {
        StopAnimateLogo();
    }

    void Init()
    {
        bg.gameObject.transform.localScale = Vector3.zero;
        bg.color = new Color(1, 1, 1, 0);

        fruitsmania.gameObject.transform.localScale = Vector3.zero;
        fruitsmania.color = new Color(1, 1, 1, 0);

        strawberry.transform.localScale = Vector3.zero;
        apple.transform.localScale = Vector3.zero;
        banana.transform.localScale = Vector3.zero;
        blueberry.transform.localScale = Vector3.zero;
        grape.transform.localScale = Vector3.zero;

        // Only the x scale starts at zero, so the ribbon widens sideways rather than growing from
        // a point.
        ribbon.gameObject.transform.localScale = new Vector3(0, 1, 1);
        ribbon.color = new Color(1, 1, 1, 0);

        shine.transform.localScale = Vector3.zero;
    }

    void StartAnimateLogo()
    {
        // The timeline puts the background at 0, the title at 0.3, the fruit from 0.6 to 0.9, the
        // ribbon at 1.3 and the shine at 1.5. Each tween lasts 0.5 seconds, so the sequence ends
        // at 2.0 seconds.
        Sequence s = new Sequence(new SequenceParms().Id("LogoAnimation"));

        s.Insert(0, HOTween.To(bg.gameObject.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(0, HOTween.To(bg, .5f, new TweenParms()
            .Prop("color", new Color(1, 1, 1, 1))));


        s.Insert(.3f, HOTween.To(fruitsmania.gameObject.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(.3f, HOTween.To(fruitsmania, .5f, new TweenParms()
            .Prop("color", new Color(1, 1, 1, 1))));


        s.Insert(.6f, HOTween.To(strawberry.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(.7f, HOTween.To(apple.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(.8f, HOTween.To(grape.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(.9f, HOTween.To(banana.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(.9f, HOTween.To(blueberry.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(1.3f, HOTween.To(ribbon.gameObject.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Insert(1.3f, HOTween.To(ribbon, .5f, new TweenParms()
            .Prop("color", new Color(1, 1, 1, 1))));


        s.Insert(1.5f, HOTween.To(shine.transform, .5f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutElastic, 0, 0.4f)));

        s.Play();
    }
    void StopAnimateLogo()
    {
        // Complete is used rather than a kill, so an interrupted logo snaps to its finished look
        // instead of freezing part way.
        HOTween.Complete("LogoAnimation");
    }
}
