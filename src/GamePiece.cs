using UnityEngine;

// A piece on the board: its kind (PD), colour, the cell it lies in (Owner) and its object.
public class GamePiece
{
	public PieceDefinition PD;
	public int ColorIndex;
	public Board Owner;
	public GameObject GO;
	public JPMBlock Block;
	// For a rainbow: the colour it clears (the one it was swapped with), -1 for none.
	public int TargetColor = -1;
	internal bool Destroyed;
	// Already counted toward a special jewel goal (as part of a combination).
	internal bool Counted;

	public Vector3 Position
	{
		get { return GO.transform.position; }
	}
}
