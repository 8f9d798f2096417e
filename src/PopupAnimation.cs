using System.Collections;
using UnityEngine;

// Grows the popup to its size over ShowDuration each time it is shown.
public class PopupAnimation : MonoBehaviour
{
	public float ShowDuration = 0.3f;

	private Vector3 size;

	private void Awake()
	{
		size = transform.localScale;
	}

	private void OnEnable()
	{
		StartCoroutine(CoShow());
	}

	private IEnumerator CoShow()
	{
		for (float t = 0f; t < ShowDuration; t += Time.deltaTime)
		{
			transform.localScale = size * Extensions.EaseOutBack(t / ShowDuration);
			yield return null;
		}
		transform.localScale = size;
	}
}
