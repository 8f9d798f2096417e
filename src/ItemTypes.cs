// Item kinds. Order matters where the code indexes arrays by (int)value (BuyPopupHandler's tables).
public enum BUY_ITEM_TYPE
{
	/// <summary>
	/// Root.GameData.Record.TimeUnlocked just returns MoveUnlocked, so TIME has no unlock flag of
	/// its own.
	/// </summary>
	TIME,
	MOVE,
	LINER,
	BOMB,
	RAINBOW,
	HAMMER,
	CROSS,
	SWAP,
	HMISSILE,
	VMISSILE
}

public enum BOOSTER_ITEM_TYPE
{
	LINER,
	BOMB,
	RAINBOW
}

public enum DAILY_ITEM_TYPE
{
	COIN,
	LINER,
	BOMB,
	RAINBOW
}

public enum BANK_ITEM_TYPE
{
	LIKE,
	SHARE,
	VIDEO
}

public enum REWARD_ITEM_TYPE
{
	COIN,
	LINER,
	BOMB,
	RAINBOW,
	MOVE,
	HAMMER,
	H_MISSILE,
	V_MISSILE
}

public enum PLAY_ITEM_TYPE
{
	TIME_OR_MOVE,
	HAMMER,
	BOMB,
	SWAP,
	H_MISSILE,
	V_MISSILE
}

public enum GAME_ITEM
{
	/// <summary>
	/// NONE is set to 0, so an unassigned GAME_ITEM field or default(GAME_ITEM) means no item is
	/// chosen.
	/// </summary>
	NONE = 0,
	HAMMER,
	CROSS_BOOM,
	H_MISSILE,
	V_MISSILE,
	SWAP
}

public enum GIFT_TYPE
{
	PROMOTION_GIFT,
	PUSH_GIFT
}
