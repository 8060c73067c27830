using System;
using System.Collections.Generic;
using System.IO;

namespace java.lang
{
	/// <summary>java.lang.System.</summary>
	public static class JSystem
	{
		private static readonly Dictionary<string, string> properties_ = new Dictionary<string, string>
		{
			{ "line.separator", Environment.NewLine },
			{ "file.separator", Path.DirectorySeparatorChar.ToString() },
			{ "os.name", Environment.OSVersion.Platform.ToString() },
			{ "user.dir", Environment.CurrentDirectory },
		};

		/// <summary>Copies length elements; overlapping ranges of one array copy as if through a temporary array.</summary>
		public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length)
		{
			Array.Copy(src, srcPos, dest, destPos, length);
		}

		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>null for an unknown key.</summary>
		public static string GetProperty(string key)
		{
			string value;
			return properties_.TryGetValue(key, out value) ? value : null;
		}
	}
}
