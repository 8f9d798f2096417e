// Build profile switches.
public static class Profile
{
	public static bool IsEnableCheat
	{
		get { return false; }
	}
}
