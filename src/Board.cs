using UnityEngine;

// One of the 81 places of the 9x9 board: its panel (PND), the piece lying there and its neighbours.
public class Board
{
	public readonly Point PT;
	public Panel PND;
	public GamePiece Piece;
	public JPMCell Cell;
	// False for EmptyPanel and yeti cave places: no piece lies or falls there.
	public bool Playable;
	private readonly GameManager gm;

	public Board(GameManager gm, Point pt)
	{
		this.gm = gm;
		PT = pt;
	}

	// World position of the cell's centre.
	public Vector3 Position
	{
		get { return gm.transform.position + new Vector3((PT.X - 4) * gm.Size, (PT.Y - 4) * gm.Size, 0f); }
	}

	public PieceDefinition PD
	{
		get { return Piece != null ? Piece.PD : null; }
	}

	public int ColorIndex
	{
		get { return Piece != null ? Piece.ColorIndex : -1; }
	}

	// The neighbour in that direction, null at the edge.
	public Board this[JMF_DIRECTION direction]
	{
		get
		{
			switch (direction)
			{
				case JMF_DIRECTION.UP:
					return gm.GetBoard(PT.X, PT.Y + 1);
				case JMF_DIRECTION.DOWN:
					return gm.GetBoard(PT.X, PT.Y - 1);
				case JMF_DIRECTION.LEFT:
					return gm.GetBoard(PT.X - 1, PT.Y);
				default:
					return gm.GetBoard(PT.X + 1, PT.Y);
			}
		}
	}

	// Destroys the piece lying here, if any.
	public void Hit()
	{
		gm.HitBoard(this, false);
	}

	public void Hit(float delay)
	{
		gm.HitLater(this, delay);
	}
}
