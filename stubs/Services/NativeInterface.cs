// Stand-in for the device's mail composer and quit (PriveLio.NativeInterface): records the calls.
namespace PriveLio
{
	public static class NativeInterface
	{
		public static string FeedbackTo;
		public static bool QuitCalled;

		public static void SendFeedback(string address, string body)
		{
			FeedbackTo = address;
		}

		public static void ApplicationQuit()
		{
			QuitCalled = true;
		}
	}
}
