// Stand-in for the maker's push message service (PriveLio.ControlCenter): only the message data.
namespace PriveLio
{
	public static class ControlCenter
	{
		public class Msg
		{
			public string desc;
			public string amount;
			public string item;
		}
	}
}
