// A jewel that clears its row (or its column when vertical) when it goes.
public class LinePiece : JewelPiece
{
	public bool vertical;

	public LinePiece()
	{
		destroyScore = 60;
	}

	public override bool IsSpecial
	{
		get { return true; }
	}

	public override void Trigger(GamePiece gp)
	{
		Point pt = gp.Owner.PT;
		SpecialEffect effect = GM.GetEffect<SpecialEffect>("SpecialEffect");
		if (effect != null)
		{
			if (vertical)
			{
				effect.ShowEffectVertical(gp.Owner.Position, gp.ColorIndex);
			}
			else
			{
				effect.ShowEffectHorizontal(gp.Owner.Position, gp.ColorIndex);
			}
		}
		BMSoundHelper.Play("line");
		for (int i = 0; i < 9; i++)
		{
			GM[vertical ? pt.X : i, vertical ? i : pt.Y].Hit();
		}
	}
}
