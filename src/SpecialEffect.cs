using UnityEngine;

// Pooled line and missile effects: each call shows the child of that name at pos, then the whole
// effect goes back to its pool after duration.
public class SpecialEffect : BMRecycler
{
	public float duration = 0.6f;

	public override void Reset()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	public void ShowEffectVertical(Vector3 pos, int colorIndex)
	{
		Show("Vertical", pos);
	}

	public void ShowEffectHorizontal(Vector3 pos, int colorIndex)
	{
		Show("Horizontal", pos);
	}

	public void ShowEffectMissileVertical(Vector3 pos)
	{
		Show("MissileVertical", pos);
	}

	public void ShowEffectMissileHorizontal(Vector3 pos)
	{
		Show("MissileHorizontal", pos);
	}

	void Show(string part, Vector3 pos)
	{
		transform.position = pos;
		Transform t = transform.Find(part);
		if (t != null)
		{
			t.gameObject.SetActive(true);
		}
		CancelInvoke("Recycle");
		Invoke("Recycle", duration);
	}
}
