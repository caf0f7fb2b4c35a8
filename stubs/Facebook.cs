// Stand-in for the Facebook SDK's share dialog: the share goes through and reports success, and
// nothing leaves the machine.
using System;

namespace Facebook
{
	public static class FB
	{
		public static void ShareLink(string url, Action<bool> done)
		{
			Console.WriteLine("Facebook: shared " + url);
			done(true);
		}
	}
}
