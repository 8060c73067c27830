using System;

namespace java.io
{
	/// <summary>A source of bytes, as java.io.InputStream.</summary>
	public abstract class InputStream
	{
		/// <summary>The next byte (0-255), or -1 at the end.</summary>
		public abstract int Read();

		public virtual void Close()
		{
		}
	}
}
