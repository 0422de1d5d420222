using System;

namespace BririDex.Shared.Core.Diagnostics
{
	/// <summary>
	/// Writes trace messages to the console, which on a device goes to the device log.
	/// </summary>
	public static class Logger
	{
		public static void Trace(string sMessage) {
			Console.WriteLine (sMessage);
		}
	}
}
