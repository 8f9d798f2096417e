using UnityEngine;

// A plain jewel of colours 0 to 5: counted for the colour goals, thrown at the yeti when its colour
// is one of the level's yeti attack blocks.
public class JewelPiece : PieceDefinition
{
	public override bool IsJewel
	{
		get { return true; }
	}

	public override bool IsBlocker
	{
		get { return false; }
	}

	protected override int OnPieceDestroy(GamePiece gp, bool isByMatch)
	{
		GM.CollectJewel(gp);
		bool[] attack = GM.CurrentLevel.yetiAttackBlocks;
		if (GM.CurrentLevel.isYetiGame && attack != null && gp.ColorIndex >= 0 && gp.ColorIndex < attack.Length
			&& attack[gp.ColorIndex] && Yeti.Current != null)
		{
			YetiAttackBall ball = GM.GetEffect<YetiAttackBall>("YetiAttackBall");
			if (ball != null)
			{
				ball.SetSprite(GetMold(gp.ColorIndex).GetComponent<SpriteRenderer>().sprite);
				ball.transform.position = gp.Owner.Position;
				ball.Play(gp.GO.transform.localScale, gp.ColorIndex);
			}
		}
		return destroyScore;
	}
}
