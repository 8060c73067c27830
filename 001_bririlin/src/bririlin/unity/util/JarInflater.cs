using System;
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util
{
	/// <summary>Reads the entries of a jar (zip) held in memory.</summary>
	public class JarInflater
	{
		private ZipArchive zip_;

		public JarInflater(byte[] jar)
		{
			zip_ = new ZipArchive(new MemoryStream(jar), ZipArchiveMode.Read);
		}

		/// <summary>The bytes of the named entry, or null if the jar has none of that name.</summary>
		public byte[] GetData(string name)
		{
			ZipArchiveEntry entry = zip_.GetEntry(name);
			if (entry == null)
			{
				return null;
			}
			using (Stream input = entry.Open())
			using (MemoryStream output = new MemoryStream())
			{
				input.CopyTo(output);
				return output.ToArray();
			}
		}

		public void Close()
		{
			zip_.Dispose();
		}
	}
}
