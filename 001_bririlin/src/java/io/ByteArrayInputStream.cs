/*
 * Reads an array's bytes in order, each 0-255, then -1 at the end.
 */
using System;

namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		private byte[] buf_;
		private int pos_;

		public ByteArrayInputStream(byte[] buf)
		{
			buf_ = buf;
		}

		public override int Read()
		{
			return pos_ < buf_.Length ? buf_[pos_++] : -1;
		}
	}
}
