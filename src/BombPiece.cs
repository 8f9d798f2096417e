// A jewel that clears the 3x3 around it when it goes.
public class BombPiece : JewelPiece
{
	public BombPiece()
	{
		destroyScore = 80;
	}

	public override bool IsSpecial
	{
		get { return true; }
	}

	public override void Trigger(GamePiece gp)
	{
		Point pt = gp.Owner.PT;
		BMSoundHelper.Play("bomb");
		for (int x = pt.X - 1; x <= pt.X + 1; x++)
		{
			for (int y = pt.Y - 1; y <= pt.Y + 1; y++)
			{
				Board b = GM.GetBoard(x, y);
				if (b != null)
				{
					b.Hit();
				}
			}
		}
	}
}
