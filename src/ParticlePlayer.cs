using UnityEngine;

// A pooled particle effect: Play starts its particle systems and returns it to its pool after duration.
public class ParticlePlayer : BMRecycler
{
	public float duration = 1f;

	public void Play()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			ps.Play();
		}
		CancelInvoke("Recycle");
		Invoke("Recycle", duration);
	}
}
