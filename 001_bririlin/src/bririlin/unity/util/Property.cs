using System;
using java.io;

namespace bririlin.unity.util
{
	/// <summary>
	/// A save container of five tables. ToByteArray writes, in order, ints, lngs, strs, bins and
	/// pros, each as an int count followed by its values (StreamUtil; a byte[] is an int length,
	/// -1 for null, then its bytes; a Property is its own bytes the same way). Load reads that
	/// over the current values: a table saved shorter keeps the rest of its values, a longer one
	/// grows.
	/// </summary>
	public class Property
	{
		public Property[] pros;
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;

		/// <summary>Copies the given default tables (null gives an empty table).</summary>
		public Property(Property[] pros, int[] ints, long[] lngs, string[] strs, byte[][] bins)
		{
			this.pros = new Property[pros == null ? 0 : pros.Length];
			for (int i = 0; i < this.pros.Length; i++)
			{
				Property p = pros[i];
				this.pros[i] = p == null ? null : new Property(p.pros, p.ints, p.lngs, p.strs, p.bins);
			}
			this.ints = ints == null ? new int[0] : (int[])ints.Clone();
			this.lngs = lngs == null ? new long[0] : (long[])lngs.Clone();
			this.strs = strs == null ? new string[0] : (string[])strs.Clone();
			this.bins = bins == null ? new byte[0][] : (byte[][])bins.Clone();
		}

		public byte[] ToByteArray()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, ints.Length);
			foreach (int v in ints)
			{
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs)
			{
				StreamUtil.WriteLong(os, v);
			}
			StreamUtil.WriteInt(os, strs.Length);
			foreach (string v in strs)
			{
				StreamUtil.WriteString(os, v);
			}
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] v in bins)
			{
				WriteBytes(os, v);
			}
			StreamUtil.WriteInt(os, pros.Length);
			foreach (Property v in pros)
			{
				WriteBytes(os, v == null ? null : v.ToByteArray());
			}
			return os.ToByteArray();
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream input = new ByteArrayInputStream(data);
			int n = StreamUtil.ReadInt(input);
			if (n > ints.Length) Array.Resize(ref ints, n);
			for (int i = 0; i < n; i++)
			{
				ints[i] = StreamUtil.ReadInt(input);
			}
			n = StreamUtil.ReadInt(input);
			if (n > lngs.Length) Array.Resize(ref lngs, n);
			for (int i = 0; i < n; i++)
			{
				lngs[i] = StreamUtil.ReadLong(input);
			}
			n = StreamUtil.ReadInt(input);
			if (n > strs.Length) Array.Resize(ref strs, n);
			for (int i = 0; i < n; i++)
			{
				strs[i] = StreamUtil.ReadString(input);
			}
			n = StreamUtil.ReadInt(input);
			if (n > bins.Length) Array.Resize(ref bins, n);
			for (int i = 0; i < n; i++)
			{
				bins[i] = ReadBytes(input);
			}
			n = StreamUtil.ReadInt(input);
			if (n > pros.Length) Array.Resize(ref pros, n);
			for (int i = 0; i < n; i++)
			{
				byte[] sub = ReadBytes(input);
				if (sub == null)
				{
					pros[i] = null;
					continue;
				}
				if (pros[i] == null)
				{
					pros[i] = new Property(null, null, null, null, null);
				}
				pros[i].Load(sub);
			}
		}

		private static void WriteBytes(OutputStream os, byte[] bytes)
		{
			StreamUtil.WriteInt(os, bytes == null ? -1 : bytes.Length);
			if (bytes != null)
			{
				foreach (byte b in bytes)
				{
					os.Write(b);
				}
			}
		}

		private static byte[] ReadBytes(InputStream input)
		{
			int len = StreamUtil.ReadInt(input);
			if (len < 0)
			{
				return null;
			}
			byte[] bytes = new byte[len];
			for (int i = 0; i < len; i++)
			{
				bytes[i] = (byte)StreamUtil.ReadByte(input);
			}
			return bytes;
		}
	}
}
