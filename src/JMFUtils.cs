// Shortcuts into the core.
public static class JMFUtils
{
	// The GameManager of the open play scene.
	public static GameManager GM;
}
