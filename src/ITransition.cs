using System;
using System.Collections;

// A screen transition: runs onMid when the screen is covered, onEnd when it is shown again.
public interface ITransition
{
	IEnumerator ShowTransitionEffect(float duration, Action onMid, Action onEnd);
}
