// Tuning of the falling pieces.
public static class JPMCFG
{
	// Board units per second squared.
	public static float Gravity = 60f;
}
