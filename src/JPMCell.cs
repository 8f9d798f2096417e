using UnityEngine;

// The cell object of a playable board place; a piece's JPMBlock falls into the next playable cell
// below (Below, Distance away) while that one is free.
public class JPMCell : MonoBehaviour
{
	public Board Board;
	public JPMCell Below;
	public float Distance;

	public bool CanDrop()
	{
		return Below != null && Below.Board.Piece == null;
	}

	public void Drop()
	{
		GamePiece gp = Board.Piece;
		if (gp == null || !CanDrop())
		{
			return;
		}
		Board.Piece = null;
		Below.Board.Piece = gp;
		gp.Owner = Below.Board;
		gp.Block.Cell = Below;
		Transform tf = gp.GO.transform;
		Vector3 pos = tf.localPosition;
		pos.y += Distance;
		tf.parent = Below.transform;
		tf.localPosition = pos;
	}
}
