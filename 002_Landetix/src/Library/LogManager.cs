using System;

namespace Landetix.Library
{
	/// <summary>
	/// Where the game's logs go: the crash reporter's handler of handled exceptions, set at login.
	/// </summary>
	public static class LogManager
	{
		public static Action<Exception> CrashLogger { get; set; }
	}
}
