using System;
using System.Collections;
using UnityEngine;

// Nothing is drawn: waits half the duration, swaps (onMid), waits the other half (onEnd).
public class FadeTransition : ITransition
{
	public IEnumerator ShowTransitionEffect(float duration, Action onMid, Action onEnd)
	{
		yield return new WaitForSeconds(duration * 0.5f);
		if (onMid != null)
		{
			onMid();
		}
		yield return new WaitForSeconds(duration * 0.5f);
		if (onEnd != null)
		{
			onEnd();
		}
	}
}
