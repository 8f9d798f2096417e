/*
 * Plays a sprite character's idle animation and, once StartAnimation runs, every animationPeriod
 * seconds picks a random dance or wink clip. It returns to idle when the clip completes or, for a
 * dance, after three seconds of play.
 */
using UnityEngine;

public class EllyAnimationManager : MonoBehaviour {
	
	public tk2dSpriteAnimator animator;
	public float animationPeriod = 10;
	
	private float elapseTime;
	private float playTime;
	private bool isDancing;
	/// <summary>
	/// Starts true, so Update does nothing until StartAnimation is called.
	/// </summary>
	private bool isStop = true;

	void Awake () 
	{
	
	}

	void Start () 
	{
	
	}

	void Update () 
	{
		if(isStop)
		return;
		
		if(isDancing)
			playTime += Time.deltaTime;
		
		elapseTime += Time.deltaTime;
		
		// Caps a dance at three seconds of playTime even if the clip runs longer; a wink has no
		// such cap.
		if(isDancing && playTime > 3.0f)
		{
			isDancing = false;
			// Not StopAnimation: that stopped the periodic animations for good after a dance.
			playTime = 0.0f;
			animator.Play("Idle");
		}
			
		if(elapseTime > animationPeriod)
		{
			ShowAnimation();
		}
	}
	
	public void ShowAnimation()
	{
		elapseTime = 0.0f;
		animator.Stop();
		
		// The int overload excludes the upper bound, so value is 0 (dance) or 1 (wink) with
		// roughly even odds.
		int value = UnityEngine.Random.Range(0, 2);
		
		if(value == 0)
		{
			isDancing = true;
			animator.Play("Dance");
			animator.AnimationCompleted = OnAnimatorCompleted;
		}
		else if(value == 1)
		{
			animator.Play("Wink");
			animator.AnimationCompleted = OnAnimatorCompleted;
		}
	}
	
	public void StartAnimation()
	{
		isStop = false;
		animator.Play("Idle");
	}
	
	public void StopAnimation()
	{	
		isStop = true;
		isDancing = false;
		elapseTime = 0.0f;
		playTime = 0.0f;
		animator.Stop();
	}
	
	private void OnAnimatorCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip aniClip)
	{
		animator.Play("Idle");
		// Clearing the handler makes it fire once per chosen clip, so the Idle clip never triggers
		// it.
		animator.AnimationCompleted = null;
		playTime = 0.0f;
	}
}
