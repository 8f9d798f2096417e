// Stand-in for the maker's platform bridge (PriveLio.Platform): records the recover point.
namespace PriveLio
{
	public static class Platform
	{
		public static string RecoverPoint;

		public static void SetRecoverPoint(string point)
		{
			RecoverPoint = point;
		}
	}
}
