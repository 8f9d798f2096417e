using UnityEngine;

// One kind of piece (a component on the GameManager's object). The GameManager asks every
// definition for spawns and calls the hooks below when one of its pieces goes.
public class PieceDefinition : MonoBehaviour
{
	public int destroyScore = 20;
	// Optional prefabs per colour; a plain object with a SpriteRenderer is made for a missing one.
	public GameObject[] molds;

	public GameManager GM
	{
		get { return JMFUtils.GM; }
	}

	// Jewels have a colour and line up in matches.
	public virtual bool IsJewel
	{
		get { return false; }
	}

	// Blockers can not be swapped and break when a match is made beside them.
	public virtual bool IsBlocker
	{
		get { return true; }
	}

	public virtual bool IsSpecial
	{
		get { return false; }
	}

	// The colour of a new piece of this kind.
	public virtual int GetColorIndex()
	{
		return Random.Range(0, GameManager.COLOR_COUNT);
	}

	public GameObject GetMold(int colorIndex)
	{
		if (molds == null || molds.Length < GameManager.COLOR_COUNT)
		{
			System.Array.Resize(ref molds, GameManager.COLOR_COUNT);
		}
		int i = Mathf.Clamp(colorIndex, 0, molds.Length - 1);
		if (molds[i] == null)
		{
			GameObject go = new GameObject(GetType().Name + i);
			go.SetActive(false);
			go.transform.parent = transform;
			go.AddComponent<SpriteRenderer>();
			molds[i] = go;
		}
		return molds[i];
	}

	// A spawn in the refill at pt: this definition (or another) to place there, or null.
	public virtual PieceDefinition GetSpawnableDefinition(Point pt)
	{
		return null;
	}

	public virtual bool IsChanceOfSpawn()
	{
		return false;
	}

	// Plays the piece's destroy effect; returns how long it lasts.
	public virtual float ShowDestroyEffect(GamePiece gp)
	{
		return 0f;
	}

	// The piece is going; returns the score it gives.
	protected virtual int OnPieceDestroy(GamePiece gp, bool isByMatch)
	{
		return destroyScore;
	}

	// What a special piece does when it goes (hits around it).
	public virtual void Trigger(GamePiece gp)
	{
	}

	public int Destroy(GamePiece gp, bool isByMatch)
	{
		int score = OnPieceDestroy(gp, isByMatch);
		ShowDestroyEffect(gp);
		return score;
	}
}
