namespace PriveLio
{
	// The platform services the game reaches; tests may replace them with fresh instances.
	public static class Context
	{
		public static PriveLio.Store.UncleBill UncleBill = new PriveLio.Store.UncleBill();
		public static BADManager BADManager = new BADManager();
	}
}
