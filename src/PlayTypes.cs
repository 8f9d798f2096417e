// Kinds used by levels and play. Order matters where the code indexes by (int)value:
// WORD_TYPE (WordEffect.WORDS), SJ_COMBINE_TYPE (Level.specialJewels), YETI_ATTACK_BLOCK_TYPE
// (Level.yetiAttackBlocks), LEVEL_TYPE (LevelItem.bgColors).
public enum LEVEL_TYPE
{
	NORMAL,
	ICE
}

public enum WORD_TYPE
{
	GOOD,
	GREAT,
	FANTASTIC,
	SHUFFLE,
	BONUS
}

public enum SJ_COMBINE_TYPE
{
	L,
	LL,
	LB,
	LR,
	B,
	BB,
	BR,
	R,
	RR
}

public enum YETI_ATTACK_BLOCK_TYPE
{
	RED,
	YELLOW,
	GREEN,
	BLUE,
	PURPLE,
	ORANGE,
	SPIRALSNOW,
	CAGE,
	SNOW,
	SNOWMAN
}

public enum PANEL_TYPE
{
	NONE,
	RATE,
	SHARE
}

public enum RibbonType
{
	MISSION,
	COMPLETE
}
