/*
 * Controls when spiral snow may spawn and what its destruction does, using game relay events
 * subscribed only while enabled. Player moves raise a counter while the board is under the maximum
 * count. Once enough moves pass, IsChanceOfSpawn spends a per-move allowance. When the board
 * settles, the allowance is refilled, and the counter is reset if a spawn happened. A destruction
 * blocks spawning until then.
 */
using UnityEngine;

public class SpiralSnowPiece : PieceDefinition {
	bool spawned;
	int moveForSpiralSnow;
	int spawnableCount;
	
	public override int GetColorIndex() {
		return 0;
	}

	public static bool DestroyedThisTurn { get; private set; }

	public SpiralSnowPiece() {

	}

	void OnEnable() {
		JMFRelay.OnGameReady += OnGameReady;
		JMFRelay.OnPlayerMove += OnPlayerMove;
		JMFRelay.OnBoardStable += OnBoardStable;
	}

	void OnDisable() {
		JMFRelay.OnGameReady -= OnGameReady;
		JMFRelay.OnPlayerMove -= OnPlayerMove;
		JMFRelay.OnBoardStable -= OnBoardStable;
	}

	void OnGameReady() {
		spawned = false;
		moveForSpiralSnow = 0;
		DestroyedThisTurn = false;
		// Clamped to at least one, so a zero or negative level setting still permits one spawn per
		// move.
		spawnableCount = Mathf.Max (1, GM.CurrentLevel.spiralSnowSpawnCountPerMove);
	}

	void OnPlayerMove() {
		if (SpiralSnow.TotalCount < Mathf.Max(1, JMFUtils.GM.CurrentLevel.maxSpiralSnowCount)) {
			moveForSpiralSnow++;
		}
	}

	void OnBoardStable() {
		DestroyedThisTurn = false;

		spawnableCount = Mathf.Max(1, GM.CurrentLevel.spiralSnowSpawnCountPerMove);
		if (spawned) {
			moveForSpiralSnow = 0;
			spawned = false;
		}
	}

	protected override int OnPieceDestroy (GamePiece gp, bool isByMatch) {
		DestroyedThisTurn = true;
		
		BMSoundHelper.Play("spiralsnow_destroy", false, 1f);
		// Yeti levels launch an attack ball with the destroyed piece's sprite instead of calling
		// GM.IncreaseSpiralSnow.
		if(JMFUtils.GM.CurrentLevel.isYetiGame)	{
			if(JMFUtils.GM.CurrentLevel.yetiAttackBlocks[(int)YETI_ATTACK_BLOCK_TYPE.SPIRALSNOW] && Yeti.Current != null) {
				YetiAttackBall attackBall = BMPool.GetItem<YetiAttackBall>("YetiAttackBall",JMFUtils.GM.transform);
				attackBall.SetSprite(gp.PD.GetMold(gp.ColorIndex).GetComponent<SpriteRenderer>().sprite);
				attackBall.transform.position = gp.Owner.Position;
				attackBall.Play(gp.GO.transform.localScale,gp.ColorIndex);
			}
		} else {
			GM.IncreaseSpiralSnow (gp);
		}
		return destroyScore;
	}

	public override PieceDefinition GetSpawnableDefinition(Point pt) {
		if (!JMFUtils.GM.CurrentLevel.enableSpiralSnow) {
			return null;
		}
		if (IsChanceOfSpawn ()) {
			return this;
		} else {
			return null;
		}
	}

	public override bool IsChanceOfSpawn() {
		if (DestroyedThisTurn) {
			return false;
		}

		// With movePerSpiralSnow 3, for example, spawning is allowed only from the third counted
		// move on.
		if(JMFUtils.GM.CurrentLevel.movePerSpiralSnow > moveForSpiralSnow) {
			return false;
		}

		if( SpiralSnow.TotalCount >= Mathf.Max(1, JMFUtils.GM.CurrentLevel.maxSpiralSnowCount) ) {
			return false;
		}

		// Below the minimum, spawns go ahead even after spawnableCount reaches zero, which can
		// push it negative. Otherwise the per-move allowance limits them.
		if(SpiralSnow.TotalCount < Mathf.Max(1, JMFUtils.GM.CurrentLevel.minSpiralSnowCount)) {
			spawnableCount--;
			spawned = true;

			return true;
		} else if(spawnableCount > 0) {
			spawnableCount--;
			spawned = true;

			return true;
		}

		return false;
	}

	public override float ShowDestroyEffect (GamePiece gp) {
		ParticlePlayer p = BMPool.GetItem<ParticlePlayer>("SpiralCrash", null);
		p.transform.position = gp.Position;
		p.Play ();
		return 0.20f;
	}
}
