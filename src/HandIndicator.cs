/*
 * While the object is enabled, bobs a pointer one unit down and back in an endless yoyo and
 * reports this through Showing.
 */
using UnityEngine;
using Holoville.HOTween;

public class HandIndicator : MonoBehaviour 
{
	Vector3 originalPos = Vector3.zero;
	Vector3 targetPos = Vector3.zero;
	
	public bool Showing{get;private set;}

	void Awake()
	{
		originalPos = transform.localPosition;
		targetPos = originalPos + Vector3.down;
	}
	
	void OnEnable()
	{
		Showing = true;
		transform.localPosition = originalPos;
		// Tagging the tween with the instance ID lets OnDisable kill only this object's bob.
		TweenParms tp = new TweenParms()
			.Prop("localPosition", targetPos)
			.IntId(transform.GetInstanceID())
			.Ease(EaseType.EaseOutCirc)
			.Loops(-1, LoopType.Yoyo);
		HOTween.To(transform, 0.3f, tp);
	}
	
	void OnDisable()
	{
		HOTween.Kill(transform.GetInstanceID());
		
		Showing = false;
	}
}
