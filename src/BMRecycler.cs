using UnityEngine;

// A pooled object: BMPool calls Reset before reuse and Release when it is abandoned.
public class BMRecycler : MonoBehaviour
{
	public virtual void Reset()
	{
	}

	public virtual void Release()
	{
	}

	public void Recycle()
	{
		BMPool.Abandon(gameObject);
	}
}
