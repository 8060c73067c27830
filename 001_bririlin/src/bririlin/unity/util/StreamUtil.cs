/*
 * Every reader pulls bytes through Next, so a value cut short by the end of the stream throws
 * rather than returning partial data. Writers pass whole ints to Write and rely on it keeping only
 * the low 8 bits, so nothing is masked before writing.
 */
using System;
using System.IO;
using System.Text;
using java.io;

namespace bririlin.unity.util
{
	/// <summary>
	/// Big-endian binary values on java.io streams. A string is an int byte count (-1 for null)
	/// followed by its UTF-8 bytes. Reading past the end throws EndOfStreamException.
	/// </summary>
	public static class StreamUtil
	{
		private static int Next(InputStream s)
		{
			int b = s.Read();
			if (b < 0)
			{
				throw new EndOfStreamException();
			}
			return b;
		}

		/// <summary>A signed byte (-128..127).</summary>
		public static int ReadByte(InputStream s)
		{
			// The sbyte cast maps 128-255 to negatives; for example, 200 becomes -56.
			return (sbyte)Next(s);
		}

		public static bool ReadBoolean(InputStream s)
		{
			return Next(s) != 0;
		}

		/// <summary>A signed short.</summary>
		public static int ReadShort(InputStream s)
		{
			// C# evaluates operands left to right, so the first byte read is the high one: 0xFF
			// then 0xFE gives 0xFFFE, and the short cast makes it -2.
			return (short)((Next(s) << 8) | Next(s));
		}

		public static int ReadInt(InputStream s)
		{
			return (Next(s) << 24) | (Next(s) << 16) | (Next(s) << 8) | Next(s);
		}

		public static long ReadLong(InputStream s)
		{
			// The uint cast stops the low word's sign from spreading over the high word; a low
			// word of -1 adds 0xFFFFFFFF, not -1.
			return ((long)ReadInt(s) << 32) | (uint)ReadInt(s);
		}

		public static float ReadFloat(InputStream s)
		{
			return BitConverter.Int32BitsToSingle(ReadInt(s));
		}

		public static string ReadString(InputStream s)
		{
			int len = ReadInt(s);
			if (len < 0)
			{
				return null;
			}
			byte[] bytes = new byte[len];
			for (int i = 0; i < len; i++)
			{
				bytes[i] = (byte)Next(s);
			}
			return Encoding.UTF8.GetString(bytes);
		}

		public static void WriteByte(OutputStream s, int v)
		{
			s.Write(v);
		}

		public static void WriteBoolean(OutputStream s, bool v)
		{
			s.Write(v ? 1 : 0);
		}

		public static void WriteShort(OutputStream s, int v)
		{
			s.Write(v >> 8);
			s.Write(v);
		}

		public static void WriteInt(OutputStream s, int v)
		{
			s.Write(v >> 24);
			s.Write(v >> 16);
			s.Write(v >> 8);
			s.Write(v);
		}

		public static void WriteLong(OutputStream s, long v)
		{
			WriteInt(s, (int)(v >> 32));
			WriteInt(s, (int)v);
		}

		public static void WriteFloat(OutputStream s, float v)
		{
			WriteInt(s, BitConverter.SingleToInt32Bits(v));
		}

		public static void WriteString(OutputStream s, string v)
		{
			if (v == null)
			{
				WriteInt(s, -1);
				return;
			}
			// The length written is the UTF-8 byte count, which can differ from the character
			// count.
			byte[] bytes = Encoding.UTF8.GetBytes(v);
			WriteInt(s, bytes.Length);
			foreach (byte b in bytes)
			{
				s.Write(b);
			}
		}
	}
}
