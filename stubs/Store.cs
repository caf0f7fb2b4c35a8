// Stand-in for the app store's billing. It answers unpaid: a purchase fails and a restore finds nothing.
// Only a test's own call sets paid; then a purchase goes through and a restore finds what was bought.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class Store
	{
		public static bool paid;
		static readonly HashSet<string> owned = new HashSet<string>();

		public static void Purchase(string productID, Action<string> purchased)
		{
			if (!paid)
			{
				Console.WriteLine("Store: purchase of " + productID + " failed");
				return;
			}
			owned.Add(productID);
			purchased(productID);
		}

		public static void Restore(Action<string> restored)
		{
			if (paid)
				foreach (string productID in owned)
					restored(productID);
			Console.WriteLine("Store: restored " + (paid ? owned.Count : 0) + " purchases");
		}
	}
}
