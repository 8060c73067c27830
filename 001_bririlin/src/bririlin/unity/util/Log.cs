using System;

namespace bririlin.unity.util
{
	/// <summary>Debug log; written to standard error so that standard output stays the program's own.</summary>
	public static class Log
	{
		public static void Info(string message)
		{
			Console.Error.WriteLine(message);
		}

		public static void Info(Exception e)
		{
			Console.Error.WriteLine(e);
		}

		public static void Info(string message, Exception e)
		{
			Console.Error.WriteLine(e == null ? message : message + " " + e);
		}
	}
}
