using System;

namespace java.io
{
	/// <summary>A sink of bytes, as java.io.OutputStream.</summary>
	public abstract class OutputStream
	{
		/// <summary>Writes the low 8 bits of b.</summary>
		public abstract void Write(int b);

		public virtual void Close()
		{
		}
	}
}
