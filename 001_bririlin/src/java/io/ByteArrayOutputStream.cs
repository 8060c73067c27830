using System;
using System.IO;

namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		private MemoryStream buf_ = new MemoryStream();

		public override void Write(int b)
		{
			buf_.WriteByte((byte)b);
		}

		/// <summary>A copy of the bytes written so far (also after Close).</summary>
		public byte[] ToByteArray()
		{
			return buf_.ToArray();
		}
	}
}
