using System;

// The core's events. Plain delegate fields (not events), so listeners may test them against null.
public static class JMFRelay
{
	public static Action OnGameReady;
	public static Action OnPlayerMove;
	public static Action OnBoardStable;
	public static Action OnShuffle;
	public static Action OnStartBonus;
	public static Action<Point> OnClickPanel;
	public static Action<Point> OnClickPiece;
	public static Action<int> OnFinishCombo;
	public static Func<bool, int, int, int> OnGameOver;
	public static Action<int, int> OnCollectJewel;
	public static Action OnChangeRemainShadeForDisplay;
	public static Action<int> OnChangeRemainSnowman;
	public static Action<int> OnChangeRemainSpiralSnow;
	public static Action<int> OnChangeRemainCage;
	public static Action<int> OnChangeRemainSnow;
	public static Action<int> OnChangeRemainPenguinForDisplay;
	public static Action<int> OnChangeYetiHealth;
	public static Action<TREASURE_TYPE, int> OnCollectTreasureForDisplay;
	public static Action<SJ_COMBINE_TYPE, int> OnCollectSpecialJewel;

	// For the host's part (tests): drops every listener, e.g. those of objects an engine reset destroyed.
	public static void Reset()
	{
		foreach (System.Reflection.FieldInfo f in typeof(JMFRelay).GetFields())
		{
			f.SetValue(null, null);
		}
	}
}
