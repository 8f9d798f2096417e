// A colourless piece that clears every jewel of one colour: the colour it was swapped with, else the
// most common one.
public class RainbowPiece : PieceDefinition
{
	public RainbowPiece()
	{
		destroyScore = 100;
	}

	public override bool IsBlocker
	{
		get { return false; }
	}

	public override bool IsSpecial
	{
		get { return true; }
	}

	public override int GetColorIndex()
	{
		return -1;
	}

	public override void Trigger(GamePiece gp)
	{
		BMSoundHelper.Play("rainbow");
		int color = gp.TargetColor >= 0 ? gp.TargetColor : GM.CommonColor();
		foreach (Board b in GM.Boards)
		{
			if (b.Piece != null && b.PD.IsJewel && b.ColorIndex == color)
			{
				b.Hit();
			}
		}
	}
}
